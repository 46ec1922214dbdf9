/*
 * Move result: the updated session plus the nodes explored by this move.
 */
using System.Collections.Generic;

[System.Serializable]
public class MoveExploreResponseData
{
    public ExploreSessionObj exploreSession;
    public List<ExploreMapNodeObj> nodesExplored;
}
