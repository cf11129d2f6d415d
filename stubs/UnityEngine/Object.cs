// Stand-in for the Unity engine's Object base class (UnityEngine), for running the game's scripts without Unity.
namespace UnityEngine
{
    // A destroyed object compares equal to null and converts to false, as in Unity.
    public class Object
    {
        string m_Name = "";
        internal bool destroyed, destroying;

        // A component's name is its GameObject's.
        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.name : m_Name; }
            set { Component c = this as Component; if (c != null) c.gameObject.name = value; else m_Name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && this == null; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroyed at the end of the frame; a GameObject takes its children and components with it.
        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }

        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        // Marks the root of the object's tree to stay when a level loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // A GameObject or component clones its whole tree (see Serialization.CloneTree); another
        // object (an asset) is copied field by field.
        public static Object Instantiate(Object original)
        {
            if (original is GameObject || original is Component)
                return Serialization.CloneTree(original);
            Object copy = (Object)original.MemberwiseClone();
            copy.destroyed = copy.destroying = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        // The first component of that type on an active object.
        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (GameObject go in EngineHost.AllGameObjects)
            {
                T found = go.activeInHierarchy ? go.GetComponent<T>() : null;
                if (found != null) return found;
            }
            return null;
        }
    }
}
