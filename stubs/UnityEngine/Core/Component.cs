// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): lifecycle state, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    /// <summary>Thrown by engine calls used wrongly (e.g. GetChild out of bounds).</summary>
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Base of everything attached to a GameObject.</summary>
    public partial class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;        // Awake has run
        internal bool m_enableCalled;  // OnEnable has run and OnDisable not since
        internal bool m_pendingLoad;   // created inside a load batch (scene build / Instantiate): messages wait for the batch end

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;

        public override string name
        {
            get => m_gameObject != null ? m_gameObject.name : base.name;
            set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => m_gameObject.tag;
            set => m_gameObject.tag = value;
        }

        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public Component GetComponent(string type) => m_gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => m_gameObject.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_gameObject.GetComponents(results);
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(m_gameObject.GetComponents(type)); }
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => m_gameObject.GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_gameObject.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type type) => m_gameObject.GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => m_gameObject.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => m_gameObject.GetComponentInParent(type, false);
        public T[] GetComponentsInParent<T>() => m_gameObject.GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_gameObject.GetComponentsInParent<T>(includeInactive);
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => m_gameObject.GetComponentsInParent(type, includeInactive);

        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName) => m_gameObject.SendMessageUpwards(methodName);
        public void SendMessageUpwards(string methodName, object value) => m_gameObject.SendMessageUpwards(methodName, value);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => m_gameObject.SendMessageUpwards(methodName, options);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => m_gameObject.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, parameter, options);

        /// <summary>Whether the lifecycle treats the component as enabled (Behaviours have a switch, others are always on).</summary>
        internal virtual bool IsEnabledForLifecycle => true;
    }

    /// <summary>A component that can be switched on and off (OnEnable/OnDisable).</summary>
    public partial class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_destroyed || m_gameObject == null || m_gameObject.m_isAsset || m_pendingLoad || !m_awoken) return;
                if (value) { if (m_gameObject.activeInHierarchy) Lifecycle.Enable(this); }
                else Lifecycle.Disable(this);
            }
        }

        /// <summary>True once OnEnable has run on an active object, until OnDisable.</summary>
        public bool isActiveAndEnabled => m_enableCalled && m_enabled;

        internal override bool IsEnabledForLifecycle => m_enabled;
    }

    /// <summary>Base class of the game's scripts: messages by name, coroutines, Invoke.</summary>
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        internal bool m_startQueued;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal Action m_update, m_lateUpdate, m_fixedUpdate; // cached message delegates
        internal bool m_delegatesBound;

        public bool useGUILayout { get; set; } = true;
        /// <summary>
        /// RunInEditMode is only stored in this stub; in Unity it lets the script run its update
        /// messages in the editor outside play mode.
        /// </summary>
        public bool runInEditMode { get; set; }

        public static void print(object message) => Debug.Log(message);

        // ---------------------------------------------------------------- coroutines

        /// <summary>Starts a coroutine: runs it at once up to its first yield, then the player loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return StartCoroutineInternal(routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Messages.FindByName(GetType(), methodName, value);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)Messages.InvokeRaw(this, method, value);
            if (routine == null) return null;
            return StartCoroutineInternal(routine, methodName);
        }

        [Obsolete("StartCoroutine_Auto has been deprecated. Use StartCoroutine instead")]
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

        internal Coroutine StartCoroutineInternal(IEnumerator routine, string methodName)
        {
            if (m_destroyed || m_gameObject == null || m_gameObject.m_isAsset || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in m_coroutines.ToArray())
                if (ReferenceEquals(co.m_routine, routine)) CoroutineScheduler.Stop(co);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (routine.m_owner == this) CoroutineScheduler.Stop(routine);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var co in m_coroutines.ToArray())
                if (co.m_methodName == methodName) CoroutineScheduler.Stop(co);
        }

        public void StopAllCoroutines()
        {
            foreach (var co in m_coroutines.ToArray()) CoroutineScheduler.Stop(co);
            m_coroutines.Clear();
        }

        // ---------------------------------------------------------------- invoke

        /// <summary>Calls the method by name after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) => InvokeScheduler.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f)
            {
                throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
            }
            InvokeScheduler.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() => InvokeScheduler.Cancel(this, null);
        public void CancelInvoke(string methodName) => InvokeScheduler.Cancel(this, methodName);
        public bool IsInvoking() => InvokeScheduler.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => InvokeScheduler.IsInvoking(this, methodName);
    }
}
