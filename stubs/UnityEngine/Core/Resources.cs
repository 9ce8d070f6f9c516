// Stand-in for UnityEngine.Resources (Unity engine): text assets from the Resources folder beside the program, other assets registered by the host/tests (Engine.RegisterResource), blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset => m_asset;
    }

    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, List<Object>> s_registered = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, TextAsset> s_textCache = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, string> s_files; // resource path (no extension) -> file

        /// <summary>Folder the text assets come from: AppContext.BaseDirectory/Resources.</summary>
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Reset()
        {
            s_registered.Clear();
            s_textCache.Clear();
            s_files = null;
        }

        static string Normalize(string path) => (path ?? string.Empty).Replace('\\', '/').Trim().Trim('/');

        internal static void Register(string path, Object asset)
        {
            path = Normalize(path);
            if (asset is GameObject go) go.MakeAsset();
            else if (asset is Component c && c.gameObject != null) c.gameObject.MakeAsset();
            if (!s_registered.TryGetValue(path, out var list)) s_registered[path] = list = new List<Object>();
            list.Remove(asset);
            list.Insert(0, asset);
            if (string.IsNullOrEmpty(asset.name))
            {
                int slash = path.LastIndexOf('/');
                asset.name = slash >= 0 ? path.Substring(slash + 1) : path;
            }
        }

        static Dictionary<string, string> Files
        {
            get
            {
                if (s_files != null) return s_files;
                s_files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (!Directory.Exists(Folder)) return s_files;
                foreach (var file in Directory.EnumerateFiles(Folder, "*", SearchOption.AllDirectories))
                {
                    string ext = Path.GetExtension(file).ToLowerInvariant();
                    if (Array.IndexOf(s_textExtensions, ext) < 0) continue;
                    string rel = Path.GetRelativePath(Folder, file).Replace('\\', '/');
                    string key = rel.Substring(0, rel.Length - ext.Length);
                    if (!s_files.ContainsKey(key)) s_files[key] = file;
                }
                return s_files;
            }
        }

        static TextAsset LoadText(string key)
        {
            if (s_textCache.TryGetValue(key, out var ta) && ta) return ta;
            if (!Files.TryGetValue(key, out var file)) return null;
            int slash = key.LastIndexOf('/');
            ta = TextAsset.FromBytes(File.ReadAllBytes(file), slash >= 0 ? key.Substring(slash + 1) : key);
            s_textCache[key] = ta;
            return ta;
        }

        /// <summary>The object Unity would hand out for that type: the asset itself, or a component of a prefab.</summary>
        static Object Match(Object o, Type type)
        {
            if (!o) return null;
            if (type.IsInstanceOfType(o))
            {
                if (o is ScriptableObject so && so.m_pendingLoad) so.Wake();
                return o;
            }
            if (o is Component c) o = c.gameObject;
            if (o is GameObject go)
            {
                if (type.IsInstanceOfType(go)) return go;
                if (typeof(Component).IsAssignableFrom(type) || type.IsInterface) return go.GetComponent(type);
            }
            return null;
        }

        static bool IsArt(Type t) => t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material);

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var key = Normalize(path);
            if (s_registered.TryGetValue(key, out var list))
                foreach (var o in list.ToArray())
                {
                    var m = Match(o, type);
                    if (m != null) return m;
                }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var ta = LoadText(key);
                if (ta != null) return ta;
            }
            // Unity returns null for a path with no asset. This stub instead hands out a blank
            // placeholder for art types, and registers it so later loads of the same path return
            // that same object.
            if (IsArt(type))
            {
                var placeholder = CreatePlaceholder(type == typeof(Texture) ? typeof(Texture2D) : type, key);
                Register(key, placeholder);
                return placeholder;
            }
            return null;
        }

        static Object CreatePlaceholder(Type type, string key)
        {
            Object o = type == typeof(Texture2D) ? new Texture2D(32, 32) : (Object)ObjectCloner.CreateInstance(type);
            int slash = key.LastIndexOf('/');
            o.name = slash >= 0 ? key.Substring(slash + 1) : key;
            return o;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs synchronously and the request is completed before it is returned.
            // Unity's ResourceRequest can still be in progress when LoadAsync returns.
            var r = new ResourceRequest { m_asset = Load(path, type) };
            r.Complete();
            return r;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        /// <summary>Every asset of the type in the folder and its subfolders, by path.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var folder = Normalize(path);
            var keys = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var k in s_registered.Keys) if (InFolder(k, folder)) keys.Add(k);
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (var k in Files.Keys) if (InFolder(k, folder)) keys.Add(k);
            var result = new List<Object>();
            foreach (var k in keys)
            {
                if (s_registered.TryGetValue(k, out var list))
                    foreach (var o in list.ToArray())
                    {
                        var m = Match(o, type);
                        if (m != null && !result.Contains(m)) result.Add(m);
                    }
                if (type.IsAssignableFrom(typeof(TextAsset)) && Files.ContainsKey(k))
                {
                    var ta = LoadText(k);
                    if (ta != null && !result.Contains(ta)) result.Add(ta);
                }
            }
            return result.ToArray();
        }

        static bool InFolder(string key, string folder) =>
            folder.Length == 0 || string.Equals(key, folder, StringComparison.OrdinalIgnoreCase) ||
            key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// This body is empty, so nothing is freed. Unity unloads the asset from memory here.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // No asset is released. The operation is only marked complete, whereas Unity unloads
            // assets that nothing references.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static T GetBuiltinResource<T>(string path) where T : Object => (T)GetBuiltinResource(typeof(T), path);

        /// <summary>
        /// Unity returns its real built-in assets. This stub gives a new blank placeholder for art
        /// types on each call and null for every other type, fonts included.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path) => IsArt(type) ? CreatePlaceholder(type, Normalize(path)) : null;

        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindObjectsOfType(type, true);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
    }
}
