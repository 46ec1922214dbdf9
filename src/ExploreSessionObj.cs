/// <summary>
/// One explore session: its id, its land key and its cached map state.
/// </summary>
[System.Serializable]
public class ExploreSessionObj
{
    public string id;
    public string landKey;
    public ExploreMapObj cachedData;
}
