/// <summary>
/// Request payload naming the wallet and explore session; it is the base for the harvest and move
/// payloads.
/// </summary>
[System.Serializable]
public class GenericExploreRequestData
{
    public string walletId;
    public string sessionId;

    public GenericExploreRequestData(string walletId, string sessionId)
    {
        this.walletId = walletId;
        this.sessionId = sessionId;
    }
}
