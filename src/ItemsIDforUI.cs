using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clase encargado de administrar un prefab diccionario segun un ID. 
/// </summary>
/// <remarks>
/// Esta clase permitira un acceso rapido de tipo diccionario con el objetivo de reutilizar logica.
/// Ejemplo:
/// Punto 1 del laberinto con el ID = 0 y el segundo punto 1 = 1; 
/// En el caso de que no exista el ID en el diccionario el valor sera null.
/// Si el GetObject es de la instancia de la GUI debe desactivar los componentes no necesarios antes de activar el componente en la escena y
/// en los casos donde hay que acceder a los componentes de la GUI en tiempo de ejecución esos componentes no se les debe remover ya que no caerian al hacer casting.
/// </remarks>
public class ItemsIDforUI : MonoBehaviour {

    /// <summary>Lista de ID asociados a cada prefab especifico.</summary>
    [SerializeField]
    private List<string> m_listIds;
    /// <summary>Lista de prefabs conse su ID respectivo.</summary>
    [SerializeField]
    private List<UnityEngine.Object> m_listObjects;

    /// <summary>
    /// Obtiene el index de la lista segun su ID. 
    /// </summary>
    /// <param name="id">Identificador para buscar el prefab necesitado.</param>
    /// <returns></returns>
    private int GetIndex(string id)
    {
        // Linear search; with duplicate ids the first match wins. Ids and objects are paired by
        // index, so both lists must stay the same length and order.
        for (int i = 0; i < m_listIds.Count; i++)
        {
            if (m_listIds[i] == id)
            {
                return i;
            }
        }
        // -1 means not found; GetObject then returns null.
        return -1;
    }

    /// <summary>
    /// Obtiene el prefab segun el ID respectivo.
    /// </summary>
    /// <param name="id">Identificador para buscar el prefab necesitado.</param>
    /// <returns></returns>
    public UnityEngine.Object GetObject(string id)
    {
        int index = GetIndex(id);
        UnityEngine.Object objectReference = null;
        if (index != -1)
        {
            objectReference = m_listObjects[index];
        }
        return objectReference;
    }

    /// <summary>
    /// Obtiene el prefab de tipo genérico segun el ID respectivo.
    /// </summary>
    /// <param name="id">Identificador para buscar el prefab necesitado.</param>
    /// <returns></returns>
    public T GetObject<T>(string id) where T : UnityEngine.Object
    {
        UnityEngine.Object objectReference = GetObject(id);
        if (objectReference != null)
        {
            // An explicit cast, so a stored object of another type throws InvalidCastException
            // rather than returning null.
            return (T)objectReference;
        }
        return null;
    }

    /// <summary>
    /// Obtiene la instancia del prefab segun el ID respectivo.
    /// Previamente ejecuta la destrucción de los componentes indicados.
    /// </summary>
    /// <param name="id">Identificador para buscar el prefab necesitado.</param>
    /// <param name="m_componentDisable">Arreglo de componentes a destruir o desactivar.</param>
    /// <returns></returns>
    public UnityEngine.Object GetInstance(string id, params System.Type[] m_componentDisable)
    {
        UnityEngine.Object objectReference = GetObject(id);
        if (objectReference != null)
        {
            objectReference = Instantiate(objectReference);
            // Components are disabled only when the stored object is itself a MonoBehaviour; the
            // search covers its children as well.
            if (objectReference is MonoBehaviour)
            {
                MonoBehaviour monoBehaviour = (MonoBehaviour)objectReference;
                for (int i = 0; i < m_componentDisable.Length; i++)
                {
                    // Each entry must be a MonoBehaviour type, since the loop casts every found
                    // component to MonoBehaviour.
                    var components = monoBehaviour.GetComponentsInChildren(m_componentDisable[i]);
                    // Disabling acts on the new instance, not the stored object.
                    foreach(MonoBehaviour component in components)
                    {
                        component.enabled = false;
                    }
                }
            }
        }
        return objectReference;
    }

    /// <summary>
    /// Obtiene la instancia del prefab tipo generico segun el ID respectivo.
    /// Previamente ejecuta la destrucción de los componentes indicados.
    /// </summary>
    /// <param name="id">Identificador para buscar el prefab necesitado.</param>
    /// <param name="m_componentDisable">Arreglo de componentes a destruir o desactivar.</param>
    /// <returns></returns>
    public T GetInstance<T,M>(string id, params M[] m_componentDisable) where T : UnityEngine.Object where M:MonoBehaviour
    {
        // The types of the given components are passed on to be disabled.
        UnityEngine.Object objectReference = GetInstance(id, Array.ConvertAll<M, System.Type>(m_componentDisable, c => c.GetType()));
        if (objectReference != null)
        {
            return (T)objectReference;
        }
        return null;
    }
}
