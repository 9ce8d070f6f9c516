// Stand-in for UnityEngine.Object (Unity engine): identity, destroyed-is-null, Destroy, Instantiate, Find; no native side.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Flags that control an object's visibility/saving in the editor; kept, no behaviour.</summary>
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    /// <summary>Base class of everything the engine owns. A destroyed object compares equal to null.</summary>
    public partial class Object
    {
        static int s_nextInstanceId = 1;

        internal int m_instanceId;
        internal bool m_destroyed;
        string m_name = string.Empty;

        public Object()
        {
            m_instanceId = NewInstanceId();
        }

        /// <summary>
        /// Ids come from a single counter, starting at 2 and rising with each new object or new
        /// identity. Unity gives objects created at run time negative ids, so code that tests the
        /// sign of GetInstanceID gets different answers here.
        /// </summary>
        internal static int NewInstanceId() => System.Threading.Interlocked.Increment(ref s_nextInstanceId);

        public virtual string name
        {
            get => m_name ?? string.Empty;
            set => m_name = value ?? string.Empty;
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            if (m_instanceId == 0) m_instanceId = NewInstanceId();
            return m_instanceId;
        }

        public override int GetHashCode() => GetInstanceID();

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, (Object)other);
        }

        public override string ToString() => IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";

        internal static bool IsAlive(Object o) => (object)o != null && !o.m_destroyed;

        static bool CompareBaseObjects(Object x, Object y)
        {
            bool xNull = (object)x == null, yNull = (object)y == null;
            if (xNull && yNull) return true;
            if (yNull) return !IsAlive(x);
            if (xNull) return !IsAlive(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => IsAlive(exists);

        // ---------------------------------------------------------------- destruction

        /// <summary>Destroys the object at the end of the current frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead.");
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        /// <summary>Destroys the object at once.</summary>
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored, and an asset is destroyed like any other object. Unity
        /// refuses to destroy an asset through DestroyImmediate unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead.");
                return;
            }
            DestroyNow(obj);
        }

        /// <summary>Destroys any kind of object now: GameObject hierarchy, component, ScriptableObject or asset.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go: go.DestroyHierarchy(); break;
                case Component c: c.gameObject.RemoveComponentNow(c); break;
                case ScriptableObject so: so.DestroySelf(); break;
                default: obj.m_destroyed = true; break;
            }
        }

        /// <summary>Keeps a root GameObject (or the GameObject of a component) alive across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return; // assets are never unloaded by scene loads anyway
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.m_isAsset) return;
            SceneRegistry.MoveRoot(go, SceneRegistry.DontDestroyScene);
        }

        // ---------------------------------------------------------------- instantiate

        public static Object Instantiate(Object original) => ObjectCloner.Instantiate(original, null, false, null, null);

        public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
            => ObjectCloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => ObjectCloner.Instantiate(original, null, true, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
            => ObjectCloner.Instantiate(original, parent, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Instantiate((Object)original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Instantiate((Object)original, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Instantiate((Object)original, position, rotation, parent);

        /// <summary>Copy of a plain asset (texture, material, text…): same fields, new identity.</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            ObjectCloner.GiveNewIdentity(copy);
            return copy;
        }

        // ---------------------------------------------------------------- find

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (var o in FindAll(type, includeInactive)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in FindAll(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (var o in FindAll(type, includeInactive)) list.Add(o);
            return list.ToArray();
        }

        /// <summary>Live objects of a type in the loaded scenes (DontDestroyOnLoad included), plus live ScriptableObjects.</summary>
        static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (type == null) yield break;
            bool wantsGameObjects = type.IsAssignableFrom(typeof(GameObject));
            bool wantsComponents = typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object);
            if (wantsGameObjects || wantsComponents)
            {
                foreach (var go in SceneRegistry.AllSceneObjects())
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    if (wantsGameObjects) yield return go;
                    if (!wantsComponents) continue;
                    foreach (var c in go.m_components.ToArray())
                        if (IsAlive(c) && type.IsInstanceOfType(c)) yield return c;
                }
            }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                foreach (var so in ScriptableObject.s_live.ToArray())
                    if (IsAlive(so) && type.IsInstanceOfType(so)) yield return so;
            }
        }
    }
}
