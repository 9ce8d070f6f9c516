// Stand-in for UnityEngine.GameObject (Unity engine): object model only (components, activation, tags, layers, Find, SendMessage); no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;          // prefab asset (Engine.CreatePrefab / RegisterResource): never receives messages, in no scene
        internal SceneData m_scene;       // meaningful for root objects only
        string m_tag = "Untagged";
        int m_layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, null) { }

        public GameObject(string name, params Type[] components)
            : this(name, components != null && Array.Exists(components, t => t == typeof(RectTransform)), null)
        {
            if (components == null) return;
            foreach (var t in components)
                if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        /// <summary>Creates the object with its transform, as a root of the target scene or as a child of parent.</summary>
        internal GameObject(string name, bool rectTransform, Transform parent)
        {
            this.name = name ?? string.Empty;
            m_isAsset = parent != null ? parent.gameObject.m_isAsset : EngineLoop.AssetMode;
            m_transform = rectTransform ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_transform.m_awoken = true;
            m_transform.m_enableCalled = !m_isAsset;
            m_components.Add(m_transform);
            if (parent != null)
            {
                m_transform.m_parent = parent;
                parent.m_children.Add(m_transform);
            }
            else if (!m_isAsset)
            {
                SceneRegistry.AddRoot(this, SceneRegistry.TargetScene);
            }
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed) return false;
                for (var t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get => activeInHierarchy;
            set => SetActive(value);
        }

        public bool isStatic { get; set; }

        public string tag
        {
            get => m_tag;
            // Any string is accepted here, and null or empty becomes Untagged. Unity instead
            // throws a UnityException when the tag is not defined in the Tag Manager.
            set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined simply gives false in
        /// this stub. Unity logs an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_tag == tag;

        public int layer
        {
            get => m_layer;
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_layer = value;
            }
        }

        public Scene scene => new Scene(SceneData);

        internal SceneData SceneData
        {
            get
            {
                var t = m_transform;
                while (t.m_parent != null) t = t.m_parent;
                return t.m_gameObject.m_scene;
            }
        }

        // ---------------------------------------------------------------- activation

        /// <summary>Activates/deactivates the object: OnEnable/OnDisable through the hierarchy, Awake on first activation.</summary>
        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now || m_isAsset) return;
            if (now) Lifecycle.ActivateTree(this);
            else Lifecycle.DeactivateTree(this);
        }

        // ---------------------------------------------------------------- components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // This stub throws InvalidOperationException for a destroyed object. Unity reports
            // access to a destroyed GameObject with MissingReferenceException.
            if (m_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject.");
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform))
                {
                    if (!(m_transform is RectTransform)) ReplaceTransformWithRect();
                    return m_transform;
                }
                Debug.LogError("Can't add component 'Transform' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (rt == null || rt.IsAbstract || rt.IsInterface || GetComponent(rt) != null) continue;
                    if (typeof(Component).IsAssignableFrom(rt)) AddComponent(rt);
                }
            }
            var c = (Component)ObjectCloner.CreateInstance(componentType);
            AttachComponent(c);
            Lifecycle.OnComponentAdded(c);
            return c;
        }

        /// <summary>Puts a fresh component on this object without running any message.</summary>
        internal void AttachComponent(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb && !m_isAsset) EngineLoop.RegisterBehaviour(mb);
        }

        void ReplaceTransformWithRect()
        {
            var old = m_transform;
            var rt = new RectTransform();
            rt.m_gameObject = this;
            rt.m_awoken = true;
            rt.m_enableCalled = old.m_enableCalled;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null)
            {
                int i = old.m_parent.m_children.IndexOf(old);
                old.m_parent.m_children[i] = rt;
            }
            rt.m_children.AddRange(old.m_children);
            foreach (var child in rt.m_children) child.m_parent = rt;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.localPosition = old.localPosition;
            m_components[0] = rt;
            m_transform = rt;
            old.m_children.Clear();
            old.m_parent = null;
            old.m_destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            if (type == null) return null;
            foreach (var c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            if (string.IsNullOrEmpty(type)) return null;
            foreach (var c in m_components)
            {
                var t = c.GetType();
                for (; t != null && t != typeof(Object); t = t.BaseType)
                    if (t.Name == type || t.FullName == type) return c.m_destroyed ? null : c;
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed) results.Add(t);
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var c = GetComponentInChildren(typeof(T), includeInactive);
            return c is T t ? t : default;
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in m_transform.m_children.ToArray())
            {
                var found = child.m_gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(this, includeInactive, c => { if (c is T t) results.Add(t); });
        }

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(this, includeInactive, c => { if (type.IsInstanceOfType(c)) list.Add(c); });
            return list.ToArray();
        }

        static void CollectInChildren(GameObject go, bool includeInactive, Action<Component> add)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_components.ToArray())
                if (!c.m_destroyed) add(c);
            foreach (var child in go.m_transform.m_children.ToArray())
                CollectInChildren(child.m_gameObject, includeInactive, add);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            var c = GetComponentInParent(typeof(T), includeInactive);
            return c is T t ? t : default;
        }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = m_transform; t != null; t = t.m_parent)
            {
                var go = t.m_gameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = m_transform; t != null; t = t.m_parent)
            {
                var go = t.m_gameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_components)
                    if (c is T x && !c.m_destroyed) list.Add(x);
            }
            return list.ToArray();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (var t = m_transform; t != null; t = t.m_parent)
            {
                var go = t.m_gameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_components)
                    if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
            }
            return list.ToArray();
        }

        // ---------------------------------------------------------------- find

        /// <summary>Finds an active GameObject by name, or by path "a/b/c" ("/a/b" starts at a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var go in SceneRegistry.AllSceneObjects())
                    if (go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool fromRoot = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (var go in SceneRegistry.AllSceneObjects())
            {
                if (go.name != parts[0] || (fromRoot && go.transform.parent != null)) continue;
                var t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// A tag that is not defined just finds nothing in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in SceneRegistry.AllSceneObjects())
                if (go.m_tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in SceneRegistry.AllSceneObjects())
                if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }

        // ---------------------------------------------------------------- messages

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>Calls the named method (any access, 0 or 1 parameter) on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // Deliver checks only the destroyed flag, not activeInHierarchy, so an inactive object
            // still receives the message in this stub. Unity does not send messages to inactive
            // objects.
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (var t = m_transform; t != null; t = t.m_parent)
                any |= t.m_gameObject.Deliver(methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = Broadcast(this, methodName, parameter, true);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object value, bool isRoot)
        {
            // The starting object is exempt from the active check, so in this stub an inactive
            // object still gets its own broadcast. Its children are skipped, because they are
            // inactive in the hierarchy too. Unity sends nothing to inactive objects.
            if (!isRoot && !go.activeInHierarchy) return false;
            bool any = go.Deliver(methodName, value);
            foreach (var child in go.m_transform.m_children.ToArray())
                any |= Broadcast(child.m_gameObject, methodName, value, false);
            return any;
        }

        bool Deliver(string methodName, object value)
        {
            if (m_destroyed) return false;
            bool any = false;
            foreach (var c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                var m = Messages.FindByName(c.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                Messages.InvokeLogged(c, m, value);
            }
            return any;
        }

        // ---------------------------------------------------------------- destruction

        /// <summary>OnDisable/OnDestroy through the hierarchy, then detaches and marks everything destroyed.</summary>
        internal void DestroyHierarchy()
        {
            if (m_destroyed) return;
            if (!m_isAsset && activeInHierarchy) Lifecycle.DeactivateTree(this);
            if (m_destroyed) return;
            var all = new List<GameObject>();
            Collect(this, all);
            foreach (var go in all)
            {
                foreach (var c in go.m_components.ToArray())
                {
                    if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); InvokeScheduler.Cancel(mb, null); }
                    if (c.m_awoken && !go.m_isAsset && !c.m_destroyed) Lifecycle.SendOnDestroy(c);
                }
            }
            // detach from parent / scene
            if (m_transform.m_parent != null) { m_transform.m_parent.m_children.Remove(m_transform); m_transform.m_parent = null; }
            else SceneRegistry.RemoveRoot(this);
            foreach (var go in all)
            {
                foreach (var c in go.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); InvokeScheduler.Cancel(mb, null); EngineLoop.UnregisterBehaviour(mb); }
                }
                go.m_destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.m_transform.m_children.ToArray()) Collect(child.m_gameObject, into);
        }

        internal void RemoveComponentNow(Component c)
        {
            if (c.m_destroyed) return;
            if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (c.m_enableCalled) Lifecycle.Disable(c);
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); InvokeScheduler.Cancel(mb, null); }
            if (c.m_awoken && !m_isAsset && !c.m_destroyed) Lifecycle.SendOnDestroy(c);
            m_components.Remove(c);
            c.m_destroyed = true;
            if (c is MonoBehaviour b) EngineLoop.UnregisterBehaviour(b);
        }

        /// <summary>Turns a live hierarchy into an asset (prefab): out of its scene, no more messages.</summary>
        internal void MakeAsset()
        {
            if (m_isAsset) return;
            if (m_transform.m_parent != null) m_transform.SetParent(null, true);
            SceneRegistry.RemoveRoot(this);
            var all = new List<GameObject>();
            Collect(this, all);
            foreach (var go in all)
            {
                go.m_isAsset = true;
                foreach (var c in go.m_components)
                {
                    c.m_enableCalled = false;
                    if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); InvokeScheduler.Cancel(mb, null); EngineLoop.UnregisterBehaviour(mb); }
                }
            }
        }
    }
}
