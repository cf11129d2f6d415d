// Stand-in for the Unity engine's events (UnityEngine.Events), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Persistent listeners are the ones a scene stores: a target object and a method name, called
    // by reflection, with the event's value (dynamic) or a fixed argument. Invoke calls them first,
    // then the listeners added with AddListener.
    [Serializable]
    public abstract class UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public string methodName;
            public bool dynamic;
            public object argument;
        }

        List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, dynamic = true });
        }

        // The argument is a string, int, float, bool or Object.
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        // dynamicArgs: the event's value for dynamic listeners (none for UnityEvent).
        protected void InvokePersistent(object[] dynamicArgs)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                object[] args = call.dynamic ? dynamicArgs : new object[] { call.argument };
                bool called = CallOn(call.target, call.methodName, args);
                // A GameObject target without the method reaches every component that has it.
                GameObject go = call.target as GameObject;
                if (!called && go != null)
                    foreach (Component c in go.GetComponents<Component>())
                        called |= CallOn(c, call.methodName, args);
                if (!called)
                    Debug.LogError("UnityEvent: no method " + call.methodName + " on " + call.target);
            }
        }

        static bool CallOn(object target, string methodName, object[] args)
        {
            MethodInfo m = EngineHost.FindMethod(target.GetType(), methodName, args.Length);
            if (m == null)
                return false;
            Type parameterType = args.Length == 1 ? m.GetParameters()[0].ParameterType : null;
            if (parameterType != null && parameterType.IsPrimitive && args[0] is IConvertible)
                args = new object[] { Convert.ChangeType(args[0], parameterType, CultureInfo.InvariantCulture) };
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }

        // For Instantiate: the persistent listeners, aimed at the clones of targets inside the tree.
        internal UnityEventBase CloneRemapped(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in persistentCalls)
            {
                Object target;
                if (call.target == null || !map.TryGetValue(call.target, out target))
                    target = call.target;
                copy.persistentCalls.Add(new PersistentCall { target = target, methodName = call.methodName, dynamic = call.dynamic, argument = call.argument });
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}
