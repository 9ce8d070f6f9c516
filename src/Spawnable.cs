/*
 * A component holding the per-object distances used for spawning and despawning, plus virtual
 * hooks for creating and removing copies. Subclasses can override the hooks to change how
 * instances are made or removed.
 */
using UnityEngine;

public class Spawnable : MonoBehaviour
{
    #region SERIALIZED FIELDS

    /// <summary>
    /// Inspector defaults are 5, 200 and 50. The properties below expose the fields for reading and
    /// writing with no checks.
    /// </summary>
    [SerializeField]
    private float m_spawnHeightDifference = 5f;
    [SerializeField]
    private float m_spawnDistance = 200f;
    [SerializeField]
    private float m_despawnDistance = 50f;

    #endregion

    #region GETTER / SETTER

    public float spawnHeightDifference
    {
        get
        {
            return m_spawnHeightDifference;
        }
        set
        {
            m_spawnHeightDifference = value;
        }
    }

    public float spawnDistance
    {
        get
        {
            return m_spawnDistance;
        }
        set
        {
            m_spawnDistance = value;
        }
    }

    public float despawnDistance
    {
        get
        {
            return m_despawnDistance;
        }
        set
        {
            m_despawnDistance = value;
        }
    }

    #endregion


    #region PUBLIC METHODS


    /// <summary>
    /// Both Spawn and Instantiate clone this component's whole GameObject at the given position and
    /// rotation, and return the Spawnable on the copy.
    /// </summary>
    public virtual Spawnable Spawn(Vector3 pos, Quaternion rot)
    {
        return Instantiate(this, pos, rot);
    }

    public virtual Spawnable Instantiate(Vector3 pos, Quaternion rot)
    {
        return Instantiate(this, pos, rot);
    }

    /// <summary>
    /// Destroys the whole GameObject, not just this component, at the end of the frame.
    /// </summary>
    public virtual void Destroy()
    {
        Destroy(gameObject);
    }

    #endregion

}
