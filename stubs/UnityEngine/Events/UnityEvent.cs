// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityAction; runtime listeners run for real, and so do
// persistent (inspector) calls, which a prefab or scene gets through Engine.AddPersistentListener and keeps when cloned
// (with the event's argument, or a fixed int, bool, string or object argument as the inspector can give).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> m_runtimeCalls;

        List<Delegate> m_calls => m_runtimeCalls ?? (m_runtimeCalls = new List<Delegate>());

        /// <summary>An inspector call: a method of a scene or prefab object, by name (Instantiate points it at the clone).</summary>
        [Serializable]
        internal sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public bool hasIntArgument;
            public int intArgument;
            public Object objectArgument;
            public bool hasBoolArgument;
            public bool boolArgument;
            public string stringArgument;
        }

        List<PersistentCall> m_persistentCalls = new List<PersistentCall>();

        internal void AddPersistent(Object target, string methodName) =>
            m_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        internal void AddPersistent(Object target, string methodName, int argument) =>
            m_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasIntArgument = true, intArgument = argument });

        internal void AddPersistent(Object target, string methodName, Object argument) =>
            m_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, objectArgument = argument });

        internal void AddPersistent(Object target, string methodName, bool argument) =>
            m_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasBoolArgument = true, boolArgument = argument });

        internal void AddPersistent(Object target, string methodName, string argument) =>
            m_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, stringArgument = argument });

        /// <summary>Runs the inspector calls (before the runtime ones, as Unity does); a destroyed target is skipped.</summary>
        internal void InvokePersistent(params object[] args)
        {
            foreach (var call in m_persistentCalls.ToArray())
            {
                if (!Object.IsAlive(call.target)) continue;
                var callArgs = call.hasIntArgument ? new object[] { call.intArgument } : call.hasBoolArgument ? new object[] { call.boolArgument }
                    : call.objectArgument != null ? new object[] { call.objectArgument } : call.stringArgument != null ? new object[] { call.stringArgument } : args;
                var types = Array.ConvertAll(callArgs, a => a?.GetType() ?? typeof(object));
                var method = GetValidMethodInfo(call.target, call.methodName, types) ?? GetValidMethodInfo(call.target, call.methodName, Type.EmptyTypes);
                if (method == null) throw new MissingMethodException(call.target.GetType().FullName, call.methodName);
                try { method.Invoke(call.target, method.GetParameters().Length == 0 ? null : callArgs); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        internal void Add(Delegate d)
        {
            if (d != null) m_calls.Add(d);
        }

        internal void Remove(Delegate d)
        {
            if (d == null) return;
            m_calls.RemoveAll(c => c.Equals(d));
        }

        /// <summary>Listeners as they are when Invoke starts (added ones run next time).</summary>
        internal Delegate[] Snapshot() => m_calls.ToArray();

        public void RemoveAllListeners() => m_calls.Clear();

        public int GetPersistentEventCount() => m_persistentCalls.Count;
        public Object GetPersistentTarget(int index) => m_persistentCalls[index].target;
        public string GetPersistentMethodName(int index) => m_persistentCalls[index].methodName;
        /// <summary>
        /// The state is ignored in this stub, so an inspector call set to Off still runs on every
        /// Invoke, unlike Unity, where a call in the Off state is not run.
        /// </summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }

        /// <summary>The method Unity would bind: by name, with those parameter types (base classes searched).</summary>
        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
            => obj == null ? null : GetValidMethodInfo(obj.GetType(), functionName, argumentTypes);

        public static MethodInfo GetValidMethodInfo(Type objectType, string functionName, Type[] argumentTypes)
        {
            argumentTypes = argumentTypes ?? Type.EmptyTypes;
            for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                var m = t.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, argumentTypes, null);
                if (m == null) continue;
                var ps = m.GetParameters();
                bool ok = true;
                for (int i = 0; i < ps.Length; i++)
                {
                    var p = ps[i].ParameterType;
                    if (argumentTypes[i].IsPrimitive ? argumentTypes[i] != p : !p.IsAssignableFrom(argumentTypes[i])) { ok = false; break; }
                }
                if (ok) return m;
            }
            return null;
        }

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (var d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            // This Invoke, and those of the three- and four-argument events below, run only the
            // runtime listeners and never call InvokePersistent, unlike Unity, which also runs the
            // inspector calls of events with two to four arguments.
            foreach (var d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var d in Snapshot()) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
        }
    }
}
