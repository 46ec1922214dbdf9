/*
 * Show and Hide forward to the immediate variants. These set the CanvasGroup's alpha and
 * interactable state and then toggle the panel's active state.
 */
using UnityEngine;

/// <summary>
/// Shows and hides panels through their CanvasGroup, so alpha and interactable follow the panel.
/// </summary>
public static class LobbyUiTransitionUtility
{
    public static void Show(GameObject panel)
    {
        ShowImmediate(panel);
    }

    public static void Hide(GameObject panel)
    {
        HideImmediate(panel);
    }

    public static void ShowImmediate(GameObject panel)
    {
        CanvasGroup canvasGroup = EnsureTransition(panel);
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;

        panel.SetActive(true);
    }

    public static void HideImmediate(GameObject panel)
    {
        CanvasGroup canvasGroup = EnsureTransition(panel);
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;

        panel.SetActive(false);
    }

    public static CanvasGroup EnsureTransition(GameObject panel)
    {
        // Adds a CanvasGroup on first use, so any panel works without one set up beforehand; later
        // calls reuse that component.
        CanvasGroup canvasGroup = panel.GetComponent<CanvasGroup>();

        return canvasGroup != null ? canvasGroup : panel.AddComponent<CanvasGroup>();
    }
}
