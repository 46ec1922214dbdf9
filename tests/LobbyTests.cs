/*
 * Drives the land-explore map in the lobby through its UI the way a player would, and checks what
 * each screen and the stored account show. Every test starts with Open, which signs in, waits for
 * the lobby and opens one exploration session by its index in the lobby list. Moves then clicks
 * map tiles one at a time and reads the dialog line after each. Map fetches the live map
 * controller so tests can inspect its refresh flag and loot list. Each step depends on the server
 * state left by the steps before it in the same test, so the order of clicks matters.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// from and to go straight to Serve; tests pass them as a pair of JSON fragments, such as a gem
    /// amount of 100 and 20, to change what a session starts with. session is the index of the
    /// lobby node clicked: 0 opens Whispering Forest and 1 opens Dune Sea.
    /// </summary>
    private void Open(int session, string from = null, string to = null)
    {
        Serve(from, to);
        SignIn();
        InLobby();
        Click("LandExploreNode", session);
    }

    // Clicks each tile in turn and checks the dialog line after each move.
    private static void Moves(string tiles, string dialogs)
    {
        // The i-th tile pairs with the i-th '|'-separated line, so "2 2" needs two lines; with
        // fewer lines lines[i] throws.
        string[] lines = dialogs.Split('|');
        string[] moves = tiles.Split(' ');
        for (int i = 0; i < moves.Length; i++)
        {
            Click("MapNode", int.Parse(moves[i]));
            // Waiting until the nodes are clickable again lets the dialog be read only after the
            // move is answered; the result is ignored, so a timeout shows up as a dialog mismatch.
            RunUntil(() => Find("MapNode").GetComponent<Button>().interactable);
            Assert.Equal(lines[i], Text("DialogText"));
        }
    }

    /// <summary>
    /// Looked up again on every use, so it returns the controller that exists at that moment rather
    /// than one held from before a close or reload.
    /// </summary>
    private static LandExploreMapController Map => Find("LandExploreMapController").GetComponent<LandExploreMapController>();

    [Fact]
    public void OpeningASessionShowsItsMap()
    {
        Open(0);
        Assert.NotNull(Find("LandExploreMapPanel"));
        // The refresh flag is set while the map panel is open and is cleared by either close
        // button, as the checks below show.
        Assert.True(Map.landExploreController.stopRefreshing);
        Assert.Equal("Whispering Forest", Text("LandNameText"));
        Assert.Equal("forest", Find("LandImage").GetComponent<Image>().sprite.name);
        Assert.Equal("forest-icon", Find("LandIconImage").GetComponent<Image>().sprite.name);
        Assert.Equal("Scout", Find("ScoutAxie").GetComponent<AxieMixerController>().axie.name);
        Assert.Equal(20, Count("MapNode"));
        Assert.Equal("Chimera", Text("MapNode", 11));
        Assert.Equal("Locked", Text("MapNode", 17));
        Assert.Equal(0, Count("LootNode"));
        Assert.Equal("12/12", Text("StaminaText"));
        Assert.Equal("6/6", Text("HealthText"));
        Assert.Equal("0%", Text("ExploredText"));
        Assert.Null(Find("Camp"));
        Click("CloseMapButton");
        Assert.Null(Find("LandExploreMapPanel"));
        Assert.False(Map.landExploreController.stopRefreshing);
        // After closing, the second lobby node opens Dune Sea, which has a 9-node map and no land
        // icon.
        Click("LandExploreNode", 1);
        Assert.Equal("Dune Sea", Text("LandNameText"));
        Assert.Equal("desert", Find("LandImage").GetComponent<Image>().sprite.name);
        Assert.Null(Find("LandIconImage"));
        Assert.Equal(9, Count("MapNode"));
        // Keeps the node object so the refresh can be shown to rebuild the lobby list instead of
        // reusing the same object.
        GameObject listed = Find("LandExploreNode");
        Click("CloseAndRefreshButton");
        Assert.Null(Find("LandExploreMapPanel"));
        Assert.False(Map.landExploreController.stopRefreshing);
        Assert.NotSame(listed, Find("LandExploreNode"));
        Assert.Equal(2, Count("LandExploreNode"));
        // The first node again opens a session with no moves made, so harvest is still disabled.
        Click("LandExploreNode");
        Assert.False(Find("HarvestButton").GetComponent<Button>().IsInteractable());
    }

    [Fact]
    public void MoveOnATrapHurtsAndBreaksIt()
    {
        Open(0);
        // Both steps land on trap tile 2. The first costs 1 stamina and 1 heart and breaks the
        // trap; the second costs no stamina but another heart, so health goes from 6 to 4. One
        // tile out of 20 is 5% explored.
        Moves("2 2", "Ouch, that hurts!|Ouch, that hurts!");
        Assert.Equal("Broken Trap", Text("MapNode", 2));
        Assert.Equal("11/12", Text("StaminaText"));
        Assert.Equal("4/6", Text("HealthText"));
        Assert.Equal("5%", Text("ExploredText"));
        Assert.Equal("Gems spent 0, stamina used 1, hearts used 2, tiles explored 1", Text("QuestText"));
        Assert.True(Find("HarvestButton").GetComponent<Button>().IsInteractable());
        // Closing the map keeps the explored share, and session 1's tile 2 is empty, so trap state
        // belongs to each session.
        Click("CloseMapButton");
        Assert.Equal("5%", Text("ExploredText"));
        Click("LandExploreNode", 1);
        Moves("2", "Hmm.. nothing");
        Assert.Equal("", Text("MapNode", 2));
    }

    /// <summary>
    /// Each row gives a session index, the tiles clicked in order, one dialog line per click, and
    /// the loot labels joined by spaces. In the second row the first step on tile 9 shows the boss
    /// warning and the second wins the chest. The third row stops at the 5-heart boss rule and
    /// lists no loot.
    /// </summary>
    [Theory]
    [InlineData(0, "1 0 5 5 11", "Look what I found!|Hmm.. nothing|Watch out!|That was easy!|The path is open!", "Wood x3 AXP x20")]
    [InlineData(0, "3 4 4 4 9 9", "Hmm.. nothing|Hmm.. nothing|That was a good rest, time to roll!|That was a good rest, time to roll!|YIKES! Should we run???|Boss defeated! Chest: 2K Shard. Path unlocked.", "Shard x2500")]
    [InlineData(1, "5 5", "YIKES! Should we run???|I can only fight the boss with at least 5 Hearts!", "")]
    public void MovesShowWhatTheyFound(int session, string tiles, string dialogs, string loot)
    {
        Open(session);
        Moves(tiles, dialogs);
        // Loot comes from the controller's loot node list in its order, not from the screen; an
        // empty list joins to "".
        Assert.Equal(loot, string.Join(" ", Map.landExploreLootNodeControllers.ConvertAll(node => node.lootText.text)));
    }

    [Fact]
    public void CampRestoresStaminaAndHealthForGems()
    {
        // Session 1 starts with 20 gems instead of 100, exactly the camp cost shown below, so
        // confirming spends everything and leaves 0.
        Open(1, "\"gemAmount\": 100", "\"gemAmount\": 20");
        Moves("0 1 4 5", "Hmm.. nothing|Watch out!|Hmm.. nothing|YIKES! Should we run???");
        Assert.Equal("20", Text("CampGemCostText"));
        Click("CampButton");
        Assert.Equal("Spend 20 Rainbow Gems to recover?", Text("MessageText"));
        Click("ConfirmButton");
        // The camp restores both stats to their maximum of 6/6 in this session. The wallet and the
        // account's spent total both change by the cost: from 20 to 0, and from 0 to 20.
        Assert.True(RunUntil(() => Text("StaminaText") == "6/6"));
        Assert.Equal("6/6", Text("HealthText"));
        Assert.Equal("0", Text("GemText"));
        Assert.Equal(0, AxieSessionHelper.GetAccountWallet().gemAmount);
        Assert.Equal(20, AxieSessionHelper.GetAccount().gemSpent);
        Assert.Null(Find("Camp"));
        // The camp appears again once the scout is hurt, but its button cannot be pressed.
        Moves("5 3 1", "Boss Chimera defeated! The path is open.|Ouch, that hurts!|I'm hurt, let's harvest and leave.");
        Assert.NotNull(Find("Camp"));
        Assert.False(Find("CampButton").GetComponent<Button>().IsInteractable());
    }

    [Fact]
    public void HarvestCreditsTheLootAndEndsTheSession()
    {
        Open(0);
        Moves("1 2 7", "Look what I found!|Ouch, that hurts!|Look what I found!");
        // The harvest is requested twice in a row. Gems going up by exactly 5, from 100 to 105,
        // and Wood ending at 3 show that the loot is credited once.
        Program.Click("HarvestButton", 0);
        Map.HarvestExplore();
        Assert.True(RunUntil(() => Find("ObtainedPanel") != null));
        Assert.Equal("x3 Wood\nx5 Gem", Text("ObtainedListText"));
        Assert.Equal("Wood x3", Text("ItemsText"));
        Assert.Equal("105", Text("GemText"));
        Assert.Equal(105, AxieSessionHelper.GetAccountWallet().gemAmount);
        Assert.Equal(3, AxieSessionHelper.GetAccount().items.Find(item => item.itemName == "Wood").quantity);
        Assert.Null(Find("LandExploreMapPanel"));
        // A harvested session leaves the lobby list, so only Dune Sea remains and it still plays
        // normally.
        Assert.Equal("Dune Sea", Text("LandExploreNode"));
        Assert.Equal(1, Count("LandExploreNode"));
        Click("LandExploreNode");
        Moves("0", "Hmm.. nothing");
        Assert.Null(Find("ErrorPanel"));
    }

    [Fact]
    public void FailedHarvestKeepsTheSessionAndFreesTheButton()
    {
        Open(0);
        Moves("1", "Look what I found!");
        // Stopping the server makes the harvest request fail. The session stays on the account,
        // the button is usable again and it shows its Harvest label again.
        server.Stop();
        Click("HarvestButton");
        Assert.True(RunUntil(() => Find("ErrorPanel") != null));
        Assert.Equal("Something went wrong.", Text("ErrorText"));
        Assert.NotNull(Find("LandExploreMapPanel"));
        Assert.True(Find("HarvestButton").GetComponent<Button>().IsInteractable());
        Assert.Equal("Harvest", Text("HarvestButton"));
        Assert.Equal(2, AxieSessionHelper.GetAccount().exploreSessions.Count);
    }

    [Fact]
    public void RefusedMoveAndCampShowTheServerMessage()
    {
        // The camp cost is raised from 20 to 200, so the 100-gem wallet cannot pay it.
        Open(1, "\"campGemCost\": 20", "\"campGemCost\": 200");
        Moves("0 1 2 4", "Hmm.. nothing|Watch out!|Hmm.. nothing|I'm tired, let's harvest and leave.");
        // After the tired message the server refuses the move, but the node stays clickable so
        // play can go on.
        Click("MapNode", 5);
        Assert.True(RunUntil(() => Find("ErrorPanel") != null));
        Assert.Equal("Not enough stamina", Text("ErrorText"));
        Assert.True(Find("MapNode").GetComponent<Button>().IsInteractable());
        Click("CloseErrorButton");
        Assert.Null(Find("ErrorPanel"));
        Click("CampButton");
        Click("ConfirmButton");
        Assert.True(RunUntil(() => Find("ErrorPanel") != null));
        Assert.Equal("Not enough gems", Text("ErrorText"));
        // A refused camp leaves the wallet at 100.
        Assert.Equal(100, AxieSessionHelper.GetAccountWallet().gemAmount);
    }
}
