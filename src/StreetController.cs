/*
 * Holds one street module's settings and spawns obstacle modules on it. The settings cover its
 * identifier, environment type and allowed next types, length, lane range, spawn distance, path
 * curve, game-mode flags and jetpack interaction. Both SpawnObstacles overloads create an
 * ObstacleModule, initialize it with this street, and then broadcast ObstacleSpawned. One uses the
 * given prefab; the other asks the prefab list for a random one of this environment type. Reset,
 * run by the editor when the component is added or reset, fills in the curve and the id.
 */
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// This script is attached in each pattern module. It controls the zone between two pattern modules and how the spawn will occur.
/// </summary>
public class StreetController : MonoBehaviour
{
    [SerializeField]
    protected string m_streetId;

    [SerializeField]
    protected EnviromentType m_enviromentType;
    [SerializeField]
    protected EnviromentType m_allowedNextEnviromentTypes;

    /// <summary>
    /// Hidden and exposed read-only here; SkateRampJump divides by it to turn forward distance into
    /// a fraction of the curve.
    /// </summary>
    [SerializeField, HideInInspector]
    protected float m_streetLength;

    [SerializeField]
    protected float m_laneDistance = 3;
    [SerializeField]
    private float m_spawnDistance = 100f;
    /// <summary>
    /// The default range of -1 to 1 gives three lane indices.
    /// </summary>
    [SerializeField]
    protected int m_minLane = -1;
    [SerializeField]
    protected int m_maxLane = 1;
    [SerializeField]
    protected float m_middleX;

    [SerializeField]
    private BezierCurve m_pathCurve;
    
    private Transform m_transform;

    [SerializeField, BitMask(typeof(GameModeFlags))]
    private GameModeFlags m_gameModeFlags;

    [SerializeField]
    private JetpackInteraction m_jetpackInteraction;

    public string streetId
    {
        get
        {
            return m_streetId;
        }

        set
        {
            m_streetId = value;
        }
    }

    public EnviromentType enviromentType
    {
        get
        {
            return m_enviromentType;
        }

        set
        {
            m_enviromentType = value;
        }
    }

    public EnviromentType allowedNextEnviromentTypes
    {
        get
        {
            return m_allowedNextEnviromentTypes;
        }

        set
        {
            m_allowedNextEnviromentTypes = value;
        }
    }

    public float streetLength
    {
        get
        {
            return m_streetLength;
        }
    }

    public float laneDistance
    {
        get
        {
            return m_laneDistance;
        }

        set
        {
            m_laneDistance = value;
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

    public float middleX
    {
        get
        {
            return m_middleX;
        }
    }

    public int minLane
    {
        get
        {
            return m_minLane;
        }
    }

    public int maxLane
    {
        get
        {
            return m_maxLane;
        }
        set
        {
            m_maxLane = value;
        }
    }

    public BezierCurve pathCurve
    {
        get
        {
            return m_pathCurve;
        }

        set
        {
            m_pathCurve = value;
        }
    }

    public Transform thisTransform
    {
        get
        {
            // Filled on first access, then reused.
            if (m_transform == null)
            {
                m_transform = transform;
            }
            return m_transform;
        }
    }

    public GameModeFlags gameModeFlags
    {
        get
        {
            return m_gameModeFlags;
        }

        set
        {
            m_gameModeFlags = value;
        }
    }

    public JetpackInteraction jetpackInteraction
    {
        get
        {
            return m_jetpackInteraction;
        }

        set
        {
            m_jetpackInteraction = value;
        }
    }

    /// <summary>
    /// Used to spawn a specific obstacle module provided in the parameter.
    /// </summary>
    /// <param name="prefab">Obstacle module prefab</param>
    public void SpawnObstacles(ObstacleModule prefab)
    {
        // A null prefab spawns nothing and broadcasts nothing.
        if (prefab != null)
        {
            ObstacleModule obstacle = Instantiate(prefab);
            // Initialized before the broadcast, so listeners receive a module already bound to
            // this street.
            obstacle.Initialize(this);
            Messenger.Broadcast<ObstacleModule>((uint)BusEvent.SpawnerEvents.ObstacleSpawned, obstacle);
        }
    }

    /// <summary>
    /// Used to spawn a random obstacle module.
    /// </summary>
    public void SpawnObstacles()
    {
        // The prefab list may return null when nothing matches this environment type, in which
        // case nothing is spawned.
        ObstacleModule obstacle = GameRules.current.prefabList.GetRandomObstacle(m_enviromentType);
        if (obstacle != null)
        {
            obstacle = Instantiate(obstacle);
            obstacle.Initialize(this);
            Messenger.Broadcast<ObstacleModule>((uint)BusEvent.SpawnerEvents.ObstacleSpawned, obstacle);
        }
    }

    private void Reset()
    {
        if (pathCurve == null)
        {
            // The search includes this GameObject and its children; a curve is added only if none
            // is found.
            this.pathCurve = GetComponentInChildren<BezierCurve>();
            if (pathCurve == null)
            {
                pathCurve = gameObject.AddComponent<BezierCurve>();
            }
        }

        m_enviromentType = default(EnviromentType);
        m_allowedNextEnviromentTypes = default(EnviromentType);

        if (string.IsNullOrEmpty(m_streetId))
        {
            // Set only when the id is empty, so an existing id survives a Reset.
            m_streetId = this.GetHashCode().ToString();
        }
    }
}
