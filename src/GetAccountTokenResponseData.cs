/// <summary>
/// Payload returning the access token together with the account object.
/// </summary>
[System.Serializable]
public class GetAccountTokenResponseData
{
    public string accessToken;
    public AccountObj account;
}
