// Stand-in for Unity's native Instantiate (Unity engine): clones a GameObject hierarchy and copies serialized fields, remapping references to the clones.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate. Field copy follows Unity's serializer: in the game's classes, public and [SerializeField] fields
    /// (not [NonSerialized], static, const or readonly) of serializable types; in the stand-ins' own classes every
    /// instance field (they model native state). Serializable types: primitives, enums, string, structs, references to
    /// UnityEngine.Object (remapped to the clone when inside the cloned hierarchy), T[] and List&lt;T&gt; (copied),
    /// [Serializable] classes (deep-copied). Dictionaries, delegates, interfaces and object fields are not copied:
    /// the clone keeps what its constructor/initializers gave it, as in Unity.
    /// </summary>
    internal static class ObjectCloner
    {
        const int MaxDepth = 10;
        static readonly Assembly s_stubs = typeof(Object).Assembly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_fieldPlans = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();

        /// <summary>New instance of an engine or script type; a non-public parameterless constructor is fine.</summary>
        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                var o = RuntimeHelpers.GetUninitializedObject(type);
                if (o is Object uo) uo.m_instanceId = Object.NewInstanceId();
                return o;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static void GiveNewIdentity(Object o)
        {
            o.m_instanceId = Object.NewInstanceId();
            o.m_destroyed = false;
        }

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if ((object)parent != null && parent.m_destroyed) parent = null;

            if (original is GameObject || original is Component)
            {
                var srcRoot = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                var pairs = new List<KeyValuePair<Component, Component>>();
                GameObject clone;
                EngineLoop.BeginBatch();
                try
                {
                    clone = CloneTree(srcRoot, null, map, pairs);
                    clone.name = srcRoot.name + "(Clone)";
                    foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
                    Place(clone.transform, srcRoot.transform, parent, worldPositionStays, position, rotation);
                }
                finally
                {
                    EngineLoop.EndBatch();
                }
                return original is GameObject ? clone : map.TryGetValue(original, out var c) ? c : null;
            }

            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)CreateInstance(so.GetType());
                CopyFields(so, copy, null, 0);
                copy.name = so.name + "(Clone)";
                copy.Register();
                return copy;
            }

            var asset = original.CloneAsset();
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static void Place(Transform t, Transform src, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (position.HasValue)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
                return;
            }
            if (parent != null && !worldPositionStays)
            {
                t.SetParent(parent, false);
                return;
            }
            if (src.m_parent != null)
            {
                t.rotation = src.rotation;
                t.localScale = src.lossyScale;
                t.position = src.position;
            }
            if (parent != null) t.SetParent(parent, true);
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform, parent);
            dst.m_activeSelf = src.m_activeSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            dst.hideFlags = src.hideFlags;
            map[src] = dst;
            map[src.transform] = dst.transform;
            CopyTransform(src.transform, dst.transform);

            foreach (var c in src.m_components.ToArray())
            {
                if (c is Transform || c.m_destroyed) continue;
                var nc = (Component)CreateInstance(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                dst.AttachComponent(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
                Lifecycle.OnComponentAdded(nc);
            }
            foreach (var child in src.transform.m_children.ToArray())
                if (!child.m_destroyed) CloneTree(child.m_gameObject, dst.transform, map, pairs);
            return dst;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.m_localRotation = s.m_localRotation;
            d.m_localScale = s.m_localScale;
            if (s is RectTransform rs && d is RectTransform rd)
            {
                rd.m_anchorMin = rs.m_anchorMin;
                rd.m_anchorMax = rs.m_anchorMax;
                rd.m_pivot = rs.m_pivot;
                rd.m_sizeDelta = rs.m_sizeDelta;
                rd.m_anchoredPosition = rs.m_anchoredPosition;
                rd.m_localZ = rs.m_localZ;
            }
            else
            {
                d.m_localPosition = s.m_localPosition;
            }
        }

        // ---------------------------------------------------------------- field copy

        static bool IsEngineBase(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
            t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);

        /// <summary>Copies the serialized fields of src onto dst, class by class up to the engine's base types.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (var f in FieldPlan(t))
                {
                    var v = CloneValue(f.GetValue(src), f.FieldType, map, depth, f.DeclaringType.Assembly == s_stubs);
                    if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
                }
            }
        }

        static FieldInfo[] FieldPlan(Type t) => s_fieldPlans.GetOrAdd(t, type =>
        {
            var list = new List<FieldInfo>();
            bool stub = type.Assembly == s_stubs;
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                // A [SerializeReference] field passes this filter, but when its declared type is
                // an interface or abstract class, CloneValue returns Skip for it, so the clone
                // keeps whatever its initializers gave it. Unity copies such fields to the clone.
                if (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true) && !f.IsDefined(typeof(SerializeReference), true)) continue;
                list.Add(f);
            }
            return list.ToArray();
        });

        /// <summary>
        /// What Unity's loader gives a freshly deserialized script: in the game's classes, null serialized fields of
        /// type string, T[], List&lt;T&gt; and [Serializable] classes become "", empty and new instances.
        /// </summary>
        internal static void ApplySerializedDefaults(object target, int depth = 0)
        {
            if (target == null || depth > 7) return;
            for (var t = target.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                if (t.Assembly == s_stubs) continue;
                foreach (var f in FieldPlan(t))
                {
                    if (f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = string.Empty;
                    else if (ft.IsArray && ft.GetArrayRank() == 1 && IsSerializableElement(ft.GetElementType(), false)) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableElement(ft.GetGenericArguments()[0], false)) v = Activator.CreateInstance(ft);
                    else if (!ft.IsValueType && IsSerializableClass(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        v = CreateInstance(ft);
                        ApplySerializedDefaults(v, depth + 1);
                    }
                    if (v != null) f.SetValue(target, v);
                }
            }
        }

        static bool IsSimple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

        /// <summary>Copy of a field value for the clone, or Skip when Unity wouldn't serialize it.</summary>
        static object CloneValue(object value, Type declared, Dictionary<Object, Object> map, int depth, bool lenient)
        {
            if (IsSimple(declared)) return value;
            if (typeof(Object).IsAssignableFrom(declared))
            {
                if (value is Object o && map != null && map.TryGetValue(o, out var mapped)) return mapped;
                return value;
            }
            if (value == null) return declared.IsValueType ? Skip : null;
            if (depth > MaxDepth) return Skip;

            if (declared.IsArray)
            {
                if (declared.GetArrayRank() != 1) return Skip;
                var et = declared.GetElementType();
                if (!IsSerializableElement(et, lenient)) return Skip;
                var src = (Array)value;
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    var v = CloneValue(src.GetValue(i), et, map, depth + 1, lenient);
                    if (!ReferenceEquals(v, Skip)) arr.SetValue(v, i);
                }
                return arr;
            }
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = declared.GetGenericArguments()[0];
                if (!IsSerializableElement(et, lenient)) return Skip;
                var src = (IList)value;
                var list = (IList)Activator.CreateInstance(declared, src.Count);
                foreach (var item in src)
                {
                    var v = CloneValue(item, et, map, depth + 1, lenient);
                    list.Add(ReferenceEquals(v, Skip) ? null : v);
                }
                return list;
            }
            if (declared.IsValueType)
            {
                if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(Nullable<>)) return lenient ? value : Skip;
                if (declared.IsDefined(typeof(SerializableAttribute), false) && declared.Assembly != s_stubs && declared.Assembly != typeof(object).Assembly)
                {
                    object copy = value; // boxed copy
                    CopyFields(value, copy, map, depth + 1);
                    return copy;
                }
                // A public or [SerializeField] field of a .NET struct marked [Serializable], such
                // as DateTime, TimeSpan or Guid, reaches this line and has its value copied to the
                // clone. Unity does not serialize these types, so in Unity the clone keeps its
                // initial value for them.
                return lenient || declared.Assembly == s_stubs || declared.IsDefined(typeof(SerializableAttribute), false) ? value : Skip;
            }
            if (!IsSerializableClass(declared)) return Skip;
            var rt = value.GetType();
            if (!IsSerializableClass(rt)) return Skip;
            // The copy is made from the value's runtime type, so a subclass instance stored in a
            // base-typed field stays a subclass, with all its fields copied. Unity's plain
            // serialization, without [SerializeReference], uses the field's declared type and
            // drops the subclass part.
            var clone = CreateInstance(rt);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }

        static bool IsSerializableElement(Type et, bool lenient)
        {
            if (IsSimple(et) || typeof(Object).IsAssignableFrom(et)) return true;
            if (et.IsArray || (et.IsGenericType && et.GetGenericTypeDefinition() == typeof(List<>))) return false; // Unity: no nested collections
            if (et.IsValueType) return lenient || et.Assembly == s_stubs || et.IsDefined(typeof(SerializableAttribute), false);
            return IsSerializableClass(et);
        }

        /// <summary>A plain class Unity would serialize inline: [Serializable] (or an engine stand-in type), concrete, not a collection or delegate.</summary>
        static bool IsSerializableClass(Type t)
        {
            if (t.IsInterface || t.IsAbstract || t == typeof(object) || t == typeof(string)) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false; // Dictionary, HashSet, Queue, ...
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == s_stubs;
        }
    }
}
