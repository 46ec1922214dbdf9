[System.Serializable]
public class ItemObj
{
    public string itemName;
    public int quantity;
}
