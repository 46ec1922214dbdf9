/*
 * Drives the map panel for one explore session. It builds a grid of map node controllers and a
 * list of loot node controllers from the session's cached map, shows stats and the scout's
 * animated dialog, and sends camp, move and harvest requests through APIHelper. Each request names
 * a callback, and that callback reads the matching response field on APIHelper.instance. The local
 * exploreMap object is the shared state: responses copy turn, stamina and health into it and patch
 * its nodes in place, then point the session's cachedData back at it. A move first stores pending
 * fields and locks the map, and the response handler uses those fields to classify the clicked
 * node before clearing them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using DarkTonic.MasterAudio;

public class LandExploreMapController : MonoBehaviour
{
    private const string ExploreHarvestRequestKey = "explore.harvest";
    /// <summary>
    /// Compared with the current health using less-than, so exactly 5 hearts is enough to attack a
    /// revealed boss. The warning text below repeats this number and must change with it.
    /// </summary>
    private const int BossChimeraRequiredHealth = 5;
    private const string BossChimeraHealthWarning = "I can only fight the boss with at least 5 Hearts!";
    /// <summary>
    /// Set by AttemptCampExplore and set back to null by both branches of CheckCampExploreResponse.
    /// </summary>
    private InlineBusyTarget pendingMapBusyTarget;
    /// <summary>
    /// The four pending-move fields save the clicked node's status, drop type and coordinates
    /// before the move request, because the response overwrites that node. The values -1 and the
    /// empty string mean no move is pending, and -1 coordinates match no grid cell.
    /// </summary>
    private int pendingMoveStatus = -1;
    private string pendingMoveDropType = "";
    private int pendingMoveX = -1;
    private int pendingMoveY = -1;
    /// <summary>
    /// Holds coordinate keys such as "3:4" from GetMapNodeKey. Both sets are cleared each time a
    /// map is initialized, so they only cover the map currently loaded.
    /// </summary>
    private HashSet<string> steppedTrapNodeKeys = new HashSet<string>();
    private HashSet<string> visitedShrineNodeKeys = new HashSet<string>();
    public GameObject landExploreMapPanel;
    public AxieLobbyController lobbyController;
    public LandExploreController landExploreController;
    public ObtainedController obtainedController;
    public ConfirmationController confirmationController;

    public LandExploreNodeController exploringSessionNode;
    /// <summary>
    /// Indexed [x, y] and sized xCount by yCount. It is null until InitializeMapNodeList runs and
    /// again after RemoveAllNodes.
    /// </summary>
    public LandExploreMapNodeController[,] landExploreMapNodeControllers;
    public List<LandExploreLootNodeController> landExploreLootNodeControllers;
    public GameObject contentRootRef;

    public ExploreMapObj exploreMap;

    public TextMeshProUGUI landNameText;

    public Image landImage;
    public Image landIconImage;

    public AxieMixerController axieMixer;

    public TextMeshProUGUI staminaText;
    public TextMeshProUGUI healthText;
    public TextMeshProUGUI exploredText;
    public TextMeshProUGUI dialogText;
    public TextMeshProUGUI campExploreGemCostText;

    public GameObject dialogRoot;

    /// <summary>
    /// One content root per grid width. InitializeMapNodeList uses the entry at index xCount, so
    /// the list needs at least xCount + 1 entries.
    /// </summary>
    public List<GameObject> mapNodeContentRoot;
    public GameObject lootNodeContentRoot;
    public GameObject campButtonRoot;

    public CanvasGroup harvestButtonCanvasGroup;
    public CanvasGroup campButtonCanvasGroup;
    public Animation campButtonAnimation;

    public GameObject mapNodePrefab;
    public GameObject lootNodePrefab;

    public void DisplayLandExploreMapPanel()
    {
        MasterAudio.PlaySoundAndForget("ButtonClick");

        LobbyUiTransitionUtility.Show(landExploreMapPanel);

        // Pauses the land explore list's refreshing while the map is open; HideLandExploreMapPanel
        // resumes it.
        landExploreController.stopRefreshing = true;
    }

    public void CloseLandExploreMapPanel()
    {
        MasterAudio.PlaySoundAndForget("ButtonClick");

        HideLandExploreMapPanel();
    }

    /// <summary>
    /// Closes the map and then rebuilds the land explore view, so that view is redrawn after
    /// whatever happened on the map.
    /// </summary>
    public void CloseLandExploreMapPanelAndRefreshLandExplore()
    {
        CloseLandExploreMapPanel();

        landExploreController.InitializeLandExplore(false);
    }

    public void HideLandExploreMapPanel()
    {
        LobbyUiTransitionUtility.Hide(landExploreMapPanel);

        landExploreController.stopRefreshing = false;
    }

    /// <summary>
    /// Loads a session into the panel. exploreMap must be assigned first because every later step
    /// reads it. The trap and shrine keys are reset so markers from a previous map don't carry
    /// over.
    /// </summary>
    public void InitializeLandExploreMap(LandExploreNodeController exploringSessionNode)
    {
        this.exploringSessionNode = exploringSessionNode;

        exploreMap = exploringSessionNode.sessionRef.exploreSession.cachedData;

        steppedTrapNodeKeys.Clear();
        visitedShrineNodeKeys.Clear();

        // Runs before the new grid is built so the previous map's controllers are destroyed rather
        // than left in the scene.
        RemoveAllNodes();

        SetMapData();

        InitializeMapNodeList();

        InitializeLootNodeList();

        UpdateStats();

        RefreshHarvestButton();

        InitializeAxie();
    }

    /// <summary>
    /// Destroys every map node and loot node GameObject and sets both collections to null. Each
    /// part is skipped when its collection is already null, so a second call does nothing.
    /// </summary>
    public void RemoveAllNodes()
    {
        if (landExploreMapNodeControllers != null)
        {
            // Remove each instantiated prefab from the scene
            foreach (LandExploreMapNodeController landExploreMapNodeController in landExploreMapNodeControllers)
            {
                Destroy(landExploreMapNodeController.gameObject);
            }

            // Clear the array
            landExploreMapNodeControllers = null;
        }

        if (landExploreLootNodeControllers != null)
        {
            // Remove each instantiated prefab from the scene
            foreach (LandExploreLootNodeController landExploreLootNodeController in landExploreLootNodeControllers)
            {
                Destroy(landExploreLootNodeController.gameObject);
            }

            landExploreLootNodeControllers = null;
        }
    }

    public void InitializeAxie()
    {
        // Looks up the scout by the session's scoutAxieId. IdleAnimationWithExplore then builds it
        // with InitiateMix, whereas the later animation helpers only replay the default animation.
        Axie axie = AxieSessionHelper.GetAxieById(exploringSessionNode.sessionRef.scoutAxieId);

        axieMixer.axie = axie;

        IdleAnimationWithExplore();
    }

    /// <summary>
    /// Each animation helper below sets the mixer's default animation or plays a one-shot reaction,
    /// and shows or hides the speech bubble. After a successful move, CheckMoveExploreResponse
    /// picks one of them.
    /// </summary>
    public void CampExploreAnimation()
    {
        axieMixer.defaultAnimation = "activity/sleep";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = "Zzz...";
    }

    /// <summary>
    /// Hides the dialog while the move request is in flight.
    /// </summary>
    public void MoveExploreAnimation()
    {
        axieMixer.defaultAnimation = "action/run";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(false);
    }

    /// <summary>
    /// Used instead of the run animation when the tapped node is a chimera or boss chimera that is
    /// already revealed.
    /// </summary>
    public void AttackChimeraAnimation()
    {
        axieMixer.defaultAnimation = axieMixer.attackAnimation;
        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = "I can defeat it!";
    }

    public void IdleAnimationWithExplore()
    {
        axieMixer.defaultAnimation = "action/idle/normal";

        axieMixer.InitiateMix();

        dialogRoot.SetActive(true);
        dialogText.text = "Let's start exploring!";
    }

    public void IdleAnimationWithChimera()
    {
        axieMixer.defaultAnimation = "action/idle/normal";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = "Watch out!";
    }

    public void IdleAnimationWithKilledChimera()
    {
        axieMixer.defaultAnimation = "action/idle/normal";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = "That was easy!";
    }

    public void IdleAnimationWithTreasures()
    {
        axieMixer.defaultAnimation = "action/idle/normal";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = "Look what I found!";
    }

    public void IdleAnimationWithNoFinding()
    {
        axieMixer.defaultAnimation = "action/idle/normal";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = "Hmm.. nothing";
    }

    public void IdleAnimationOutOfHealth()
    {
        axieMixer.defaultAnimation = "action/idle/normal";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = "I'm hurt, let's harvest and leave.";
    }

    public void IdleAnimationOutOfStamina()
    {
        axieMixer.defaultAnimation = "action/idle/normal";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = "I'm tired, let's harvest and leave.";
    }

    /// <summary>
    /// Shared body for the text-only idle messages. The named wrappers below pass their fixed lines
    /// through it.
    /// </summary>
    private void IdleAnimationWithFeedback(string feedbackText)
    {
        axieMixer.defaultAnimation = "action/idle/normal";

        axieMixer.PlayDefaultAnimation();

        dialogRoot.SetActive(true);
        dialogText.text = feedbackText;
    }

    /// <summary>
    /// Plays only the damage reaction with fixed text and leaves the default animation as it was.
    /// </summary>
    public void IdleAnimationWithTrapDamage(int healthLost)
    {
        axieMixer.PlayReceiveDamage();

        dialogRoot.SetActive(true);
        dialogText.text = "Ouch, that hurts!";
    }

    /// <summary>
    /// Plays only the gain reaction with fixed text and leaves the default animation unchanged.
    /// </summary>
    public void IdleAnimationWithShrineRecovery(int healthRecovered, int staminaRecovered)
    {
        axieMixer.PlayGain();

        dialogRoot.SetActive(true);
        dialogText.text = "That was a good rest, time to roll!";
    }

    public void IdleAnimationWithBossReveal()
    {
        IdleAnimationWithFeedback("YIKES! Should we run???");
    }

    public void IdleAnimationWithLockedArea()
    {
        IdleAnimationWithFeedback("This area is locked.");
    }

    /// <summary>
    /// unlockedArea only adds the path text. CheckMoveExploreResponse passes whether any node
    /// stopped being blocked during the move.
    /// </summary>
    public void IdleAnimationWithBossDefeat(bool unlockedArea)
    {
        IdleAnimationWithFeedback(unlockedArea
            ? "Boss Chimera defeated! The path is open."
            : "Boss Chimera defeated!");
    }

    public void IdleAnimationWithUnlock()
    {
        IdleAnimationWithFeedback("The path is open!");
    }

    /// <summary>
    /// Builds the message from GetRewardText. For example, a node with itemName Gem and quantity 50
    /// gives "Boss defeated! Chest: 50 Gem.", and " Path unlocked." is appended when unlockedArea
    /// is true.
    /// </summary>
    public void IdleAnimationWithBossChestReward(ExploreMapNodeObj rewardNode, bool unlockedArea)
    {
        string rewardText = GetRewardText(rewardNode);
        string unlockText = unlockedArea ? " Path unlocked." : "";

        IdleAnimationWithFeedback("Boss defeated! Chest: " + rewardText + "." + unlockText);
    }

    public void SetMapData()
    {
        // Looks up the land by the session's landKey to get its name and sprites.
        LandBaseObj landBaseObj = AxieDatabaseHelper.GetLandBaseByKey(exploringSessionNode.sessionRef.exploreSession.landKey);

        landNameText.text = landBaseObj.name;

        // Both images are hidden first and only shown again by their setters, so the icon stays
        // hidden when iconUrl is null or empty.
        landImage.gameObject.SetActive(false);
        landIconImage.gameObject.SetActive(false);

        SetLandImage(ResourceHelper.LoadLandSprite(landBaseObj.imageUrl));

        if (landBaseObj.iconUrl != null && !landBaseObj.iconUrl.Equals(""))
        {
            SetLandIconImage(ResourceHelper.LoadLandIconsSprite(landBaseObj.iconUrl));
        }
    }

    public void SetLandImage(Sprite sprite)
    {
        landImage.sprite = sprite;

        landImage.gameObject.SetActive(true);
    }

    public void SetLandIconImage(Sprite sprite)
    {
        landIconImage.sprite = sprite;

        landIconImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds one node controller per grid cell under the content root chosen by column count. All
    /// roots are hidden first, so only the chosen one is visible once it is filled. The loops run
    /// row by row, and each controller is stored at its node's own xPos and yPos.
    /// </summary>
    public void InitializeMapNodeList()
    {
        ExploreMapNodeObj[,] mapNodeObjs = exploreMap.GetNodeMap();

        landExploreMapNodeControllers = new LandExploreMapNodeController[exploreMap.xCount, exploreMap.yCount];

        foreach (GameObject obj in mapNodeContentRoot)
        {
            if (obj != null) { obj.SetActive(false); }
        }

        // Picks the root by width; for a map 4 columns wide this is mapNodeContentRoot[4].
        contentRootRef = mapNodeContentRoot[exploreMap.xCount];

        for (int yPos = 0; yPos < exploreMap.yCount; yPos++)
        {
            for (int xPos = 0; xPos < exploreMap.xCount; xPos++)
            {
                ExploreMapNodeObj tile = mapNodeObjs[xPos, yPos];
                LandExploreMapNodeController tileScript = GameObject.Instantiate(mapNodePrefab, contentRootRef.transform.position, contentRootRef.transform.rotation, contentRootRef.transform).GetComponent<LandExploreMapNodeController>();
                tileScript.SetMapNode(this, tile, exploreMap);

                landExploreMapNodeControllers[tile.xPos, tile.yPos] = tileScript;
            }
        }

        contentRootRef.SetActive(true);
    }

    /// <summary>
    /// Creates a fresh loot controller list and adds one loot node per entry of the map's lootData,
    /// in list order.
    /// </summary>
    public void InitializeLootNodeList()
    {
        List<ExploreLootObj> exploreLootData = exploreMap.lootData;

        landExploreLootNodeControllers = new List<LandExploreLootNodeController>();

        for (int i = 0; i < exploreLootData.Count; i++)
        {
            ExploreLootObj exploreLootObj = exploreLootData[i];

            AddNewLootNode(exploreLootObj);
        }
    }

    /// <summary>
    /// Instantiates a loot prefab under lootNodeContentRoot and appends its controller. AddLoot
    /// also calls this for an item name seen for the first time, after adding the entry to
    /// lootData.
    /// </summary>
    public void AddNewLootNode(ExploreLootObj exploreLootNode)
    {
        LandExploreLootNodeController lootNodeScript = GameObject.Instantiate(lootNodePrefab, lootNodeContentRoot.transform.position, lootNodeContentRoot.transform.rotation, lootNodeContentRoot.transform).GetComponent<LandExploreLootNodeController>();
        lootNodeScript.SetLoot(this, exploreLootNode);

        landExploreLootNodeControllers.Add(lootNodeScript);
    }


    /// <summary>
    /// Marks the camp button as the busy target and asks for confirmation. Only a confirm answer
    /// calls CampExplore; no callback is given for a decline.
    /// </summary>
    public void AttemptCampExplore()
    {
        MasterAudio.PlaySoundAndForget("ButtonClick");

        pendingMapBusyTarget = LobbyBusyButtonUtility.Prepare(
            campButtonCanvasGroup,
            "...");

        confirmationController.GetConfirmation("Spend " + AxieFormulaHelper.GetCampExploreGemCost().ToString() + " Rainbow Gems to recover?", CampExplore, null);
    }

    /// <summary>
    /// Sends the camp request for the current session. The camp button is hidden and the sleep
    /// animation shown before the call; CheckCampExploreResponse sets the button state again
    /// afterwards.
    /// </summary>
    public void CampExplore()
    {
        MasterAudio.PlaySoundAndForget("ButtonClick");

        GenericExploreRequest genericExploreRequest = new GenericExploreRequest();

        GenericExploreRequestData requestData = new GenericExploreRequestData(
                    AxieSessionHelper.GetAccountWallet().id,
                    exploringSessionNode.sessionRef.exploreSession.id
            );

        genericExploreRequest.data = requestData;

        CampExploreAnimation();
        campButtonRoot.SetActive(false);

        APIHelper.CampExplore(genericExploreRequest, CheckCampExploreResponse);
    }

    public void CheckCampExploreResponse()
    {
        // On success only stamina and health are taken from the returned map. Nodes, turn and loot
        // stay as held locally.
        if (APIHelper.instance.campExploreResponse != null &&
                APIHelper.instance.campExploreResponse.resultCode.Equals("0"))
        {
            ExploreSessionObj exploreSessionObj = APIHelper.instance.campExploreResponse.data;

            exploringSessionNode.sessionRef.exploreSession = exploreSessionObj;

            ExploreMapObj exploreMapObj = exploreSessionObj.cachedData;

            exploreMap.stamina = exploreMapObj.stamina;
            exploreMap.health = exploreMapObj.health;

            // Point the session back at the local map, as after a move.
            exploreSessionObj.cachedData = exploreMap;

            // Passes the camp cost to the session helper before the header and quest views are
            // refreshed, so those views are redrawn after it.
            AxieSessionHelper.UpdateGemSpent(AxieFormulaHelper.GetCampExploreGemCost());

            lobbyController.RefreshUi(LobbyUiScope.Header | LobbyUiScope.Quests, false);

            UpdateStats();

            RefreshMap();

            IdleAnimationWithExplore();

            pendingMapBusyTarget = null;
        }
        else
        {
            // On failure the camp button is recomputed, since CampExplore hid it. The dialog
            // replaces the sleep text: out-of-health when health is at or below zero,
            // out-of-stamina otherwise.
            string resultMessage = APIHelper.instance.campExploreResponse != null
                ? APIHelper.instance.campExploreResponse.resultMessage
                : "Something went wrong.";

            pendingMapBusyTarget = null;
            RefreshCampButton();
            if (exploreMap.health <= 0)
            {
                IdleAnimationOutOfHealth();
            }
            else
            {
                IdleAnimationOutOfStamina();
            }
            lobbyController.DisplayErrorPanel(resultMessage);
        }
    }

    /// <summary>
    /// Handles a tap on a map node. The guards run in order: missing controller or node, an already
    /// used trap or shrine (ignored without feedback), a locked node, then the boss health rule.
    /// Only a move that passes all of them locks the map and sends the request.
    /// </summary>
    public void MoveExplore(LandExploreMapNodeController landExploreMapNodeController)
    {
        MasterAudio.PlaySoundAndForget("ButtonClick");

        if (landExploreMapNodeController == null)
        {
            IdleAnimationWithLockedArea();
            return;
        }

        ExploreMapNodeObj mapNode = landExploreMapNodeController.mapNodeRef;

        if (mapNode == null)
        {
            IdleAnimationWithLockedArea();
            return;
        }

        // A trap or shrine counts as used here either by its live type or by the rewritten
        // payloads that MarkTrapStepped and MarkShrineVisited leave behind.
        if (mapNode.IsExplored() &&
            (mapNode.IsTrap() || mapNode.IsShrine() || IsVisitedTrapPayload(mapNode) || IsVisitedShrinePayload(mapNode)))
        {
            // Explored trap/shrine cells are stable. Don't use their old Trap or Shrine payload as active gameplay again.
            return;
        }

        if (IsLockedMove(landExploreMapNodeController))
        {
            IdleAnimationWithLockedArea();
            return;
        }

        // The boss rule checks the node controller's own map when it has one and falls back to the
        // panel's map otherwise.
        ExploreMapObj currentMapForBossCheck = landExploreMapNodeController.mapRef != null
            ? landExploreMapNodeController.mapRef
            : exploreMap;

        if (IsBossFightBlockedByHealth(mapNode, currentMapForBossCheck))
        {
            IdleAnimationWithFeedback(BossChimeraHealthWarning);
            return;
        }

        // Saved before the request because the response handler overwrites this node's status and
        // dropType before classifying it.
        pendingMoveStatus = mapNode.status;
        pendingMoveDropType = mapNode.dropType;
        pendingMoveX = mapNode.xPos;
        pendingMoveY = mapNode.yPos;

        if (mapNode != null &&
            (mapNode.IsChimera() || mapNode.IsBossChimera()) &&
            !mapNode.IsUnexplored())
        {
            AttackChimeraAnimation();
        }
        else
        {
            MoveExploreAnimation();
        }

        // LockNode is called on every node here. RefreshMap, which runs in both branches of
        // CheckMoveExploreResponse, refreshes them again.
        LockMap();

        MoveExploreRequest moveExploreRequest = new MoveExploreRequest();

        MoveExploreRequestData requestData = new MoveExploreRequestData(
                    AxieSessionHelper.GetAccountWallet().id,
                    exploringSessionNode.sessionRef.exploreSession.id,
                    mapNode.xPos,
                    mapNode.yPos
            );

        moveExploreRequest.data = requestData;

        APIHelper.MoveExplore(moveExploreRequest, CheckMoveExploreResponse);
    }

    /// <summary>
    /// Decides whether a tap is refused. A blocked node is locked unless it is a chimera or boss
    /// chimera, and an already revealed node is open. On the first turn an unexplored side node is
    /// open; any other unexplored node is open only with an explored neighbour and no blocked
    /// neighbour.
    /// </summary>
    private bool IsLockedMove(LandExploreMapNodeController landExploreMapNodeController)
    {
        // Missing references count as locked, so MoveExplore refuses the tap.
        if (landExploreMapNodeController == null || landExploreMapNodeController.mapNodeRef == null || landExploreMapNodeController.mapRef == null)
        {
            return true;
        }

        ExploreMapNodeObj mapNode = landExploreMapNodeController.mapNodeRef;
        ExploreMapObj mapObj = landExploreMapNodeController.mapRef;

        if (mapNode.IsBlocked())
        {
            return !CanResolveBlockedSpecial(mapNode);
        }

        if (!mapNode.IsUnexplored())
        {
            return false;
        }

        if (mapObj.IsFirstTurn() && mapObj.IsSideNode(mapNode))
        {
            return false;
        }

        return !mapObj.HasExploredNeighbourNode(mapNode) || mapObj.HasBlockedNeighbourNode(mapNode);
    }

    private bool CanResolveBlockedSpecial(ExploreMapNodeObj mapNode)
    {
        return mapNode != null && (mapNode.IsChimera() || mapNode.IsBossChimera());
    }

    /// <summary>
    /// True only for a revealed boss chimera when health is below BossChimeraRequiredHealth; an
    /// unexplored boss node can be stepped on at any health. For example, health 4 blocks the fight
    /// and health 5 lets it through.
    /// </summary>
    private bool IsBossFightBlockedByHealth(ExploreMapNodeObj mapNode, ExploreMapObj exploreMapObj)
    {
        return mapNode != null &&
               exploreMapObj != null &&
               mapNode.IsBossChimera() &&
               !mapNode.IsUnexplored() &&
               exploreMapObj.health < BossChimeraRequiredHealth;
    }

    /// <summary>
    /// Applies a move response. Old stamina, health and blocked count are read before the server
    /// values are copied in. Each returned node is then merged into the local grid by coordinates
    /// and classified against the pending-move fields. The raised flags choose the dialog, quest
    /// counters are updated from the differences, and finally the map is refreshed and the pending
    /// move cleared.
    /// </summary>
    public void CheckMoveExploreResponse()
    {
        if (APIHelper.instance.moveExploreResponse != null &&
                APIHelper.instance.moveExploreResponse.resultCode.Equals("0"))
        {
            MoveExploreResponseData moveExploreResponseData = APIHelper.instance.moveExploreResponse.data;

            ExploreSessionObj exploreSessionObj = moveExploreResponseData.exploreSession;

            ExploreMapObj exploreMapObj = exploreSessionObj.cachedData;

            // Guarded because the session node may be unset; the rest of this branch works from
            // exploreSessionObj and exploreMap.
            if (exploringSessionNode != null && exploringSessionNode.sessionRef != null)
            {
                exploringSessionNode.sessionRef.exploreSession = exploreSessionObj;
            }

            int oldStamina = exploreMap.stamina;
            int oldHealth = exploreMap.health;
            int oldBlockedNodeCount = GetBlockedNodeCount();

            // Only turn, stamina and health are copied. The local node objects are kept because
            // the node controllers were given them, and the returned nodes are merged into them
            // below.
            exploreMap.turn = exploreMapObj.turn;
            exploreMap.stamina = exploreMapObj.stamina;
            exploreMap.health = exploreMapObj.health;

            // A null node list is treated as empty, so no flag is raised and the dialog falls
            // through to the stats checks or the nothing-found line.
            List<ExploreMapNodeObj> exploredNodeList = moveExploreResponseData.nodesExplored ?? new List<ExploreMapNodeObj>();

            ExploreMapNodeObj[,] currentNodeObjs = exploreMap.GetNodeMap();

            bool encounterChimera = false;
            bool foundKilledChimera = false;
            bool encounterLoots = false;
            bool encounterTrap = false;
            bool encounterShrine = false;
            bool encounterBossReveal = false;
            bool encounterUnlock = false;
            bool foundBossDefeat = false;
            bool foundBossChestReward = false;
            ExploreMapNodeObj bossChestReward = null;
            int newExploredNodeCount = 0;

            // Each value is the difference between old and new, floored at zero. Example: health 7
            // to 5 gives trapDamage 2 and healthRecovered 0, and stamina 3 to 6 gives
            // staminaRecovered 3.
            int trapDamage = Math.Max(0, oldHealth - exploreMapObj.health);
            int healthRecovered = Math.Max(0, exploreMapObj.health - oldHealth);
            int staminaRecovered = Math.Max(0, exploreMapObj.stamina - oldStamina);

            foreach (ExploreMapNodeObj exploredNode in exploredNodeList)
            {
                // Looks up the local node at the returned coordinates. Its state is read before
                // the merge because the flags compare before and after.
                ExploreMapNodeObj currentNode = currentNodeObjs[exploredNode.xPos, exploredNode.yPos];

                bool previouslyUnexplored = currentNode.IsUnexplored();
                bool previouslyBlocked = currentNode.IsBlocked();
                bool previouslyTrap = currentNode.IsTrap();
                bool previouslyShrine = currentNode.IsShrine();
                bool clickedNode = IsPendingMoveNode(currentNode);

                currentNode.status = exploredNode.status;
                currentNode.dropType = exploredNode.dropType;
                currentNode.itemName = exploredNode.itemName;
                currentNode.itemQuantity = exploredNode.itemQuantity;

                // Only the clicked node is rewritten. A resolved chimera becomes an AXP item worth
                // axpPerChimera, and a resolved boss with an item name becomes an item, so the
                // loot branch below can record it.
                if (clickedNode)
                {
                    NormalizeClickedSpecialResult(currentNode);
                }

                if (previouslyUnexplored && !currentNode.IsUnexplored())
                {
                    newExploredNodeCount += 1;
                }

                if (previouslyBlocked && !currentNode.IsBlocked())
                {
                    encounterUnlock = true;
                }

                // Trap damage is credited only to the clicked node, and only when health actually
                // dropped. The saved drop type also covers a node whose merged payload no longer
                // reports a trap.
                bool wasTrapVisit = currentNode.IsTrap() ||
                                    IsVisitedTrapPayload(currentNode) ||
                                    previouslyTrap ||
                                    IsPendingDropType("Trap");
                if (clickedNode && wasTrapVisit && trapDamage > 0)
                {
                    encounterTrap = true;
                    MarkTrapStepped(currentNode);
                }

                bool wasShrineVisit = currentNode.IsShrine() ||
                                      IsVisitedShrinePayload(currentNode) ||
                                      previouslyShrine ||
                                      IsPendingDropType("Shrine");
                // A shrine visit needs the clicked node and a saved status of 1, 2 or 3; stamina
                // or health gain is not checked.
                if (clickedNode && wasShrineVisit && IsPendingResolveStatus())
                {
                    encounterShrine = true;
                    MarkShrineVisited(currentNode);
                }

                // A boss revealed by this move, whether or not it was the clicked node.
                if (previouslyUnexplored && currentNode.IsBossChimera() && !currentNode.IsUnexplored())
                {
                    encounterBossReveal = true;
                }

                // A boss fight counts as won when the clicked node was a boss by its saved drop
                // type, had a saved status of 1, 2 or 3, and is explored after the merge.
                if (clickedNode &&
                    IsPendingResolveStatus() &&
                    IsPendingDropType("BossChimera") &&
                    currentNode.IsExplored())
                {
                    foundBossDefeat = true;
                }

                // Chimera and loot are handled exclusively per node. A chimera that is blocked or
                // just revealed raises encounterChimera; otherwise an item drop is added to the
                // loot list and may mark a killed chimera or a boss chest for the clicked node.
                if (currentNode.IsChimera() && (currentNode.IsBlocked() || previouslyUnexplored && currentNode.IsExplored()))
                {
                    encounterChimera = true;
                }
                else if (currentNode.IsItemDrop())
                {
                    encounterLoots = true;

                    AddLoot(currentNode);

                    if (clickedNode &&
                        IsPendingResolveStatus() &&
                        IsPendingDropType("Chimera") &&
                        !string.IsNullOrEmpty(currentNode.itemName) &&
                        currentNode.itemName.Equals("AXP"))
                    {
                        foundKilledChimera = true;
                    }

                    if (clickedNode &&
                        IsPendingResolveStatus() &&
                        IsPendingDropType("BossChimera"))
                    {
                        foundBossChestReward = true;
                        bossChestReward = currentNode;
                    }
                }
            }

            // Compares blocked counts over the whole grid. For example, 3 blocked before the merge
            // and 2 after also sets encounterUnlock.
            if (GetBlockedNodeCount() < oldBlockedNodeCount)
            {
                encounterUnlock = true;
            }

            if (exploreSessionObj != null)
            {
                // Points the new session back at the local map, as the camp handler does, so both
                // share one map object.
                exploreSessionObj.cachedData = exploreMap;
            }

            // Quest counters only move by positive amounts; a shrine that raises stamina or health
            // gives 0 here rather than a negative use.
            int staminaUsed = Math.Max(0, oldStamina - exploreMapObj.stamina);
            int healthUsed = Math.Max(0, oldHealth - exploreMapObj.health);

            if (staminaUsed > 0)
            {
                AxieSessionHelper.UpdateStaminaUsed(staminaUsed);
            }
            if (healthUsed > 0)
            {
                AxieSessionHelper.UpdateHeartUsed(healthUsed);
            }
            if (newExploredNodeCount > 0)
            {
                AxieSessionHelper.UpdateTilesExplored(newExploredNodeCount);
            }

            // The quest view is refreshed once, and only when one of the counters changed.
            if (staminaUsed > 0 || healthUsed > 0 || newExploredNodeCount > 0)
            {
                lobbyController.RefreshUi(LobbyUiScope.Quests, false);
            }

            // The first matching case picks the single dialog shown. Trap, shrine, boss and unlock
            // outcomes outrank the out-of-health and out-of-stamina lines, which in turn outrank
            // the ordinary chimera and loot lines.
            if (encounterTrap)
            {
                IdleAnimationWithTrapDamage(trapDamage);
            }
            else if (encounterShrine)
            {
                IdleAnimationWithShrineRecovery(healthRecovered, staminaRecovered);
            }
            else if (foundBossChestReward)
            {
                IdleAnimationWithBossChestReward(bossChestReward, encounterUnlock);
            }
            else if (foundBossDefeat)
            {
                IdleAnimationWithBossDefeat(encounterUnlock);
            }
            else if (encounterBossReveal)
            {
                IdleAnimationWithBossReveal();
            }
            else if (encounterUnlock)
            {
                IdleAnimationWithUnlock();
            }
            else if (exploreMap.health <= 0)
            {
                IdleAnimationOutOfHealth();
            }
            else if (exploreMap.stamina <= 0)
            {
                IdleAnimationOutOfStamina();
            }
            else if (encounterChimera)
            {
                IdleAnimationWithChimera();
            }
            else if (foundKilledChimera)
            {
                IdleAnimationWithKilledChimera();
            }
            else if (encounterLoots)
            {
                IdleAnimationWithTreasures();
            }
            else
            {
                IdleAnimationWithNoFinding();
            }

            UpdateStats();

            RefreshMap();

            RefreshHarvestButton();

            // Cleared last, because every classification above reads the pending fields.
            ClearPendingMove();
        }
        else
        {
            // On failure nothing is merged. The pending move is cleared and the map refreshed so
            // the nodes locked in MoveExplore are redrawn before the error panel shows.
            string resultMessage = APIHelper.instance.moveExploreResponse != null
                ? APIHelper.instance.moveExploreResponse.resultMessage
                : "Something went wrong.";

            ClearPendingMove();
            RefreshMap();

            lobbyController.DisplayErrorPanel(resultMessage);
        }
    }

    /// <summary>
    /// A trap counts as stepped either by its key, recorded for traps stepped on in this map, or by
    /// a TrapBroken or None-with-Trap payload.
    /// </summary>
    public bool IsTrapStepped(ExploreMapNodeObj mapNode)
    {
        return mapNode != null && (steppedTrapNodeKeys.Contains(GetMapNodeKey(mapNode)) || IsVisitedTrapPayload(mapNode));
    }

    /// <summary>
    /// An explored shrine also counts as visited, besides the recorded key and the None-with-Shrine
    /// payload.
    /// </summary>
    public bool IsShrineVisited(ExploreMapNodeObj mapNode)
    {
        return mapNode != null && (
            (mapNode.IsExplored() && mapNode.IsShrine()) ||
            visitedShrineNodeKeys.Contains(GetMapNodeKey(mapNode)) ||
            IsVisitedShrinePayload(mapNode));
    }

    /// <summary>
    /// Records the key and rewrites the payload to TrapBroken with no item name, which
    /// IsVisitedTrapPayload recognises, so MoveExplore ignores later taps on the node.
    /// </summary>
    private void MarkTrapStepped(ExploreMapNodeObj mapNode)
    {
        if (mapNode == null)
        {
            return;
        }

        steppedTrapNodeKeys.Add(GetMapNodeKey(mapNode));

        mapNode.dropType = "TrapBroken";
        mapNode.itemName = "";
    }

    private void MarkShrineVisited(ExploreMapNodeObj mapNode)
    {
        if (mapNode == null)
        {
            return;
        }

        visitedShrineNodeKeys.Add(GetMapNodeKey(mapNode));

        // Clear the resource-giver payload so every UI/update path treats this as an inactive shrine,
        // while keeping the shrine type marker so RefreshMap still uses the Shrine visual sprite.
        mapNode.status = 1;
        mapNode.dropType = "None";
        mapNode.itemName = "Shrine";
    }

    /// <summary>
    /// Coordinate key: a node at x 3, y 4 gives "3:4", so each cell of one grid has its own key.
    /// </summary>
    private string GetMapNodeKey(ExploreMapNodeObj mapNode)
    {
        return mapNode.xPos + ":" + mapNode.yPos;
    }

    /// <summary>
    /// Payload forms that mark a used trap: drop type TrapBroken, or drop type None with item name
    /// Trap.
    /// </summary>
    private bool IsVisitedTrapPayload(ExploreMapNodeObj mapNode)
    {
        return mapNode != null && (mapNode.IsTrapBroken() || (mapNode.HasDropType("None") && HasItemName(mapNode, "Trap")));
    }

    private bool IsVisitedShrinePayload(ExploreMapNodeObj mapNode)
    {
        return mapNode != null && mapNode.HasDropType("None") && HasItemName(mapNode, "Shrine");
    }

    /// <summary>
    /// Exact, case-sensitive comparison of the item name; a null node or an empty name gives false.
    /// </summary>
    private bool HasItemName(ExploreMapNodeObj mapNode, string itemName)
    {
        return mapNode != null && !string.IsNullOrEmpty(mapNode.itemName) && mapNode.itemName.Equals(itemName);
    }

    private bool IsPendingMoveNode(ExploreMapNodeObj mapNode)
    {
        return mapNode != null && mapNode.xPos == pendingMoveX && mapNode.yPos == pendingMoveY;
    }

    /// <summary>
    /// Compares the saved drop type after normalising both sides, and a saved value of "boss" also
    /// matches BossChimera. Example: a saved "Boss_Chimera" normalises to "bosschimera" and
    /// matches.
    /// </summary>
    private bool IsPendingDropType(string dropType)
    {
        string pending = NormalizeDropType(pendingMoveDropType);
        string expected = NormalizeDropType(dropType);

        if (expected.Equals("bosschimera"))
        {
            return pending.Equals("bosschimera") || pending.Equals("boss");
        }

        return pending.Equals(expected);
    }

    /// <summary>
    /// Only saved statuses 1, 2 and 3 count. The initial -1 never does, so checks that use this are
    /// false when no move is pending.
    /// </summary>
    private bool IsPendingResolveStatus()
    {
        return pendingMoveStatus == 1 ||
               pendingMoveStatus == 2 ||
               pendingMoveStatus == 3;
    }

    /// <summary>
    /// Applies only to an explored node whose saved status is 1, 2 or 3. A pending chimera still
    /// reported as a chimera is replaced by an AXP item of quantity axpPerChimera. A pending boss
    /// with an item name keeps its name and quantity and only has dropType set to Item.
    /// </summary>
    private void NormalizeClickedSpecialResult(ExploreMapNodeObj mapNode)
    {
        if (mapNode == null || !mapNode.IsExplored())
        {
            return;
        }

        if (!IsPendingResolveStatus())
        {
            return;
        }

        if (IsPendingDropType("Chimera") && mapNode.IsChimera())
        {
            mapNode.dropType = "Item";
            mapNode.itemName = "AXP";
            mapNode.itemQuantity = landExploreController.axpPerChimera;
            return;
        }

        if (IsPendingDropType("BossChimera") && mapNode.IsBossChimera() && !string.IsNullOrEmpty(mapNode.itemName))
        {
            mapNode.dropType = "Item";
        }
    }

    /// <summary>
    /// Counts the blocked, non-null cells within the array's bounds; it is called before and after
    /// a move merge to detect unlocks.
    /// </summary>
    private int GetBlockedNodeCount()
    {
        int count = 0;
        ExploreMapNodeObj[,] mapNodeObjs = exploreMap.GetNodeMap();

        for (int yPos = mapNodeObjs.GetLowerBound(1); yPos <= mapNodeObjs.GetUpperBound(1); yPos++)
        {
            for (int xPos = mapNodeObjs.GetLowerBound(0); xPos <= mapNodeObjs.GetUpperBound(0); xPos++)
            {
                ExploreMapNodeObj mapNode = mapNodeObjs[xPos, yPos];
                if (mapNode != null && mapNode.IsBlocked())
                {
                    count += 1;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Returns "reward found" when there is no node or no item name. Gem and AXP show as quantity
    /// then name, e.g. "50 Gem"; other names get an x prefix, so quantity 3 gives "x3 " followed by
    /// the name.
    /// </summary>
    private string GetRewardText(ExploreMapNodeObj rewardNode)
    {
        if (rewardNode == null || string.IsNullOrEmpty(rewardNode.itemName))
        {
            return "reward found";
        }

        // Shard amounts of 1000 or more are shown in thousands with integer division. For example,
        // 2500 shows as "2K Shard"; a smaller amount shows as the item text below.
        if (rewardNode.itemName.Equals("Shard") && rewardNode.itemQuantity >= 1000)
        {
            return (rewardNode.itemQuantity / 1000).ToString() + "K Shard";
        }

        if (rewardNode.itemName.Equals("Gem") || rewardNode.itemName.Equals("AXP"))
        {
            return rewardNode.itemQuantity.ToString() + " " + rewardNode.itemName;
        }

        return "x" + rewardNode.itemQuantity.ToString() + " " + rewardNode.itemName;
    }

    private void ClearPendingMove()
    {
        pendingMoveStatus = -1;
        pendingMoveDropType = "";
        pendingMoveX = -1;
        pendingMoveY = -1;
    }

    /// <summary>
    /// Removes underscores, hyphens and spaces and lower-cases the rest, e.g. "Boss-Chimera" gives
    /// "bosschimera"; null or empty gives the empty string.
    /// </summary>
    private string NormalizeDropType(string dropType)
    {
        if (string.IsNullOrEmpty(dropType))
        {
            return "";
        }

        return dropType.Replace("_", "").Replace("-", "").Replace(" ", "").ToLowerInvariant();
    }

    /// <summary>
    /// Needs the controller grid to exist; called after camp and move responses to redraw nodes
    /// from the current map objects.
    /// </summary>
    public void RefreshMap()
    {
        foreach (LandExploreMapNodeController landExploreMapNodeController in landExploreMapNodeControllers)
        {
            landExploreMapNodeController.RefreshNode();
        }
    }

    /// <summary>
    /// Calls LockNode on every node while a move request is in flight.
    /// </summary>
    public void LockMap()
    {
        foreach (LandExploreMapNodeController landExploreMapNodeController in landExploreMapNodeControllers)
        {
            landExploreMapNodeController.LockNode();
        }
    }

    /// <summary>
    /// Adds a node's reward to the loot list. Item drops merge by exact item name into every loot
    /// node with that name, and a name not yet listed gets a new loot node. A chimera node adds
    /// axpPerChimera to the AXP entry the same way. Null nodes and item drops without a name are
    /// ignored.
    /// </summary>
    public void AddLoot(ExploreMapNodeObj mapNode)
    {
        if (mapNode == null)
        {
            return;
        }

        if (mapNode.IsItemDrop())
        {
            string itemName = mapNode.itemName;

            if (string.IsNullOrEmpty(itemName))
            {
                return;
            }

            bool lootFound = false;

            foreach (LandExploreLootNodeController landExploreLootNodeController in landExploreLootNodeControllers)
            {
                if (landExploreLootNodeController.exploreLootRef.itemName.Equals(itemName))
                {
                    landExploreLootNodeController.AddLoot(mapNode.itemQuantity);

                    lootFound = true;
                }
            }

            if (!lootFound)
            {
                ExploreLootObj exploreLootObj = new ExploreLootObj();
                exploreLootObj.itemName = mapNode.itemName;
                exploreLootObj.quantity = mapNode.itemQuantity;

                // Also added to the map's lootData, so the new loot stays in the map object the
                // session points at.
                exploreMap.lootData.Add(exploreLootObj);

                AddNewLootNode(exploreLootObj);
            }
        }
        else if (mapNode.IsChimera())
        {
            bool chimeraKillFound = false;

            int killReward = landExploreController.axpPerChimera;

            foreach (LandExploreLootNodeController landExploreLootNodeController in landExploreLootNodeControllers)
            {
                if (landExploreLootNodeController.exploreLootRef.itemName.Equals("AXP"))
                {
                    landExploreLootNodeController.AddLoot(killReward);

                    chimeraKillFound = true;
                }
            }

            if (!chimeraKillFound)
            {
                ExploreLootObj exploreLootObj = new ExploreLootObj();
                exploreLootObj.itemName = "AXP";
                exploreLootObj.quantity = killReward;

                exploreMap.lootData.Add(exploreLootObj);

                AddNewLootNode(exploreLootObj);
            }
        }
    }

    public void UpdateStats()
    {
        // Writes stamina and health as current/total, e.g. "3/10", and the explored fraction as a
        // rounded percent, so 0.42 becomes "42%".
        staminaText.text = exploreMap.stamina.ToString() + "/" + exploreMap.totalStamina.ToString();
        healthText.text = exploreMap.health.ToString() + "/" + exploreMap.totalHealth.ToString();
        exploredText.text = string.Format("{0:0%}", exploreMap.GetExploredPercentage());

        // Recomputes the camp button because it depends on these same stamina, health and explored
        // values.
        RefreshCampButton();
    }

    public void HarvestExplore()
    {
        MasterAudio.PlaySoundAndForget("ButtonClick");

        InlineBusyTarget busyTarget = LobbyBusyButtonUtility.Prepare(
            harvestButtonCanvasGroup,
            "...");

        // The inline request key allows one harvest at a time; when the lobby refuses to start it,
        // no request is sent. Both response branches end the request with the same key.
        if (!lobbyController.TryBeginInlineRequest(ExploreHarvestRequestKey, busyTarget))
        {
            return;
        }

        HarvestExploreRequest harvestExploreRequest = new HarvestExploreRequest();

        HarvestExploreRequestData requestData = new HarvestExploreRequestData(
                    AxieSessionHelper.GetAccountWallet().id,
                    exploringSessionNode.sessionRef.exploreSession.id
            );

        harvestExploreRequest.data = requestData;

        APIHelper.HarvestExplore(harvestExploreRequest, CheckHarvestExploreResponse);
    }

    public void CheckHarvestExploreResponse()
    {
        if (APIHelper.instance.harvestExploreResponse != null &&
                APIHelper.instance.harvestExploreResponse.resultCode.Equals("0"))
        {
            // On success the item response is applied first, then the views are refreshed, the
            // obtained panel is shown only if items came back, the map is hidden and the session
            // is removed from the land explore list.
            LobbyMutationHelper.ApplyGenericItemResponse(APIHelper.instance.harvestExploreResponse.data);

            lobbyController.RefreshUi(LobbyUiScope.Header | LobbyUiScope.Quests | LobbyUiScope.Items, false);

            lobbyController.EndInlineRequest(ExploreHarvestRequestKey);

            if (APIHelper.instance.harvestExploreResponse.data.obtainedItems.Count > 0)
            {
                obtainedController.SetObtainedList(APIHelper.instance.harvestExploreResponse.data);

                obtainedController.DisplayObtainedPanel();
            }

            HideLandExploreMapPanel();

            landExploreController.RemoveHarvestedSession(exploringSessionNode.sessionRef);
        }
        else
        {
            string resultMessage = APIHelper.instance.harvestExploreResponse != null
                ? APIHelper.instance.harvestExploreResponse.resultMessage
                : "Something went wrong.";

            lobbyController.EndInlineRequest(ExploreHarvestRequestKey);
            lobbyController.DisplayErrorPanel(resultMessage);
        }
    }

    public void RefreshHarvestButton()
    {
        // Harvest stays disabled and dimmed to 0.8 alpha on the first turn.
        if (exploreMap.IsFirstTurn())
        {
            harvestButtonCanvasGroup.interactable = false;
            harvestButtonCanvasGroup.alpha = 0.8f;
        }
        else
        {
            harvestButtonCanvasGroup.interactable = true;
            harvestButtonCanvasGroup.alpha = 1;
        }
    }

    public void RefreshCampButton()
    {
        // The camp button shows only while the map is not fully explored and stamina or health is
        // at or below zero. It is enabled and animated when the wallet holds at least the camp
        // cost; otherwise it is dimmed and still.
        if (exploreMap.GetExploredPercentage() < 1)
        {
            if (exploreMap.stamina <= 0 || exploreMap.health <= 0)
            {
                campExploreGemCostText.text = AxieFormulaHelper.GetCampExploreGemCost().ToString();

                campButtonRoot.SetActive(true);

                if (AxieSessionHelper.GetAccountWallet().gemAmount >= AxieFormulaHelper.GetCampExploreGemCost())
                {
                    campButtonCanvasGroup.interactable = true;
                    campButtonCanvasGroup.alpha = 1;

                    campButtonAnimation.enabled = true;
                }
                else
                {
                    campButtonCanvasGroup.interactable = false;
                    campButtonCanvasGroup.alpha = 0.8f;

                    campButtonAnimation.enabled = false;
                }
            }
            else
            {
                campButtonRoot.SetActive(false);
            }
        }
        else
        {
            campButtonRoot.SetActive(false);
        }
    }
}
