/// <summary>
/// Response to an identify event, carrying only a code string.
/// </summary>
[System.Serializable]
public class SendIdentifyEventResponse
{
    public string code;
}
