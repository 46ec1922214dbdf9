/// <summary>
/// One answer record of a DNS response, holding its data string.
/// </summary>
[System.Serializable]
public class DNSAnswer
{
    public string data;
}
