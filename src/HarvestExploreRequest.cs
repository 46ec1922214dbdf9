/// <summary>
/// Request envelope wrapping the harvest payload under a data field.
/// </summary>
[System.Serializable]
public class HarvestExploreRequest
{
    public HarvestExploreRequestData data;
}
