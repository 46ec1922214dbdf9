/// <summary>
/// Pairs an explore session with the id of the axie scouting it.
/// </summary>
[System.Serializable]
public class LandExploreSessionObj
{
    public ExploreSessionObj exploreSession;
    public string scoutAxieId;
}
