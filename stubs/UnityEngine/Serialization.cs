// Stand-in for the Unity engine's serializer (UnityEngine): the fields Unity saves, scene loading and Instantiate's deep clone, for running the game's scripts without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        // Unity stops nesting serializable classes at this depth.
        const int MaxDepth = 7;

        static Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity serializes, base classes included: public or [SerializeField], not
        // [NonSerialized], static, const or readonly, of a type Unity can save.
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields))
                return fields;
            List<FieldInfo> found = new List<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        found.Add(f);
            fields = found.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            Type element = ElementType(t);
            return element != null ? ElementType(element) == null && IsSerializableElement(element) : IsSerializableElement(t);
        }

        // Primitives, enums, strings, engine objects, engine structs and [Serializable] classes or
        // structs of the game (not the runtime library's).
        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsValueType && t.Namespace == "UnityEngine")
                return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.ContainsGenericParameters
                && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        // The element type of an array or List<T>, else null.
        static Type ElementType(Type t)
        {
            if (t.IsArray)
                return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // What loading gives a saved object: no null strings, lists, arrays or serializable class
        // values, then OnAfterDeserialize (inner values first).
        internal static void Deserialize(object obj, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (!typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(obj, Loaded(f.GetValue(obj), f.FieldType, depth + 1));
            ISerializationCallbackReceiver receiver = obj as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnAfterDeserialize();
        }

        static object Loaded(object value, Type t, int depth)
        {
            if (t == typeof(string))
                return value ?? "";
            if (IsPlain(t) || typeof(Object).IsAssignableFrom(t))
                return value;
            Type element = ElementType(t);
            if (element != null)
            {
                IList list = (IList)value ?? (t.IsArray ? Array.CreateInstance(element, 0) : (IList)Activator.CreateInstance(t));
                for (int i = 0; i < list.Count; i++)
                    list[i] = Loaded(list[i], element, depth);
                return list;
            }
            if (value == null)
            {
                if (depth > MaxDepth)
                    return null;
                value = NewInstance(t);
            }
            Deserialize(value, depth);
            return value;
        }

        // A copy of a serialized value: engine objects inside the cloned tree become their clones,
        // others stay shared; UnityEvents keep their persistent listeners; the rest is deep-copied.
        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
                return null;
            Object o = value as Object;
            if (o != null)
                return map.TryGetValue(o, out Object clone) ? clone : o;
            UnityEventBase e = value as UnityEventBase;
            if (e != null)
                return e.CloneRemapped(map);
            Type t = value.GetType();
            if (IsPlain(t))
                return value;
            IList list = value as IList;
            if (list != null)
            {
                IList copy = t.IsArray ? Array.CreateInstance(t.GetElementType(), list.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < list.Count; i++)
                {
                    object item = Copy(list[i], map, depth);
                    if (t.IsArray)
                        copy[i] = item;
                    else
                        copy.Add(item);
                }
                return copy;
            }
            if (depth > MaxDepth)
                return null;
            object result = NewInstance(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
                f.SetValue(target, Copy(f.GetValue(source), map, depth));
        }

        // Instantiate of a GameObject or component: the whole tree of its GameObject is rebuilt
        // without messages, fields copied, then OnAfterDeserialize, Awake and OnEnable as Unity
        // does for a clone. The clone is a root at the original's world position and rotation.
        internal static Object CloneTree(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>(), clones = new List<Component>();
            GameObject root;
            EngineHost.suspended++;
            try
            {
                root = CloneObject(source, null, map, sources, clones);
                root.name = source.name + "(Clone)";
                for (int i = 0; i < clones.Count; i++)
                    CopyFields(sources[i], clones[i], map, 0);
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
            }
            finally
            {
                EngineHost.suspended--;
            }
            if (!EngineHost.inScene)
            {
                foreach (Component c in clones)
                    Deserialize(c, 0);
                EngineHost.RefreshTree(root);
            }
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources, List<Component> clones)
        {
            GameObject go = new GameObject(source.name);
            go.CopyStateFrom(source);
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component clone = go.AddComponent(c.GetType());
                map[c] = clone;
                sources.Add(c);
                clones.Add(clone);
            }
            go.transform.SetParent(parent, false);
            foreach (Transform child in source.transform.children)
                CloneObject(child.gameObject, go.transform, map, sources, clones);
            return go;
        }
    }
}
