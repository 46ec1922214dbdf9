/*
 * Fills the lobby's gem, quest and item texts from the session account for whichever scopes are
 * flagged. It also shows and hides the error panel, and keeps a registry of in-flight inline
 * requests by key so one key never runs twice at once.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

public class AxieLobbyController : MonoBehaviour
{
    public TextMeshProUGUI gemText;
    public TextMeshProUGUI questText;
    public TextMeshProUGUI itemsText;
    public GameObject errorPanel;
    public TextMeshProUGUI errorText;

    private Dictionary<string, InlineBusyTarget> inlineRequests = new Dictionary<string, InlineBusyTarget>();

    void Start()
    {
        // The session account must be set before Start, since every scope reads it.
        RefreshUi(LobbyUiScope.Header | LobbyUiScope.Quests | LobbyUiScope.Items, false);
    }

    public void RefreshUi(LobbyUiScope scope, bool animate)
    {
        AccountObj account = AxieSessionHelper.GetAccount();

        // Scopes are bit flags, so any combination can be refreshed in one call.
        if ((scope & LobbyUiScope.Header) != 0)
        {
            gemText.text = account.wallet.gemAmount.ToString();
        }

        if ((scope & LobbyUiScope.Quests) != 0)
        {
            questText.text = "Gems spent " + account.gemSpent + ", stamina used " + account.staminaUsed + ", hearts used " + account.heartUsed + ", tiles explored " + account.tilesExplored;
        }

        if ((scope & LobbyUiScope.Items) != 0)
        {
            // An empty item list gives an empty text.
            itemsText.text = string.Join(", ", account.items.ConvertAll(item => item.itemName + " x" + item.quantity));
        }
    }

    public void DisplayErrorPanel(string message)
    {
        errorText.text = message;

        LobbyUiTransitionUtility.Show(errorPanel);
    }

    public void CloseErrorPanel()
    {
        MasterAudio.PlaySoundAndForget("ButtonClick");

        LobbyUiTransitionUtility.Hide(errorPanel);
    }

    /// <summary>
    /// Returns false while a request under the same key is in flight; otherwise marks the busy
    /// target busy until EndInlineRequest.
    /// </summary>
    public bool TryBeginInlineRequest(string requestKey, InlineBusyTarget busyTarget)
    {
        if (inlineRequests.ContainsKey(requestKey))
        {
            return false;
        }

        // The key is held even when no busy target is given, so a null target still blocks
        // duplicates.
        inlineRequests.Add(requestKey, busyTarget);
        busyTarget?.SetBusy(true);

        return true;
    }

    public void EndInlineRequest(string requestKey)
    {
        // An unknown key does nothing. A known key is released and its target is reset with
        // ResetState.
        if (inlineRequests.TryGetValue(requestKey, out InlineBusyTarget busyTarget))
        {
            inlineRequests.Remove(requestKey);
            busyTarget?.ResetState();
        }
    }
}
