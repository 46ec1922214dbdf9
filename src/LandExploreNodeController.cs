/*
 * One row of the session list. SetSession binds a session and its list controller, and
 * RefreshNode, which that controller calls every frame, shows the land name and the explored
 * share. Opening the row passes it to the map controller and shows the map panel.
 */
using UnityEngine;
using TMPro;

public class LandExploreNodeController : MonoBehaviour
{
    public LandExploreSessionObj sessionRef;
    public LandExploreController landExploreController;
    public TextMeshProUGUI landNameText;
    public TextMeshProUGUI exploredText;

    public void SetSession(LandExploreController landExploreController, LandExploreSessionObj session)
    {
        this.landExploreController = landExploreController;
        sessionRef = session;

        RefreshNode();
    }

    public void RefreshNode()
    {
        landNameText.text = AxieDatabaseHelper.GetLandBaseByKey(sessionRef.exploreSession.landKey).name;
        // The {0:0%} format multiplies by 100 and rounds, so 0.256 shows as 26%.
        exploredText.text = string.Format("{0:0%}", sessionRef.exploreSession.cachedData.GetExploredPercentage());
    }

    public void OpenLandExploreMap()
    {
        landExploreController.landExploreMapController.InitializeLandExploreMap(this);
        landExploreController.landExploreMapController.DisplayLandExploreMapPanel();
    }
}
