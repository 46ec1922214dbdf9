/*
 * Checks explore-map rules on maps built by Map from a string of digit statuses: border tiles, the
 * neighbour checks, the explored percentage and, through the Lobby scene, which tile taps are
 * refused as locked. The last theory seeds the account through AxieSessionHelper, opens the land
 * explore screen and taps a map node by index, then reads the dialog and the node's button.
 */
using UnityEngine.UI;
using Xunit;

public class ExploreRuleTests : GameTest
{
    // A map of xCount columns from a row-by-row string of tile statuses.
    private static ExploreMapObj Map(string statuses, int xCount = 3)
    {
        // yCount is the length divided by xCount, rounded down, while one node is made per
        // character. For example, "1230" with 2 columns gives 2 rows, and the third character
        // becomes the node at x 0, y 1 with status 3.
        ExploreMapObj map = new ExploreMapObj { xCount = xCount, yCount = statuses.Length / xCount, stamina = 6, health = 6 };
        for (int i = 0; i < statuses.Length; i++)
        {
            map.nodes.Add(new ExploreMapNodeObj { xPos = i % xCount, yPos = i / xCount, status = statuses[i] - '0', dropType = "None" });
        }
        return map;
    }

    [Theory]
    [InlineData(0, 1, true)]
    [InlineData(1, 2, true)]
    public void SideNodesAreOnTheBorder(int x, int y, bool side)
    {
        // Twelve tiles in 4 columns make a 4 by 3 map, so (0, 1) lies on the left edge and (1, 2)
        // on the last row.
        ExploreMapObj map = Map("000000000000", 4);
        Assert.Equal(side, map.IsSideNode(map.GetNodeMap()[x, y]));
    }

    [Theory]
    [InlineData("101000101", 4, false, false)]
    [InlineData("001000000", 3, false, false)]
    [InlineData("020300000", 4, false, true)]
    public void NeighboursAreTheFourOrthogonalTiles(string statuses, int tile, bool explored, bool blocked)
    {
        // Tile 4 of a 3 by 3 map is the centre. The first case puts 1s only on the diagonals and
        // expects neither result. In the second case, tile 3 at (0, 1) is not next to tile 2 at
        // (2, 0). In the third case, neither status 2 nor 3 on a neighbour counts as explored, but
        // one of them blocks.
        ExploreMapObj map = Map(statuses);
        Assert.Equal(explored, map.HasExploredNeighbourNode(map.nodes[tile]));
        Assert.Equal(blocked, map.HasBlockedNeighbourNode(map.nodes[tile]));
    }

    [Theory]
    [InlineData("", 0)]
    [InlineData("1230", 0.25)]
    public void ExploredPercentageCountsExploredTiles(string statuses, float percentage)
    {
        // An empty map must give 0 rather than fail, and "1230" must give one explored tile out of
        // four.
        Assert.Equal(percentage, Map(statuses, 2).GetExploredPercentage());
    }

    [Theory]
    [InlineData(0, "000000000", 4, "None", true)]
    [InlineData(1, "000000000", 0, "None", true)]
    [InlineData(1, "010003000", 4, "None", true)]
    [InlineData(1, "000020000", 4, "Shrine", false)]
    [InlineData(1, "000030000", 4, "None", true)]
    public void MovesAreLockedByTheRule(int turn, string statuses, int tile, string dropType, bool locked)
    {
        ExploreMapObj map = Map(statuses);
        map.turn = turn;
        map.nodes[tile].dropType = dropType;
        AxieSessionHelper.SetAccount(new AccountObj
        {
            wallet = new WalletObj(),
            axies = { new Axie { id = "1" } },
            exploreSessions = { new LandExploreSessionObj { scoutAxieId = "1", exploreSession = new ExploreSessionObj { landKey = "forest", cachedData = map } } },
        });
        Load("Lobby");
        Click("LandExploreNode");
        // The tap is made without the extra frame that Click runs, and the dialog and button are
        // read right after it.
        Program.Click("MapNode", tile);
        Assert.Equal(locked, Text("DialogText") == "This area is locked.");
        Assert.Equal(locked, Find("MapNode").GetComponent<Button>().IsInteractable());
    }
}
