// Stand-in for UnityEngine.MonoBehaviour: lifecycle methods (Awake, Start, Update, OnDestroy)
// called by EngineLoop, and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.StartCoroutine(this, routine);
        }
    }
}
