/// <summary>
/// One loot entry: an item name and its quantity.
/// </summary>
[System.Serializable]
public class ExploreLootObj
{
    public string itemName;
    public int quantity;
}
