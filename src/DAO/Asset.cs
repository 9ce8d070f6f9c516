using UnityEngine;

namespace DAO
{
    /// <summary>
    /// Lazy reference to a resource: keeps its path inside Resources (no extension) and loads it
    /// the first time it is asked for.
    /// </summary>
    [System.Serializable]
    public class Asset
    {
        [SerializeField]
        private string m_path;

        /// <summary>
        /// The loaded resource, or null until GetAsset is called (and again after Unload).
        /// </summary>
        private Object m_asset;

        public Asset()
        {
        }

        public Asset( string path )
        {
            m_path = path;
        }

        /// <summary>
        /// Path of the resource inside a Resources folder, without extension.
        /// </summary>
        public string path
        {
            get { return m_path; }
        }

        public bool isLoaded
        {
            get { return m_asset != null; }
        }

        /// <summary>
        /// Loads the resource as T on first use and keeps it. For a component type the prefab at the
        /// path is loaded and its T component returned. Null when the path is empty or nothing of
        /// that type is there.
        /// </summary>
        public T GetAsset<T>() where T : Object
        {
            T asset = m_asset as T;
            if( asset == null )
            {
                if( string.IsNullOrEmpty( m_path ) ) { return null; }
                asset = Resources.Load<T>( m_path );
                if( asset == null ) { Debug.LogWarningFormat( "Asset: no {0} at Resources/{1}", typeof( T ).Name, m_path ); }
                m_asset = asset;
            }
            return asset;
        }

        /// <summary>
        /// Points the reference at another resource; the one loaded before is released.
        /// </summary>
        public void ChangePath( string newPath )
        {
            if( m_path == newPath ) { return; }
            Unload();
            m_path = newPath;
        }

        /// <summary>
        /// Drops the loaded resource. Loose assets (textures, clips...) are unloaded from memory;
        /// prefabs are left to Resources.UnloadUnusedAssets, as Unity requires.
        /// </summary>
        public void Unload()
        {
            if( m_asset == null ) { return; }
            if( !( m_asset is GameObject ) && !( m_asset is Component ) )
            {
                Resources.UnloadAsset( m_asset );
            }
            m_asset = null;
        }
    }
}
