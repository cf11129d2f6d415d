// Stand-in for the Unity engine's GameObject (UnityEngine), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // The Transform is always first.
        internal List<Component> components = new List<Component>();
        internal bool isPrefab, dontDestroyOnLoad;
        bool m_Active = true;

        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.Register(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_Active; } }

        // A prefab (an asset) is never active in the hierarchy.
        public bool activeInHierarchy
        {
            get { return m_Active && !isPrefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // Awake, OnEnable and OnDisable go out to the tree below whose activity changed.
        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            m_Active = value;
            EngineHost.RefreshTree(this);
        }

        internal void CopyStateFrom(GameObject source)
        {
            m_Active = source.m_Active;
            layer = source.layer;
            isStatic = source.isStatic;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Adding a RectTransform turns the Transform into one, as in Unity. A new MonoBehaviour on an
        // active object gets Awake and OnEnable at once (not while a scene is being built).
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                    transform = transform.ReplaceWithRectTransform();
                components[0] = transform;
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineHost.behaviours.Add(mb);
                EngineHost.Refresh(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T)
                    found.Add((T)(object)c);
            return found.ToArray();
        }

        // Searches this object and then its children depth first; inactive objects only if asked.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(transform, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children)
                CollectInChildren(child, includeInactive, found);
        }

        // This object first, then up the parents; active objects only.
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (t.gameObject.activeInHierarchy && c != null)
                    return c;
            }
            return default(T);
        }

        // Calls the named method on every MonoBehaviour of this (active) object, enabled or not.
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed)
                        received |= EngineHost.Send((MonoBehaviour)c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // An active object by name, or by a path of names ("a/b"; "/a/b" starts at a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in EngineHost.AllGameObjects)
            {
                if (!go.activeInHierarchy)
                    continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                for (; i >= (rooted ? 1 : 0) && t != null && t.name == parts[i]; i--)
                    t = t.parent;
                if (i < (rooted ? 1 : 0) && (!rooted || t == null))
                    return go;
            }
            return null;
        }
    }
}
