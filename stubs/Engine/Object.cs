// Stand-in for UnityEngine.Object: names, cloning of prefabs, destruction and scene persistence.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// No equality operator is defined here, so a destroyed object still compares unequal to null,
    /// unlike Unity, where a destroyed object equals null.
    /// </summary>
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject clone = original.CloneTree(parent, copies);
            foreach (object copy in copies.Values)
            {
                if (copy is Component component)
                {
                    RemapReferences(component, copies);
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            EngineLoop.AwakeTree(clone);
            return clone;
        }

        public static void Destroy(Object obj)
        {
            // Only GameObjects and Components are handled, and any other Object is left as it is,
            // while Unity destroys any Object passed in.
            if (obj is GameObject gameObject)
            {
                gameObject.DestroyTree();
            }
            else if (obj is Component component)
            {
                component.gameObject.RemoveComponent(component);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            while (gameObject.transform.parent != null)
            {
                gameObject = gameObject.transform.parent.gameObject;
            }
            gameObject.keptOnLoad = true;
        }

        // A clone's references to objects inside the prefab point at the clone's own copies, as in Unity.
        private static void RemapReferences(Component component, Dictionary<object, object> copies)
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object && copies.TryGetValue(value, out object copy))
                    {
                        field.SetValue(component, copy);
                    }
                    else if (value is UnityEvent unityEvent)
                    {
                        field.SetValue(component, unityEvent.Clone(copies));
                    }
                }
            }
        }
    }
}
