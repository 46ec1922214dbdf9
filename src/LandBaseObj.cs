/// <summary>
/// Static land definition: key, display name, and image and icon paths.
/// </summary>
[System.Serializable]
public class LandBaseObj
{
    public string key;
    public string name;
    public string imageUrl;
    public string iconUrl;
}
