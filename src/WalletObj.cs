/// <summary>
/// A wallet's id and its gem balance.
/// </summary>
[System.Serializable]
public class WalletObj
{
    public string id;
    public int gemAmount;
}
