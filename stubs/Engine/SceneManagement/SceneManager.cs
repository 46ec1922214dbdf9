// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes are built by code that the host
// registers under their names, in place of scene files. A load happens at the next frame: the
// current scene's objects are destroyed, but those kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static string pendingScene;

        public static void RegisterScene(string sceneName, Action build)
        {
            scenes[sceneName] = build;
        }

        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = sceneName;
        }

        internal static void LoadPendingScene()
        {
            if (pendingScene == null)
            {
                return;
            }
            string sceneName = pendingScene;
            pendingScene = null;
            EngineLoop.DestroySceneObjects();
            scenes[sceneName]();
        }
    }
}
