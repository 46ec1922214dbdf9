// Stand-in for UnityEngine.UI.Button: the host turns a click into onClick when it is interactable.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        // Off while any CanvasGroup above it is not interactable, as in Unity.
        public bool IsInteractable()
        {
            for (Transform parent = transform; parent != null; parent = parent.parent)
            {
                CanvasGroup canvasGroup = parent.gameObject.GetComponent<CanvasGroup>();
                if (canvasGroup != null && !canvasGroup.interactable)
                {
                    return false;
                }
            }
            return interactable;
        }
    }
}
