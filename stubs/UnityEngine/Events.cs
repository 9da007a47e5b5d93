// Stand-in for the Unity engine: UnityEvent with runtime and persistent listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);
    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    /// <summary>A listener the scene builder wires as the inspector would: a target object and a method name,
    /// with an optional fixed argument (else the event's own argument is passed).</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName = "";
        public bool hasArgument;
        public string stringArgument = "";
        public float floatArgument;
        public int intArgument;
        public bool boolArgument;
        public Object objectArgument;
        public int argumentKind; // 0 dynamic or none, 1 string, 2 float, 3 int, 4 bool, 5 object
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] protected List<Delegate> m_Runtime = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public Object GetPersistentTarget(int i) => m_PersistentCalls[i].target;
        public string GetPersistentMethodName(int i) => m_PersistentCalls[i].methodName;
        /// <summary>
        /// Empty here, so a persistent listener can't be switched off, and InvokeAll calls each one
        /// that has a live target; in Unity, setting a listener to Off stops it from being called.
        /// </summary>
        public void SetPersistentListenerState(int i, UnityEventCallState s) { }
        public void RemoveAllListeners() => m_Runtime.Clear();
        /// <summary>Adds a persistent listener (the scene builder's inspector wiring).</summary>
        public PersistentCall AddPersistent(Object target, string method)
        {
            var c = new PersistentCall { target = target, methodName = method };
            m_PersistentCalls.Add(c); return c;
        }
        public PersistentCall AddPersistent(Object target, string method, object argument)
        {
            PersistentCall c = AddPersistent(target, method);
            c.hasArgument = true;
            switch (argument)
            {
                case string s: c.stringArgument = s; c.argumentKind = 1; break;
                case float f: c.floatArgument = f; c.argumentKind = 2; break;
                case int i: c.intArgument = i; c.argumentKind = 3; break;
                case bool b: c.boolArgument = b; c.argumentKind = 4; break;
                default: c.objectArgument = argument as Object; c.argumentKind = 5; break;
            }
            return c;
        }
        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
            {
                if (!c.target) continue;
                object fixedArg = c.argumentKind switch { 1 => c.stringArgument, 2 => c.floatArgument, 3 => c.intArgument, 4 => c.boolArgument, 5 => c.objectArgument, _ => null };
                object[] a = c.hasArgument ? new[] { fixedArg } : args;
                MethodInfo m = Find(c.target.GetType(), c.methodName, a.Length);
                if (m == null) { if (c.hasArgument || a.Length > 0) m = Find(c.target.GetType(), c.methodName, 0); a = new object[0]; }
                if (m == null) { Debug.LogError("UnityEvent: no method " + c.methodName + " on " + c.target.GetType().Name); continue; }
                EngineLoop.Call(c.target, m, a.Length == 0 ? null : a);
            }
            foreach (Delegate d in m_Runtime.ToArray())
                try { d.DynamicInvoke(args.Length == 0 ? null : args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
        static MethodInfo Find(Type t, string name, int count)
        {
            for (Type k = t; k != null; k = k.BaseType)
                foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == count) return m;
            PropertyInfo p = count == 1 && name.StartsWith("set_") ? t.GetProperty(name.Substring(4)) : null;
            return p?.GetSetMethod();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction a) => m_Runtime.Add(a);
        public void RemoveListener(UnityAction a) => m_Runtime.Remove(a);
        public void Invoke() => InvokeAll(new object[0]);
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> a) => m_Runtime.Add(a);
        public void RemoveListener(UnityAction<T0> a) => m_Runtime.Remove(a);
        public void Invoke(T0 a) => InvokeAll(new object[] { a });
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> a) => m_Runtime.Add(a);
        public void RemoveListener(UnityAction<T0, T1> a) => m_Runtime.Remove(a);
        public void Invoke(T0 a, T1 b) => InvokeAll(new object[] { a, b });
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> a) => m_Runtime.Add(a);
        public void RemoveListener(UnityAction<T0, T1, T2> a) => m_Runtime.Remove(a);
        public void Invoke(T0 a, T1 b, T2 c) => InvokeAll(new object[] { a, b, c });
    }
}
