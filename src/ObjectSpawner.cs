using UnityEngine;

/// <summary>
/// Template for one spawnable at a local offset. Copies made by Instantiate hold world space, and
/// spawn or despawn based on distance to the character.
/// </summary>
public class ObjectSpawner : ScriptableObject
{
    [SerializeField]
    protected Vector3 m_position; //Position in local space to parent

    public Vector3 position
    {
        get
        {
            return m_position;
        }
        set
        {
            m_position = value;
        }
    }
    [SerializeField]
    protected Quaternion m_rotation; //Rotation in local space to parent

    public Quaternion rotation
    {
        get
        {
            return m_rotation;
        }
        set
        {
            m_rotation = value;
        }
    }

    protected bool m_spawned;
    protected bool m_cleared;
    public bool cleared
    {
        get
        {
            return m_cleared;
        }
        set
        {
            m_cleared = value;
        }
    }


    [SerializeField]
    protected Spawnable m_toSpawn;
    public Spawnable objectToSpawn
    {
        get
        {
            return m_toSpawn;
        }
        set
        {
            m_toSpawn = value;
        }
    }

    protected Spawnable m_lastSpawned;


    /// <summary>
    /// Updates the distance.
    /// </summary>
    /// <returns>-1 if cleared, 1 if the spawnable needs to spawn, 2 if it needs to be destroyed, 0 otherwise.</returns>
    /// <param name="characterTransform">Character transform.</param>
    public virtual int UpdateDistance(Transform characterTransform)
    {
        // Every path below overwrites this value before it is returned.
        int spawn = -2;

        if (m_cleared)
        {
            return -1;
        }

        if (m_toSpawn == null)
        {
            return 0; //Keep the spawnables that are null and not spawned but never spawns anything
        }

        // Once spawned, distance is measured to the live object so moving spawnables are tracked;
        // before that, or if it was destroyed, the stored position is used.
        float distance = (m_spawned) ? (m_lastSpawned == null ? Vector3.Distance(characterTransform.position, this.position) : Vector3.Distance(characterTransform.position, m_lastSpawned.transform.position)) : Vector3.Distance(characterTransform.position, this.position);

        // The same spawnDistance drives both spawning and despawning, so an object is removed once
        // it is at least that far away again.
        if (!m_spawned && distance <= m_toSpawn.spawnDistance)
        {
            spawn = 1;
        }
        else if (m_spawned && distance >= m_toSpawn.spawnDistance)
        {		// destroy the spawned object if the distance is reached 
            spawn = 2;
        }
        else
        {
            spawn = 0;
        }

        return spawn;
    }

    public virtual void Init(Spawnable toSpawn, Vector3 localPosition = default(Vector3), Quaternion localRotation = default(Quaternion))
    {
        m_toSpawn = toSpawn;
        m_position = localPosition;
        m_rotation = localRotation;
    }

    /// <summary>
    /// The copy gets a world position and rotation; parent must not be null even though it defaults
    /// to null.
    /// </summary>
    public virtual ObjectSpawner Instantiate(Transform parent = null)
    {
        ObjectSpawner newSpawner = Instantiate(this);
        newSpawner.position = parent.TransformPoint(this.position);
        newSpawner.rotation = parent.rotation * this.rotation;
        return newSpawner;
    }

    /// <summary>
    /// Parent is not read; position and rotation must already be world values from Instantiate.
    /// </summary>
    public virtual void Spawn(Transform parent = null)
    {
        m_spawned = true;
        m_lastSpawned = m_toSpawn.Instantiate(position, rotation);
    }

    /// <summary>
    /// Marks the spawner cleared even when nothing was spawned, so UpdateDistance returns -1 from
    /// then on.
    /// </summary>
    public virtual void Despawn()
    {
        if (m_lastSpawned != null)
        {
            m_lastSpawned.Destroy();
        }

        m_cleared = true;
    }
}
