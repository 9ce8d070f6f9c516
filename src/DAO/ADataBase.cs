/*
 * A generic ScriptableObject base for data tables: a concrete type C is loaded once from Resources
 * and cached statically, its serialized list is searched by id, and entry assets are released when
 * the object is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DAO
{
    /// <summary>
    /// Crear la base de datos de cadauno de los DAO
    /// </summary>
    public class ADataBase<C,T> : ScriptableObject where C : ScriptableObject where T : AData
    {
        private static C _instance;
        
        [SerializeField]
        private List<T> m_data;

        public static C Instance
        {
            get
            {
                if( _instance == null )
                {
                    // The path comes from the concrete type's name, so BoardDataBase loads
                    // "DAO/BoardDataBase"; if it is missing, null is returned and the next access
                    // tries again.
                    _instance = Resources.Load< C >( "DAO/" + typeof( C).Name );

                    if( _instance == null ) { Debug.LogErrorFormat( "El {0} no esta creado en Resources/DAO/" , typeof( C ).Name ); }
                }
                return _instance;
            }
        }

        public List<T> data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        public T GetDataById( int id )
        {
            // The scan runs from the end, so with duplicate ids the last entry wins; a missing id
            // gives null because T is a class.
            for ( int i = m_data.Count -1; i >= 0; i-- )
            {
                T item = m_data[i];
                if( item.id.Equals( id ) ) { return item; }
            }
            return default(T);
        }

        private void OnDisable()
        {
            UnLoadAllData();
        }

        public void UnLoadAllData()
        {
            if( m_data == null ) { return; }
            // Each entry unloads its assets first, and only then are unreferenced assets freed.
            for( int i = m_data.Count - 1 ; i >= 0 ; i-- )
            {
                m_data[ i ].UnloadAll();
            }
            Resources.UnloadUnusedAssets();
        }
    }
}
