// Stand-in for UnityEngine.Events.UnityEvent: a list of listeners, as wired in a scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }

        // A listener on an object of a cloned prefab calls the clone's copy.
        internal UnityEvent Clone(Dictionary<object, object> copies)
        {
            UnityEvent clone = new UnityEvent();
            foreach (UnityAction listener in listeners)
            {
                clone.AddListener(listener.Target != null && copies.TryGetValue(listener.Target, out object target)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, listener.Method)
                    : listener);
            }
            return clone;
        }
    }
}
