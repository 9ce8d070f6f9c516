/*
 * Base class for spawners. It holds the prefab manager, the character and the transform to measure
 * from, plus a paused flag and consecutive-count settings. Initialize must run first to supply the
 * prefab manager. Reset, stop and obstacle deletion are empty virtual hooks for subclasses.
 */
using UnityEngine;
using BusRush;

public class Spawner : MonoBehaviour
{
    #region GET / SET

    public Transform checkTransform
    {
        get
        {
            return m_checkTransform;
        }
        set
        {
            m_checkTransform = value;
        }
    }

    /// <summary>
    /// Only this class and subclasses can set the last street, which conditions read through spawn
    /// scripts.
    /// </summary>
    public StreetController lastStreet
    {
        get;
        protected set;
    }

    public BusRushCharacter characterController
    {
        get
        {
            return m_characterController;
        }
        set
        {
            Debug.Log("Setted CharacterController");
            m_characterController = value;
        }
    }

    public int allowedConsecutiveCount
    {
        get
        {
            return m_allowedConsecutiveCount;
        }
        set
        {
            m_allowedConsecutiveCount = value;
        }
    }

    public bool isPaused
    {
        get;
        protected set;
    }
    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// If a character is given, its transform also becomes the check transform. With null, the
    /// character reference is cleared but any existing check transform is kept.
    /// </summary>
    public virtual void Initialize(PrefabManager prefabManager, BusRushCharacter characterController = null)
    {
        m_characterController = characterController;

        if (characterController != null)
        {
            m_checkTransform = characterController.transform;
        }

        m_prefabManager = prefabManager;
    }

    public virtual void ResetSpawner()
    {
        Debug.Log("Eaea base Spawner.Reset");
    }

    public virtual void Stop()
    {

    }

    public virtual void DeleteObstacles(float distance)
    {

    }

    /// <summary>
    /// Pause and Continue only flip isPaused. Subclasses must read the flag to actually stop
    /// spawning.
    /// </summary>
    public virtual void Pause()
    {
        isPaused = true;
    }

    public virtual void Continue()
    {
        isPaused = false;
    }

    #endregion

    #region PROTECTED FIELDS

    protected PrefabManager m_prefabManager;
    protected Transform m_checkTransform;
    protected BusRushCharacter m_characterController;

    /// <summary>
    /// Both counts are serialized so they can be set in the inspector. The base class itself never
    /// reads or changes them.
    /// </summary>
    [SerializeField]
    protected int m_consecutiveCount;
    [SerializeField]
    protected int m_allowedConsecutiveCount;


    #endregion

}
