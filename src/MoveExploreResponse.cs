/// <summary>
/// Move response: result code, message and the updated session data.
/// </summary>
[System.Serializable]
public class MoveExploreResponse
{
    public string resultCode;
    public string resultMessage;
    public MoveExploreResponseData data;
}
