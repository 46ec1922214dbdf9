/*
 * Panel listing obtained items. SetObtainedList writes one "xN name" line per item, and
 * DisplayObtainedPanel shows the panel. Closing plays a click sound before hiding; an empty list
 * gives empty text.
 */
using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

public class ObtainedController : MonoBehaviour
{
    public GameObject obtainedPanel;
    public TextMeshProUGUI obtainedListText;

    public void SetObtainedList(GenericItemResponseData responseData)
    {
        obtainedListText.text = string.Join("\n", responseData.obtainedItems.ConvertAll(item => "x" + item.quantity + " " + item.itemName));
    }

    public void DisplayObtainedPanel()
    {
        LobbyUiTransitionUtility.Show(obtainedPanel);
    }

    public void CloseObtainedPanel()
    {
        MasterAudio.PlaySoundAndForget("ButtonClick");

        LobbyUiTransitionUtility.Hide(obtainedPanel);
    }
}
