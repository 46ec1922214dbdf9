/// <summary>
/// Server response envelope carrying a result code, a message and an explore session.
/// </summary>
[System.Serializable]
public class CampExploreResponse
{
    public string resultCode;
    public string resultMessage;
    public ExploreSessionObj data;
}
