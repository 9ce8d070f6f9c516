// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a handle on a loaded scene of the stand-in's scene registry.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    /// <summary>The stand-in's record of one scene: name, build index, root objects.</summary>
    internal sealed class SceneData
    {
        static int s_nextHandle = 1;
        public readonly int handle = s_nextHandle++;
        public string name;
        public int buildIndex;
        public bool isLoaded;
        public bool valid = true;
        public readonly List<GameObject> roots = new List<GameObject>();
        public string path => string.IsNullOrEmpty(name) ? string.Empty : "Assets/Scenes/" + name + ".unity";
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_data;

        internal Scene(SceneData data) { m_data = data; }

        public int handle => m_data?.handle ?? 0;
        public string name => m_data?.name;
        /// <summary>
        /// The path is built from the name under a fixed Assets/Scenes folder, so it matches
        /// Unity's asset path only for scenes kept there.
        /// </summary>
        public string path => m_data?.path;
        public int buildIndex => m_data != null && m_data.valid ? m_data.buildIndex : -1;
        public bool isLoaded => m_data != null && m_data.valid && m_data.isLoaded;
        public bool isDirty => false;
        /// <summary>
        /// The setter ignores its value here, so the flag always reads false, whereas Unity stores
        /// what is set.
        /// </summary>
        public bool isSubScene { get => false; set { } }
        public int rootCount => isLoaded ? m_data.roots.Count : 0;

        public bool IsValid() => m_data != null && m_data.valid;

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            GetRootGameObjects(list);
            return list.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (!IsValid()) throw new ArgumentException("The scene is invalid.");
            if (!isLoaded) throw new ArgumentException("The scene is not loaded.");
            foreach (var go in m_data.roots)
                if (!go.m_destroyed) rootGameObjects.Add(go);
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.handle == rhs.handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.handle != rhs.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public override string ToString() => name ?? string.Empty;
    }
}
