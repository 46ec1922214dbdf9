/// <summary>
/// Token request body carrying a code and a token string.
/// </summary>
[System.Serializable]
public class GetAccountTokenRequest
{
    public string code;
    public string token;
}
