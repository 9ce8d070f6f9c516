/*
 * Shared base for the path-node coin spawners. On Start it cleans up the serialized node list,
 * looks up CoinSpawnerManager and, if m_spawnOnStart is set, calls SpawnCoins. SpawnCoins resolves
 * the coin parent, detaches this object and runs SpawnCoinsCoroutine, which subclasses override.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlbeTix;

/// <summary>
/// One stretch of a coin path: its length along the track, a lane offset, a height blended from
/// start to end, and whether the lane change snaps (hardX) rather than eases.
/// </summary>
[System.Serializable]
public class CoinPathNode
{
    public float distance;
    public float lanePos;
    public float startHeight;
    public float endHeight;
    public bool arc;
    public bool hardX;
}

public class CoinSpawnerFlatBase : MonoBehaviour
{
    [SerializeField]
    protected Transform m_coinParent;
    [SerializeField]
    protected bool m_spawnOnStart;
    [SerializeField]
    protected List<CoinPathNode> m_pathPositions;
    protected CoinSpawnerManager m_spawnerManager;
    protected Vector3 velocity;
    protected float m_coinDistance = 2;

    /// <summary>
    /// Must finish before SpawnCoins runs, because the coroutines divide by each node's distance.
    /// </summary>
    protected void Start()
    {
        // Lane offsets are multiplied by the object's x scale, so a mirrored object (scale −1)
        // flips lanes.
        float ls = transform.localScale.x;
        // Iterates backwards so that RemoveAt does not shift entries that have not been visited
        // yet.
        for (int i = m_pathPositions.Count - 1; i >= 0; --i)
        {
            if (m_pathPositions[i].distance > 0f)
            {
                m_pathPositions[i].lanePos *= ls;
            }
            else
            {
                m_pathPositions.RemoveAt(i); // Remove if distance is zero or negative. NOTE: This is kind of hacky...
            }
        }

        m_spawnerManager = CoinSpawnerManager.Instance;

        if (m_spawnOnStart)
        {
            SpawnCoins();
        }
    }

    public void SpawnCoins()
    {
        if (m_coinParent == null)
        {
            // Without an explicit parent, coins go under the enclosing ObstacleModule.
            m_coinParent = GetComponentInParent<ObstacleModule>().transform;
        }
        // Detaches this spawner from its parent before the coroutine starts. Coins are parented to
        // m_coinParent, not to this object.
        transform.parent = null;

        StartCoroutine(SpawnCoinsCoroutine());
    }

    /// <summary>
    /// The default waits one frame and spawns nothing.
    /// </summary>
    protected virtual IEnumerator SpawnCoinsCoroutine()
    {
        yield return null;
    }
}
