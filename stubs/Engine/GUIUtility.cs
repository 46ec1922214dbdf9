// Stand-in for UnityEngine.GUIUtility: the system clipboard.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer = "";
    }
}
