/*
 * Builds the Lobby hierarchy under a root named "Lobby" and wires the controllers to one another:
 * the lobby with its header, quest and item texts; the land explore list with its session node
 * template; the explore map with its panel, grids, loot list and buttons; and the obtained,
 * confirmation and error panels. Templates are built under an inactive "Prefabs" child. Panels are
 * created inactive with active children, so they show once their root is activated. The map
 * controller is the only path to the obtained and confirmation controllers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Lobby scene, built as its scene file would be, with its prefabs under an inactive root.
/// </summary>
public static class LobbyScene
{
    public static void Build()
    {
        Transform canvas = new GameObject("Lobby").transform;
        // Because "Prefabs" is inactive, every template under it is inactive in the hierarchy.
        // Program's click lookup and screen print therefore skip them.
        Transform prefabs = SceneBuilder.Add("Prefabs", canvas, false).transform;

        AxieLobbyController lobby = SceneBuilder.Add<AxieLobbyController>("LobbyController", canvas);
        lobby.gemText = SceneBuilder.Text("GemText", canvas);
        lobby.questText = SceneBuilder.Text("QuestText", canvas);
        lobby.itemsText = SceneBuilder.Text("ItemsText", canvas);
        // The back button's lambda captures this transition component and loads the "Login" scene
        // that Program registers.
        AxieTransitionController transition = lobby.gameObject.AddComponent<AxieTransitionController>();
        SceneBuilder.Button("BackToLoginButton", canvas, "Back to login", () => transition.LoadScene("Login"));

        LandExploreController landExplore = SceneBuilder.Add<LandExploreController>("LandExploreController", canvas);
        landExplore.axpPerChimera = 10;
        landExplore.landExplorePanel = SceneBuilder.Add("LandExplorePanel", canvas, false);
        landExplore.landExploreContentRoot = SceneBuilder.Add("SessionList", landExplore.landExplorePanel.transform);
        LandExploreNodeController sessionNode = SceneBuilder.Add<LandExploreNodeController>("LandExploreNode", prefabs);
        // AddButton puts both the label and the Button on the node object itself. landNameText is
        // that initially empty label, and a click on the node calls OpenLandExploreMap.
        sessionNode.landNameText = SceneBuilder.AddButton(sessionNode.gameObject, "", sessionNode.OpenLandExploreMap).GetComponent<TMPro.TextMeshProUGUI>();
        sessionNode.exploredText = SceneBuilder.Text("ExploredText", sessionNode.transform);
        // The controller holds the node under "Prefabs" as its template reference.
        landExplore.landExploreNodePrefab = sessionNode.gameObject;

        LandExploreMapController map = SceneBuilder.Add<LandExploreMapController>("LandExploreMapController", canvas);
        landExplore.landExploreMapController = map;
        map.lobbyController = lobby;
        map.landExploreController = landExplore;
        map.landExploreMapPanel = SceneBuilder.Add("LandExploreMapPanel", canvas, false);
        // Every child below is created active. They show once the map panel is activated.
        Transform panel = map.landExploreMapPanel.transform;
        map.landNameText = SceneBuilder.Text("LandNameText", panel);
        map.landImage = SceneBuilder.Add<Image>("LandImage", panel);
        map.landIconImage = SceneBuilder.Add<Image>("LandIconImage", panel);
        map.axieMixer = SceneBuilder.Add<AxieMixerController>("ScoutAxie", panel);
        map.staminaText = SceneBuilder.Text("StaminaText", panel);
        map.healthText = SceneBuilder.Text("HealthText", panel);
        map.exploredText = SceneBuilder.Text("ExploredText", panel);
        map.dialogRoot = SceneBuilder.Add("Dialog", panel);
        map.dialogText = SceneBuilder.Text("DialogText", map.dialogRoot.transform);
        // Creates six inactive grids, MapGrid0 to MapGrid5. A grid's list index equals the number
        // in its name.
        map.mapNodeContentRoot = new List<GameObject>();
        for (int columns = 0; columns <= 5; columns++)
        {
            map.mapNodeContentRoot.Add(SceneBuilder.Add("MapGrid" + columns, panel, false));
        }
        map.lootNodeContentRoot = SceneBuilder.Add("LootList", panel);
        map.campButtonRoot = SceneBuilder.Add("Camp", panel, false);
        // The camp root starts inactive, so this button and the gem cost text show only when the
        // root is activated.
        Button campButton = SceneBuilder.Button("CampButton", map.campButtonRoot.transform, "Camp", map.AttemptCampExplore);
        // The camp button gets its own CanvasGroup and Animation, which the map controller holds.
        map.campButtonCanvasGroup = campButton.gameObject.AddComponent<CanvasGroup>();
        map.campButtonAnimation = campButton.gameObject.AddComponent<Animation>();
        map.campExploreGemCostText = SceneBuilder.Text("CampGemCostText", map.campButtonRoot.transform);
        // Only the harvest button's CanvasGroup is kept; the Button itself is not stored.
        map.harvestButtonCanvasGroup = SceneBuilder.Button("HarvestButton", panel, "Harvest", map.HarvestExplore).gameObject.AddComponent<CanvasGroup>();
        SceneBuilder.Button("CloseMapButton", panel, "Close", map.CloseLandExploreMapPanel);
        SceneBuilder.Button("CloseAndRefreshButton", panel, "Close and refresh", map.CloseLandExploreMapPanelAndRefreshLandExplore);

        LandExploreMapNodeController mapNode = SceneBuilder.Add<LandExploreMapNodeController>("MapNode", prefabs);
        mapNode.nodeButton = SceneBuilder.AddButton(mapNode.gameObject, "", mapNode.SelectNode);
        // AddButton on the line above added the TextMeshProUGUI to the node object, so this
        // fetches that label.
        mapNode.nodeText = mapNode.GetComponent<TMPro.TextMeshProUGUI>();
        map.mapNodePrefab = mapNode.gameObject;
        LandExploreLootNodeController lootNode = SceneBuilder.Add<LandExploreLootNodeController>("LootNode", prefabs);
        // The loot node has a text and no button, so it cannot be clicked.
        lootNode.lootText = lootNode.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        map.lootNodePrefab = lootNode.gameObject;

        // The obtained panel is inactive, with its list text and OK button as children.
        map.obtainedController = SceneBuilder.Add<ObtainedController>("ObtainedController", canvas);
        map.obtainedController.obtainedPanel = SceneBuilder.Add("ObtainedPanel", canvas, false);
        map.obtainedController.obtainedListText = SceneBuilder.Text("ObtainedListText", map.obtainedController.obtainedPanel.transform);
        SceneBuilder.Button("CloseObtainedButton", map.obtainedController.obtainedPanel.transform, "OK", map.obtainedController.CloseObtainedPanel);

        // The confirmation panel is inactive, holding the message text and the Yes and No buttons.
        map.confirmationController = SceneBuilder.Add<ConfirmationController>("ConfirmationController", canvas);
        map.confirmationController.confirmationPanel = SceneBuilder.Add("ConfirmationPanel", canvas, false);
        map.confirmationController.messageText = SceneBuilder.Text("MessageText", map.confirmationController.confirmationPanel.transform);
        SceneBuilder.Button("ConfirmButton", map.confirmationController.confirmationPanel.transform, "Yes", map.confirmationController.Confirm);
        SceneBuilder.Button("CancelButton", map.confirmationController.confirmationPanel.transform, "No", map.confirmationController.Cancel);

        // DisplayErrorPanel fills errorText and shows this inactive panel. CloseErrorPanel hides
        // it again.
        lobby.errorPanel = SceneBuilder.Add("ErrorPanel", canvas, false);
        lobby.errorText = SceneBuilder.Text("ErrorText", lobby.errorPanel.transform);
        SceneBuilder.Button("CloseErrorButton", lobby.errorPanel.transform, "Close", lobby.CloseErrorPanel);
    }
}
