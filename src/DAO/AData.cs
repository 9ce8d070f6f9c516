using System.Reflection;
using UnityEngine;

namespace DAO
{
    /// <summary>
    /// One entry of an ADataBase: an id and the resource references (Asset) it loads on demand.
    /// </summary>
    [System.Serializable]
    public abstract class AData
    {
        [SerializeField]
        private int m_id;

        /// <summary>
        /// Key used by ADataBase.GetDataById.
        /// </summary>
        public int id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Releases every Asset field of the entry, those declared in subclasses included, so the
        /// next read loads the resource again.
        /// </summary>
        public virtual void UnloadAll()
        {
            for( System.Type type = GetType(); type != null && type != typeof( AData ); type = type.BaseType )
            {
                FieldInfo[] fields = type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
                for( int i = 0; i < fields.Length; i++ )
                {
                    if( typeof( Asset ).IsAssignableFrom( fields[i].FieldType ) )
                    {
                        Asset asset = fields[i].GetValue( this ) as Asset;
                        if( asset != null ) { asset.Unload(); }
                    }
                }
            }
        }
    }
}
