// Stand-in for Unity's native script-message dispatch (Unity engine): Awake/OnEnable/Start/... found by name through reflection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The script messages of one type, looked up once (any access modifier, base classes included).</summary>
    internal sealed class MessageTable
    {
        static readonly ConcurrentDictionary<Type, MessageTable> s_cache = new ConcurrentDictionary<Type, MessageTable>();

        public MethodInfo Awake, OnEnable, OnDisable, OnDestroy, Start, Update, LateUpdate, FixedUpdate,
            OnApplicationPause, OnApplicationFocus, OnApplicationQuit;

        public static MessageTable For(Type type) => s_cache.GetOrAdd(type, Build);

        static MessageTable Build(Type t)
        {
            var none = Type.EmptyTypes;
            var b = new[] { typeof(bool) };
            return new MessageTable
            {
                Awake = Find(t, "Awake", none),
                OnEnable = Find(t, "OnEnable", none),
                OnDisable = Find(t, "OnDisable", none),
                OnDestroy = Find(t, "OnDestroy", none),
                Start = Find(t, "Start", none),
                Update = Find(t, "Update", none),
                LateUpdate = Find(t, "LateUpdate", none),
                FixedUpdate = Find(t, "FixedUpdate", none),
                // As Unity calls them, a script may leave the message's parameter out.
                OnApplicationPause = Find(t, "OnApplicationPause", b) ?? Find(t, "OnApplicationPause", none),
                OnApplicationFocus = Find(t, "OnApplicationFocus", b) ?? Find(t, "OnApplicationFocus", none),
                OnApplicationQuit = Find(t, "OnApplicationQuit", none),
            };
        }

        internal static MethodInfo Find(Type t, string name, Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var k = t; k != null && k != typeof(Object) && k != typeof(object); k = k.BaseType)
            {
                var m = k.GetMethod(name, flags, null, parameters, null);
                if (m != null && !m.IsGenericMethodDefinition) return m;
            }
            return null;
        }
    }

    /// <summary>Calling script methods the way the engine does: exceptions are logged, never thrown at the caller.</summary>
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> s_byName = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

        /// <summary>Calls a message; an exception is logged like Unity and swallowed. Returns the method's result.</summary>
        public static object Call(object target, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            if (args.Length > 0 && m.GetParameters().Length == 0) args = Array.Empty<object>();
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
                return null;
            }
        }

        /// <summary>Methods named name (instance, any access, 0 or 1 parameter), most derived first.</summary>
        static MethodInfo[] Candidates(Type type, string name) => s_byName.GetOrAdd((type, name), key =>
        {
            var list = new List<MethodInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var k = key.Item1; k != null && k != typeof(object); k = k.BaseType)
                foreach (var m in k.GetMethods(flags))
                    if (m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            return list.ToArray();
        });

        /// <summary>Picks the method SendMessage/Invoke/StartCoroutine(string) would call for that argument.</summary>
        public static MethodInfo FindByName(Type type, string name, object value)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var all = Candidates(type, name);
            if (all.Length == 0) return null;
            if (value != null)
                foreach (var m in all)
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) return m;
                }
            foreach (var m in all)
                if (m.GetParameters().Length == 0) return m;
            return all[0];
        }

        static object[] Args(MethodInfo m, object value)
        {
            var ps = m.GetParameters();
            if (ps.Length == 0) return null;
            var t = ps[0].ParameterType;
            if (value == null && t.IsValueType) value = Activator.CreateInstance(t);
            return new[] { value };
        }

        /// <summary>Invokes a by-name method; exceptions go to the caller.</summary>
        public static object InvokeRaw(object target, MethodInfo m, object value)
            => m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, Args(m, value), null);

        /// <summary>Invokes a by-name method; exceptions are logged.</summary>
        public static object InvokeLogged(object target, MethodInfo m, object value)
        {
            try { return InvokeRaw(target, m, value); }
            catch (Exception e) { Debug.LogException(e, target as Object); return null; }
        }

        /// <summary>Runs an action; an exception is logged, not thrown.</summary>
        public static void Safe(Action a, Object context = null)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e, context); }
        }

        /// <summary>Invokes every handler of a multicast delegate; one failing handler doesn't stop the others.</summary>
        public static void Raise(Delegate d, params object[] args)
        {
            if (d == null) return;
            foreach (var h in d.GetInvocationList())
            {
                try { h.Method.Invoke(h.Target, BindingFlags.DoNotWrapExceptions, null, args, null); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>Awake/OnEnable/OnDisable/OnDestroy bookkeeping shared by GameObject, Behaviour and the loaders.</summary>
    internal static class Lifecycle
    {
        /// <summary>A component was just added by AddComponent: wake it now, or later if a load batch is open.</summary>
        public static void OnComponentAdded(Component c)
        {
            var go = c.m_gameObject;
            if (go.m_isAsset || EngineLoop.InBatch) ObjectCloner.ApplySerializedDefaults(c); // as if loaded from a scene/prefab
            if (go.m_isAsset) return;
            if (EngineLoop.InBatch) { EngineLoop.AddToBatch(c); return; }
            if (go.activeInHierarchy) AwakeAndEnable(c);
        }

        /// <summary>Awake (once) then OnEnable if enabled; the GameObject is active in hierarchy.</summary>
        public static void AwakeAndEnable(Component c)
        {
            if (c.m_destroyed || c.m_pendingLoad) return;
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Messages.Call(c, MessageTable.For(c.GetType()).Awake);
            }
            if (!c.m_destroyed && c.IsEnabledForLifecycle && c.m_gameObject.activeInHierarchy) Enable(c);
        }

        public static void Enable(Component c)
        {
            if (c.m_enableCalled || c.m_destroyed) return;
            c.m_enableCalled = true;
            if (c is MonoBehaviour mb && !mb.m_started) EngineLoop.QueueStart(mb);
            Messages.Call(c, MessageTable.For(c.GetType()).OnEnable);
        }

        public static void Disable(Component c)
        {
            if (!c.m_enableCalled) return;
            c.m_enableCalled = false;
            Messages.Call(c, MessageTable.For(c.GetType()).OnDisable);
        }

        public static void SendOnDestroy(Component c) => Messages.Call(c, MessageTable.For(c.GetType()).OnDestroy);

        /// <summary>The object became active in hierarchy: wake/enable its components, then its active children.</summary>
        public static void ActivateTree(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c.m_destroyed || c.m_pendingLoad) continue;
                AwakeAndEnable(c);
            }
            foreach (var child in go.m_transform.m_children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (child.m_gameObject.m_activeSelf) ActivateTree(child.m_gameObject);
            }
        }

        /// <summary>The object stopped being active in hierarchy: OnDisable and coroutines stopped, children too.</summary>
        public static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                if (c.m_enableCalled) Disable(c);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var child in go.m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf) DeactivateTree(child.m_gameObject);
        }
    }
}
