// Stand-in for the Unity player loop: the host calls RunFrame once a frame. It loads a pending
// scene, calls Awake, Start and Update, steps coroutines and runs what other threads sent to the
// main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<MonoBehaviour, Stack<IEnumerator>>> coroutines = new List<KeyValuePair<MonoBehaviour, Stack<IEnumerator>>>();
        private static readonly MainThreadSynchronizationContext context = new MainThreadSynchronizationContext();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrameTime;

        public static void RunFrame()
        {
            if (SynchronizationContext.Current != context)
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)(now - lastFrameTime) * Time.timeScale;
            Time.time += Time.deltaTime;
            lastFrameTime = now;

            SceneManagement.SceneManager.LoadPendingScene();
            // Pending Awakes run here at the start of a frame, whereas Unity calls Awake as soon
            // as an active object is created or loaded.
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                Awake(behaviour);
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            // Only Update is called here; unlike Unity, this loop never calls LateUpdate,
            // FixedUpdate, OnEnable or OnDisable.
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour, "Update");
                }
            }
            // Coroutines keep stepping while their owner is inactive, whereas Unity stops them
            // when the GameObject is deactivated.
            foreach (KeyValuePair<MonoBehaviour, Stack<IEnumerator>> coroutine in coroutines.ToArray())
            {
                if (!Step(coroutine.Value))
                {
                    coroutines.Remove(coroutine);
                }
            }
            context.RunPending();
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviour.awoken = false;
                behaviour.started = false;
                behaviours.Add(behaviour);
            }
        }

        internal static void Forget(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviours.Remove(behaviour))
            {
                coroutines.RemoveAll(coroutine => coroutine.Key == behaviour);
                // OnDestroy is called even on behaviours that never woke, whereas Unity calls it
                // only for objects that were active.
                Call(behaviour, "OnDestroy");
                behaviour.gameObject = null;
            }
        }

        internal static void AwakeTree(GameObject root)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                for (Transform transform = behaviour.transform; transform != null; transform = transform.parent)
                {
                    if (transform == root.transform)
                    {
                        Awake(behaviour);
                    }
                }
            }
        }

        internal static void DestroySceneObjects()
        {
            foreach (GameObject gameObject in gameObjects.ToArray())
            {
                if (!gameObject.destroyed && gameObject.transform.parent == null && !gameObject.keptOnLoad)
                {
                    gameObject.DestroyTree();
                }
            }
        }

        // Runs the coroutine until its next yield, as Unity does on StartCoroutine.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Stack<IEnumerator> stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (Step(stack))
            {
                coroutines.Add(new KeyValuePair<MonoBehaviour, Stack<IEnumerator>>(owner, stack));
            }
        }

        // Returns false once the coroutine has finished.
        private static bool Step(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                // Only AsyncOperation and nested IEnumerator yields are waited on; any other
                // value, including WaitForSeconds, resumes on the next frame, unlike in Unity.
                if (top.Current is AsyncOperation operation && !operation.isDone)
                {
                    return true;
                }
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return false;
                }
                if (!moved)
                {
                    stack.Pop();
                }
                else if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        private static void Awake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken && behaviour.gameObject != null && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        private static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
