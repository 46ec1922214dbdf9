/*
 * Collects log lines in one growing string and shows them in a panel. The text is copied only when
 * DisplayDebugPanel runs, so later logs need another call to appear.
 */
using UnityEngine;
using TMPro;

public class DebugController : MonoBehaviour
{
    public GameObject debugPanel;
    public TextMeshProUGUI debugText;
    public string logs = "";

    public void AddLog(string log)
    {
        logs += log + "\n";
    }

    public void DisplayDebugPanel()
    {
        debugText.text = logs;
        LobbyUiTransitionUtility.Show(debugPanel);
    }

    public void HideDebugPanel()
    {
        LobbyUiTransitionUtility.Hide(debugPanel);
    }
}
