/// <summary>
/// Response envelope with a result code, a message and access token data.
/// </summary>
[System.Serializable]
public class GetAccountTokenResponse
{
    public string resultCode;
    public string resultMessage;
    public GetAccountTokenResponseData data;
}
