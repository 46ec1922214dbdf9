// Stand-in for UnityEngine.GameObject: active state, components and the transform hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        public Transform transform;
        internal bool keptOnLoad;
        internal bool destroyed;
        private bool active = true;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EngineLoop.gameObjects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here; Unity also calls OnEnable or OnDisable and runs Awake on
            // first activation.
            active = value;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// This searches inactive children too, whereas Unity's parameterless
        /// GetComponentInChildren returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        internal void RemoveComponent(Component component)
        {
            components.Remove(component);
            EngineLoop.Forget(component);
        }

        internal GameObject CloneTree(Transform parent, Dictionary<object, object> copies)
        {
            GameObject clone = new GameObject(name);
            clone.active = active;
            clone.transform.parent = parent;
            copies[this] = clone;
            copies[transform] = clone.transform;
            foreach (Component component in components)
            {
                if (component != transform)
                {
                    Component copy = component.CloneFor(clone);
                    clone.Attach(copy);
                    copies[component] = copy;
                }
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.CloneTree(clone.transform, copies);
            }
            return clone;
        }

        internal void DestroyTree()
        {
            transform.parent = null;
            while (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.DestroyTree();
            }
            destroyed = true;
            foreach (Component component in components.ToArray())
            {
                RemoveComponent(component);
            }
            EngineLoop.gameObjects.Remove(this);
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            EngineLoop.Register(component);
        }
    }
}
