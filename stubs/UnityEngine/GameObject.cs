// Plain stand-in for the engine's UnityEngine.GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsPlaceholder;
        internal bool m_IsAsset;
        internal bool m_BeingDestroyed;

        public GameObject() : this("New Game Object", false, true)
        {
        }

        public GameObject(string name) : this(name, false, true)
        {
        }

        internal GameObject(string name, bool asset, bool addToRoots)
        {
            this.name = name;
            m_IsAsset = asset;
            // Every object here gets a RectTransform, whereas Unity gives a plain Transform to an
            // object created with new GameObject.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (addToRoots)
            {
                EngineHost.s_Roots.Add(this);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                GameObject go = this;
                while (go != null)
                {
                    if (!go.m_ActiveSelf)
                    {
                        return false;
                    }
                    Transform p = go.m_Transform.m_Parent;
                    go = p == null ? null : p.m_GameObject;
                }
                return true;
            }
        }

        /// <summary>True when the object is in the scene (not a prefab-like asset such as a placeholder
        /// made by EngineHost.CreatePlaceholder or Resources.Load).</summary>
        internal bool IsInScene
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return !t.m_GameObject.m_IsAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            m_ActiveSelf = value;
            EngineHost.RefreshHierarchy(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineHost.AddComponentInternal(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            // Unity's GetComponent never adds a component, but on a placeholder object this stub
            // creates and returns a blank one of the asked type.
            if (m_IsPlaceholder && EngineHost.CanCreateBlank(type))
            {
                return AddComponent(type);
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            CollectOwn(list);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            Component found = FindInChildren(this, typeof(T));
            // Unlike Unity, a miss on a placeholder object adds a blank component of the asked
            // type to the object itself rather than returning null.
            if (found == null && m_IsPlaceholder && EngineHost.CanCreateBlank(typeof(T)))
            {
                return (T)(object)AddComponent(typeof(T));
            }
            return (T)(object)found;
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(this, list);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            Transform t = m_Transform;
            while (t != null)
            {
                GameObject go = t.m_GameObject;
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (!c.m_Destroyed && c is T found)
                        {
                            return found;
                        }
                    }
                }
                t = t.m_Parent;
            }
            return default(T);
        }

        private void CollectOwn<T>(List<T> list)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T found)
                {
                    list.Add(found);
                }
            }
        }

        private static Component FindInChildren(GameObject go, Type type)
        {
            if (!go.activeInHierarchy)
            {
                return null;
            }
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                Component found = FindInChildren(child.m_GameObject, type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static void CollectInChildren<T>(GameObject go, List<T> list)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            go.CollectOwn(list);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectInChildren(child.m_GameObject, list);
            }
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, false, null);
        }

        /// <summary>A receiver may take the value or have no parameters.</summary>
        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, true, value);
        }

        private void SendMessage(string methodName, bool hasValue, object value)
        {
            if (m_Destroyed || !activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour mb))
                {
                    continue;
                }
                if (hasValue ? EngineMessages.SendByName(mb, methodName, value) : EngineMessages.SendByName(mb, methodName))
                {
                    received = true;
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- find ----

        /// <summary>Active scene objects only: a bare name matches at any depth; "a/b" is a path whose
        /// first segment matches at any depth, "/a/b" one whose first segment is a root object.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool fromRoot = name[0] == '/';
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject root in EngineHost.s_Roots.ToArray())
            {
                GameObject found = FindByPath(root, first, rest, fromRoot);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindByPath(GameObject go, string first, string rest, bool rootOnly)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf)
            {
                return null;
            }
            if (go.name == first)
            {
                if (rest == null)
                {
                    return go;
                }
                Transform t = go.m_Transform.FindExisting(rest);
                if (t != null && t.m_GameObject.activeInHierarchy)
                {
                    return t.m_GameObject;
                }
            }
            if (rootOnly)
            {
                return null;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                GameObject found = FindByPath(child.m_GameObject, first, rest, false);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
