// Stand-in for UnityEngine.Time: set by EngineLoop each frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime;
        public static float time;
    }
}
