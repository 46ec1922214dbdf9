/*
 * Loads a scene by name through SceneManager, replacing the currently loaded scenes.
 */
using UnityEngine.SceneManagement;

public static class TransitionHelper
{
    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
