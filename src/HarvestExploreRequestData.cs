/// <summary>
/// Harvest payload; it adds nothing to the wallet and session ids it inherits.
/// </summary>
[System.Serializable]
public class HarvestExploreRequestData : GenericExploreRequestData
{
    public HarvestExploreRequestData(string walletId, string sessionId) : base(walletId, sessionId)
    {
    }
}
