/*
 * One clickable cell of the explore map. SetMapNode binds it to a node, its map and the map
 * controller, and a click passes this cell to MoveExplore. RefreshNode redraws the label and
 * re-enables the button that LockNode disables.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LandExploreMapNodeController : MonoBehaviour
{
    public LandExploreMapController mapController;
    public ExploreMapNodeObj mapNodeRef;
    public ExploreMapObj mapRef;
    public Button nodeButton;
    public TextMeshProUGUI nodeText;

    public void SetMapNode(LandExploreMapController mapController, ExploreMapNodeObj mapNode, ExploreMapObj map)
    {
        this.mapController = mapController;
        mapNodeRef = mapNode;
        mapRef = map;

        RefreshNode();
    }

    public void SelectNode()
    {
        mapController.MoveExplore(this);
    }

    public void RefreshNode()
    {
        nodeText.text = GetNodeText();
        nodeButton.interactable = true;
    }

    public void LockNode()
    {
        nodeButton.interactable = false;
    }

    /// <summary>
    /// Checks run in order, so an unexplored node shows "?" whatever it holds. A trap or shrine the
    /// map controller reports as used wins over the drop type, and an explored Item node with
    /// quantity 2 of Potion shows "x2 Potion".
    /// </summary>
    private string GetNodeText()
    {
        if (mapNodeRef.IsUnexplored())
        {
            return "?";
        }

        if (mapController.IsTrapStepped(mapNodeRef))
        {
            return "Broken Trap";
        }

        if (mapController.IsShrineVisited(mapNodeRef))
        {
            return "Used Shrine";
        }

        if (mapNodeRef.IsItemDrop())
        {
            return "x" + mapNodeRef.itemQuantity + " " + mapNodeRef.itemName;
        }

        if (mapNodeRef.HasDropType("None"))
        {
            return mapNodeRef.IsBlocked() ? "Locked" : "";
        }

        return mapNodeRef.dropType;
    }
}
