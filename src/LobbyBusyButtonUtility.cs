/*
 * Builds an InlineBusyTarget from the target's Button and the first TextMeshProUGUI found on it or
 * its children, together with the busy text. A null target, whether GameObject or CanvasGroup,
 * gives null.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class LobbyBusyButtonUtility
{
    public static InlineBusyTarget Prepare(GameObject target, string busyText)
    {
        if (target == null)
        {
            return null;
        }

        return new InlineBusyTarget(target.GetComponent<Button>(), target.GetComponentInChildren<TextMeshProUGUI>(), busyText);
    }

    public static InlineBusyTarget Prepare(CanvasGroup target, string busyText)
    {
        return Prepare(target != null ? target.gameObject : null, busyText);
    }
}
