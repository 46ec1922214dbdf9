/// <summary>
/// One client setting, held as a key and value string pair.
/// </summary>
[System.Serializable]
public class ClientSettingObj
{
    public string key;
    public string value;
}
