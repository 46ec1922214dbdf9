/// <summary>
/// Move payload: the inherited wallet and session ids plus the target cell's x and y.
/// </summary>
[System.Serializable]
public class MoveExploreRequestData : GenericExploreRequestData
{
    public int x;
    public int y;

    public MoveExploreRequestData(string walletId, string sessionId, int x, int y) : base(walletId, sessionId)
    {
        this.x = x;
        this.y = y;
    }
}
