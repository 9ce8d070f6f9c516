// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scenes built by builders the host registered (Engine.RegisterScene); no scene files.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>Loaded scenes, registered builders and root-object bookkeeping.</summary>
    internal static class SceneRegistry
    {
        internal sealed class Entry
        {
            public string name;
            public int buildIndex;
            public Action builder;
        }

        internal static readonly List<SceneData> s_loaded = new List<SceneData>();
        internal static readonly List<Entry> s_entries = new List<Entry>();
        internal static SceneData s_active;
        internal static SceneData s_target;
        internal static SceneData DontDestroyScene;

        static SceneRegistry() => Reset();

        /// <summary>The scene new root GameObjects go to: the one being built, else the active one.</summary>
        internal static SceneData TargetScene => s_target ?? s_active;

        internal static void Reset()
        {
            s_loaded.Clear();
            s_entries.Clear();
            s_target = null;
            var initial = new SceneData { name = string.Empty, buildIndex = -1, isLoaded = true };
            s_loaded.Add(initial);
            s_active = initial;
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            scene = scene != null && scene.valid ? scene : TargetScene ?? DontDestroyScene;
            go.m_scene = scene;
            if (!scene.roots.Contains(go)) scene.roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.m_scene?.roots.Remove(go);
        }

        internal static void MoveRoot(GameObject go, SceneData scene)
        {
            RemoveRoot(go);
            go.m_scene = scene;
            scene.roots.Add(go);
        }

        /// <summary>Every GameObject of the loaded scenes and of DontDestroyOnLoad, roots in order, depth first.</summary>
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var scenes = new List<SceneData>(s_loaded);
            if (DontDestroyScene != null) scenes.Add(DontDestroyScene);
            foreach (var sd in scenes)
                foreach (var root in sd.roots.ToArray())
                    foreach (var go in Walk(root))
                        yield return go;
        }

        static IEnumerable<GameObject> Walk(GameObject go)
        {
            if (go.m_destroyed) yield break;
            yield return go;
            foreach (var child in go.m_transform.m_children.ToArray())
                foreach (var g in Walk(child.m_gameObject))
                    yield return g;
        }

        internal static Entry Resolve(string name, int index)
        {
            if (name != null)
            {
                string shortName = name;
                int slash = shortName.LastIndexOf('/');
                if (slash >= 0) shortName = shortName.Substring(slash + 1);
                if (shortName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) shortName = shortName.Substring(0, shortName.Length - 6);
                foreach (var e in s_entries)
                    if (string.Equals(e.name, shortName, StringComparison.OrdinalIgnoreCase)) return e;
                return null;
            }
            foreach (var e in s_entries)
                if (e.buildIndex == index) return e;
            return null;
        }

        internal static void Register(string name, int buildIndex, Action builder)
        {
            s_entries.RemoveAll(e => e.name == name || (buildIndex >= 0 && e.buildIndex == buildIndex));
            s_entries.Add(new Entry { name = name, buildIndex = buildIndex, builder = builder });
        }
    }

    public static class SceneManager
    {
        sealed class PendingOp
        {
            public bool unload;
            public string name;
            public int index;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public bool isAsync;
            public int framesLeft;
            public SceneData target;
        }

        static readonly List<PendingOp> s_pending = new List<PendingOp>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => SceneRegistry.s_loaded.Count;
        public static int loadedSceneCount => SceneRegistry.s_loaded.Count;
        public static int sceneCountInBuildSettings => SceneRegistry.s_entries.Count;

        public static Scene GetActiveScene() => new Scene(SceneRegistry.s_active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded || !SceneRegistry.s_loaded.Contains(scene.m_data))
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            SetActiveInternal(scene.m_data);
            return true;
        }

        static void SetActiveInternal(SceneData sd)
        {
            var old = SceneRegistry.s_active;
            if (old == sd) return;
            SceneRegistry.s_active = sd;
            Messages.Raise(activeSceneChanged, new Scene(old), new Scene(sd));
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= SceneRegistry.s_loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(SceneRegistry.s_loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var sd in SceneRegistry.s_loaded)
                if (sd.name == name || sd.path == name) return new Scene(sd);
            return default;
        }

        /// <summary>
        /// This stub compares against names as well as paths, so a bare scene name also finds a
        /// scene, whereas Unity's GetSceneByPath matches only the asset path.
        /// </summary>
        public static Scene GetSceneByPath(string scenePath) => GetSceneByName(scenePath);

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var sd in SceneRegistry.s_loaded)
                if (sd.buildIndex == buildIndex) return new Scene(sd);
            return default;
        }

        public static Scene CreateScene(string sceneName)
        {
            // There is no check for an empty, null or already used name here, while Unity rejects
            // those with an ArgumentException.
            var sd = new SceneData { name = sceneName, buildIndex = -1, isLoaded = true };
            SceneRegistry.s_loaded.Add(sd);
            return new Scene(sd);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || !scene.IsValid() || go.transform.parent != null) throw new ArgumentException("Only root GameObjects can be moved to a valid scene.");
            SceneRegistry.MoveRoot(go, scene.m_data);
        }

        // ---------------------------------------------------------------- loading

        /// <summary>Loads at the end of the current frame (Engine.Frame), like Unity's next-frame load.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, -1, mode, false);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(null, sceneBuildIndex, mode, false);

        /// <summary>Loads in a following frame; progress stops at 0.9 while allowSceneActivation is false.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, -1, mode, true);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Queue(null, sceneBuildIndex, mode, true);

        static AsyncOperation Queue(string name, int index, LoadSceneMode mode, bool isAsync)
        {
            var op = new AsyncOperation();
            s_pending.Add(new PendingOp { name = name, index = index, mode = mode, op = op, isAsync = isAsync, framesLeft = isAsync ? 1 : 0 });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(GetSceneByName(sceneName).m_data, sceneName);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(GetSceneByBuildIndex(sceneBuildIndex).m_data, "#" + sceneBuildIndex);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene.IsValid() ? scene.m_data : null, scene.name);

        static AsyncOperation Unload(SceneData sd, string label)
        {
            if (sd == null || !sd.valid || !SceneRegistry.s_loaded.Contains(sd))
            {
                Debug.LogError("Scene to unload is invalid: " + label);
                return null;
            }
            if (SceneRegistry.s_loaded.Count <= 1)
            {
                Debug.LogError("Unloading the last loaded scene " + sd.name + ", is not supported. Please use SceneManager.LoadScene()/EditorSceneManager.OpenScene() to switch to another scene.");
                return null;
            }
            var op = new AsyncOperation();
            s_pending.Add(new PendingOp { unload = true, target = sd, op = op, isAsync = true, framesLeft = 0 });
            return op;
        }

        /// <summary>End of frame: performs the loads/unloads that are due, in request order.</summary>
        internal static void ProcessPending()
        {
            bool asyncBlocked = false;
            foreach (var p in s_pending.ToArray())
            {
                if (p.isAsync)
                {
                    if (asyncBlocked) continue;
                    if (p.framesLeft > 0) { p.framesLeft--; p.op.m_progress = 0.9f; continue; }
                    if (!p.op.allowSceneActivation) { p.op.m_progress = 0.9f; asyncBlocked = true; continue; }
                }
                s_pending.Remove(p);
                if (p.unload) UnloadNow(p.target);
                else LoadNow(p.name, p.index, p.mode);
                p.op.Complete();
            }
        }

        /// <summary>Loads a scene at once: Single destroys what is not DontDestroyOnLoad; the builder runs with the new scene as target, then Awake/OnEnable, then sceneLoaded.</summary>
        internal static Scene LoadNow(string name, int index, LoadSceneMode mode)
        {
            var entry = SceneRegistry.Resolve(name, index);
            string sceneName = entry?.name ?? name ?? ("Scene" + index);
            // An unregistered scene still loads here, empty and with only a log message, whereas
            // Unity logs an error and does not load a scene that is missing from the build.
            if (entry == null)
                Debug.Log("Scene '" + (name ?? index.ToString()) + "' is not registered (Engine.RegisterScene); it loads empty.");
            var sd = new SceneData { name = sceneName, buildIndex = entry?.buildIndex ?? (name == null ? index : -1), isLoaded = true };
            var old = SceneRegistry.s_loaded.ToArray();
            SceneRegistry.s_loaded.Add(sd);
            if (mode == LoadSceneMode.Single)
            {
                SetActiveInternal(sd);
                foreach (var o in old) UnloadNow(o);
                Time.LevelLoaded();
            }
            var prevTarget = SceneRegistry.s_target;
            SceneRegistry.s_target = sd;
            EngineLoop.BeginBatch();
            try
            {
                entry?.builder?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                SceneRegistry.s_target = prevTarget;
                EngineLoop.EndBatch();
            }
            Messages.Raise(sceneLoaded, new Scene(sd), mode);
            return new Scene(sd);
        }

        internal static void UnloadNow(SceneData sd)
        {
            if (sd == null || !sd.valid) return;
            foreach (var root in sd.roots.ToArray()) Object.DestroyNow(root);
            sd.roots.Clear();
            sd.isLoaded = false;
            SceneRegistry.s_loaded.Remove(sd);
            if (SceneRegistry.s_active == sd && SceneRegistry.s_loaded.Count > 0) SetActiveInternal(SceneRegistry.s_loaded[0]);
            Messages.Raise(sceneUnloaded, new Scene(sd));
            sd.valid = false;
        }

        internal static void Reset()
        {
            s_pending.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
