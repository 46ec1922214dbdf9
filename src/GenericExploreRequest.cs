/// <summary>
/// Request envelope wrapping wallet and session ids under a data field.
/// </summary>
[System.Serializable]
public class GenericExploreRequest
{
    public GenericExploreRequestData data;
}
