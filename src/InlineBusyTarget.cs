using UnityEngine.UI;
using TMPro;

/// <summary>
/// A button that shows a busy label while its request is in flight; ResetState puts back the
/// label and the interactable state it had when prepared.
/// </summary>
public class InlineBusyTarget
{
    private readonly Button button;
    private readonly TextMeshProUGUI label;
    private readonly string busyText;
    private readonly string idleText;
    private readonly bool idleInteractable;

    public InlineBusyTarget(Button button, TextMeshProUGUI label, string busyText)
    {
        this.button = button;
        this.label = label;
        this.busyText = busyText;
        idleText = label != null ? label.text : null;
        idleInteractable = button == null || button.interactable;
    }

    public void SetBusy(bool busy)
    {
        if (!busy)
        {
            ResetState();
            return;
        }

        if (button != null)
        {
            button.interactable = false;
        }

        if (label != null)
        {
            label.text = busyText;
        }
    }

    public void ResetState()
    {
        if (button != null)
        {
            button.interactable = idleInteractable;
        }

        if (label != null)
        {
            label.text = idleText;
        }
    }
}
