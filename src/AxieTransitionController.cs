/*
 * Exposes public methods that load a scene via TransitionHelper or open a URL through Unity.
 */
using UnityEngine;
using UnityEngine.UI;

public class AxieTransitionController : MonoBehaviour
{
    public void LoadScene(string sceneName)
    {
        TransitionHelper.LoadScene(sceneName);
    }

    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }
}
