// Stand-in for UnityEngine.CanvasGroup: the alpha and interactable state of a UI group.
namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}
