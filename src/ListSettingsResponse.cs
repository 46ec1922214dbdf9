/// <summary>
/// Response envelope carrying a result code, a message and the client settings.
/// </summary>
[System.Serializable]
public class ListSettingsResponse
{
    public string resultCode;
    public string resultMessage;
    public ListSettingsResponseData data;
}
