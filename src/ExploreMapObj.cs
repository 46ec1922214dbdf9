/*
 * Explore map state kept as one object: grid size, a flat node list, loot, stamina, health and
 * turn count. The neighbour and percentage queries scan the flat list on every call, and
 * GetNodeMap builds a position-indexed grid for callers that need one.
 */
using System.Collections.Generic;

[System.Serializable]
public class ExploreMapObj
{
    public int xCount;
    public int yCount;
    public List<ExploreMapNodeObj> nodes = new List<ExploreMapNodeObj>();
    public List<ExploreLootObj> lootData = new List<ExploreLootObj>();
    public int stamina;
    public int health;
    public int totalStamina;
    public int totalHealth;
    public int turn;

    public ExploreMapNodeObj[,] GetNodeMap()
    {
        // A node outside xCount by yCount throws IndexOutOfRangeException; cells without a node
        // stay null, and a duplicate position keeps the last node.
        ExploreMapNodeObj[,] nodeMap = new ExploreMapNodeObj[xCount, yCount];

        foreach (ExploreMapNodeObj node in nodes)
        {
            nodeMap[node.xPos, node.yPos] = node;
        }

        return nodeMap;
    }

    public bool IsFirstTurn()
    {
        return turn == 0;
    }

    public bool IsSideNode(ExploreMapNodeObj node)
    {
        return node.xPos == 0 || node.yPos == 0 || node.xPos == xCount - 1 || node.yPos == yCount - 1;
    }

    public bool HasExploredNeighbourNode(ExploreMapNodeObj node)
    {
        return GetNeighbourNodes(node).Exists(neighbour => neighbour.IsExplored());
    }

    public bool HasBlockedNeighbourNode(ExploreMapNodeObj node)
    {
        return GetNeighbourNodes(node).Exists(neighbour => neighbour.IsBlocked());
    }

    public float GetExploredPercentage()
    {
        if (nodes.Count == 0)
        {
            return 0;
        }

        // The cast to float avoids integer division, so 3 explored nodes of 12 give 0.25 rather
        // than 0.
        return (float)nodes.FindAll(node => node.IsExplored()).Count / nodes.Count;
    }

    private List<ExploreMapNodeObj> GetNeighbourNodes(ExploreMapNodeObj node)
    {
        // Neighbours are the four orthogonal cells at Manhattan distance 1; diagonals are at
        // distance 2 and are excluded.
        return nodes.FindAll(other => System.Math.Abs(other.xPos - node.xPos) + System.Math.Abs(other.yPos - node.yPos) == 1);
    }
}
