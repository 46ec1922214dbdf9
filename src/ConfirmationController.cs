/*
 * Yes/no dialog: GetConfirmation stores both callbacks, sets the message and shows the panel.
 * Confirm or Cancel hides the panel and then runs the matching callback, if one was given. A later
 * GetConfirmation replaces the stored callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class ConfirmationController : MonoBehaviour
{
    public GameObject confirmationPanel;
    public TextMeshProUGUI messageText;

    private UnityAction yesAction;
    private UnityAction noAction;

    public void GetConfirmation(string message, UnityAction yesAction, UnityAction noAction)
    {
        this.yesAction = yesAction;
        this.noAction = noAction;
        messageText.text = message;

        LobbyUiTransitionUtility.Show(confirmationPanel);
    }

    public void Confirm()
    {
        LobbyUiTransitionUtility.Hide(confirmationPanel);

        yesAction?.Invoke();
    }

    public void Cancel()
    {
        LobbyUiTransitionUtility.Hide(confirmationPanel);

        noAction?.Invoke();
    }
}
