/*
 * Builds and maintains the list of the account's explore sessions. It creates one node prefab
 * instance per session under the content root, and each node is refreshed every frame unless
 * stopRefreshing is set. InitializeLandExplore rebuilds the whole list from the account, and
 * RemoveHarvestedSession drops one session from both the account and the list. Nodes reach the map
 * controller through this object's landExploreMapController.
 */
using System.Collections.Generic;
using UnityEngine;

public class LandExploreController : MonoBehaviour
{
    public LandExploreMapController landExploreMapController;
    public GameObject landExplorePanel;
    public GameObject landExploreContentRoot;
    public GameObject landExploreNodePrefab;
    public int axpPerChimera;
    public bool stopRefreshing;

    public List<LandExploreNodeController> landExploreNodeControllers = new List<LandExploreNodeController>();

    void Start()
    {
        InitializeLandExplore(true);
    }

    void Update()
    {
        if (stopRefreshing)
        {
            return;
        }

        foreach (LandExploreNodeController landExploreNodeController in landExploreNodeControllers)
        {
            landExploreNodeController.RefreshNode();
        }
    }

    /// <summary>
    /// Lists the account's explore sessions anew, and shows the list panel when displayPanel is set.
    /// </summary>
    public void InitializeLandExplore(bool displayPanel)
    {
        // Old nodes are destroyed and the list cleared first, so calling this again never leaves
        // duplicate rows.
        foreach (LandExploreNodeController landExploreNodeController in landExploreNodeControllers)
        {
            Destroy(landExploreNodeController.gameObject);
        }

        landExploreNodeControllers.Clear();

        foreach (LandExploreSessionObj session in AxieSessionHelper.GetAccount().exploreSessions)
        {
            // Each node is spawned at the content root's position and rotation and parented to it,
            // so every row lives under the list content.
            LandExploreNodeController nodeScript = GameObject.Instantiate(landExploreNodePrefab, landExploreContentRoot.transform.position, landExploreContentRoot.transform.rotation, landExploreContentRoot.transform).GetComponent<LandExploreNodeController>();
            nodeScript.SetSession(this, session);

            landExploreNodeControllers.Add(nodeScript);
        }

        if (displayPanel)
        {
            LobbyUiTransitionUtility.Show(landExplorePanel);
        }
    }

    public void RemoveHarvestedSession(LandExploreSessionObj session)
    {
        AxieSessionHelper.GetAccount().exploreSessions.Remove(session);

        // The session is matched by reference, so only the exact object passed in is found; if no
        // node matches, that step is skipped.
        LandExploreNodeController nodeScript = landExploreNodeControllers.Find(node => node.sessionRef == session);

        if (nodeScript != null)
        {
            landExploreNodeControllers.Remove(nodeScript);
            Destroy(nodeScript.gameObject);
        }
    }
}
