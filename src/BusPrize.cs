/*
 * Holds the inspector-set description of one prize: the store item it grants and how many, display
 * transform values, and the object that shows it. Every member is a read-only getter over a
 * serialized field. gObject is virtual so subclasses can prepare the display object before
 * returning it.
 */
using UnityEngine;

public class BusPrize : MonoBehaviour
{
    #region Serialize

    [SerializeField]
    private string m_storeId;
    [SerializeField]
    private int m_quantity;
    [SerializeField, Tooltip("Si ya tiene adquirido el premio no se lo da otra ves")]
    private bool m_unique;
    [SerializeField]
    private string m_description;
    /// <summary>
    /// Local position, rotation and scale are only stored and exposed here; nothing in this class
    /// applies them to a transform.
    /// </summary>
    [SerializeField]
    private Vector3 m_positionLocal;
    [SerializeField]
    private Vector3 m_rotationLocal;
    [SerializeField]
    private Vector3 m_scaleLocal;
    [SerializeField]
    private bool m_rotate;

    /// <summary>
    /// Protected so subclasses can reach the object directly; the base gObject returns it
    /// unchanged.
    /// </summary>
    [SerializeField]
    protected GameObject m_gObject;

    #endregion

    #region Encapsulated vars

    public string storeId
    {
        get
        {
            return m_storeId;
        }
    }

    public int quantity
    {
        get
        {
            return m_quantity;
        }
    }

    public bool unique
    {
        get
        {
            return m_unique;
        }
    }

    public string description
    {
        get
        {
            return m_description;
        }
    }

    public Vector3 positionLocal
    {
        get
        {
            return m_positionLocal;
        }
    }

    public Vector3 rotationLocal
    {
        get
        {
            return m_rotationLocal;
        }
    }

    public Vector3 scaleLocal
    {
        get
        {
            return m_scaleLocal;
        }
    }

    public bool rotate
    {
        get
        {
            return m_rotate;
        }
    }

    public virtual GameObject gObject
    {
        get
        {
            return m_gObject;
        }
    }

    #endregion
}
