/// <summary>
/// Harvest response: result code, message and the list of obtained items.
/// </summary>
[System.Serializable]
public class HarvestExploreResponse
{
    public string resultCode;
    public string resultMessage;
    public GenericItemResponseData data;
}
