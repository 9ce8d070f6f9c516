/*
 * Picks what to spawn by weighted random choice. ChanceObjectSpawner and its helper build a
 * spawner that holds a weighted list, and when the spawner is instantiated under a parent it draws
 * one entry as objectToSpawn. ChanceSpawner is a standalone component that draws both a prefab and
 * a parent transform by weight, then instantiates the prefab at that transform's origin.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One weighted option; the weight is relative to the other entries, not a probability.
/// </summary>
[System.Serializable]
public class SpawnableWithChance {
    public Spawnable spawnable;
    public float spawnChance = 1.0f;
}

public class ChanceObjectSpawner : ObjectSpawner {

    [SerializeField]
    protected List<SpawnableWithChance> m_toSpawnList;

    public List<SpawnableWithChance> objectsToSpawnList {
        get { return m_toSpawnList; }
        set { m_toSpawnList = value; }
    }

    /// <summary>
    /// Drops any weighted list, so the spawner behaves like a plain ObjectSpawner.
    /// </summary>
    public override void Init(Spawnable toSpawn, Vector3 localPosition, Quaternion localRotation) {
        base.Init(toSpawn, localPosition, localRotation);
        if (m_toSpawnList != null) {
            m_toSpawnList.Clear();
        }
        m_toSpawnList = null;
        Debug.LogWarning("Initialized ChanceObjectSpawner with default Init! This will work as a normal ObjectSpawner! You probably don't want that.");
    }

    /// <summary>
    /// Stores the list before the base Init, which receives null because the object comes from the
    /// weighted draw in Instantiate.
    /// </summary>
    public virtual void Init(List<SpawnableWithChance> toSpawnList, Vector3 localPosition, Quaternion localRotation) {
        m_toSpawnList = toSpawnList;
        base.Init(null, localPosition, localRotation);
    }

    /// <summary>
    /// Places the copy in the parent's space, then, if a list exists, chooses one entry by weight.
    /// </summary>
    public override ObjectSpawner Instantiate(Transform parent) {
        ChanceObjectSpawner instance = Instantiate(this);
        instance.position = parent.TransformPoint(position);
        instance.rotation = parent.rotation * rotation;

        if (m_toSpawnList != null) {
            float totalWeight = 0;
            for (int i = 0; i < m_toSpawnList.Count; i++) {
                // Adds the running total of earlier weights to each entry on the copy, turning the
                // entries into thresholds for the draw below.
                instance.objectsToSpawnList[i].spawnChance += totalWeight;
                totalWeight += m_toSpawnList[i].spawnChance;
            }

            float rnd = UnityEngine.Random.value * totalWeight;

            // Takes the first entry whose threshold is at or above the draw; objectToSpawn is left
            // unchanged if none qualifies.
            for (int i = 0; i < m_toSpawnList.Count; i++) {
                if (rnd <= instance.objectsToSpawnList[i].spawnChance) {
                    instance.objectToSpawn = m_toSpawnList[i].spawnable;
                    break;
                }
            }
        }
        return instance;
    }
}

public class ChanceObjectSpawnerHelper : ObjectSpawnerHelper {
    public List<SpawnableWithChance> objectsToSpawn;

    /// <summary>
    /// Builds the spawner from this helper's list and its local transform.
    /// </summary>
    public override ObjectSpawner CreateSpawner() {
        ChanceObjectSpawner chanceObj = ChanceObjectSpawner.CreateInstance<ChanceObjectSpawner>();
        chanceObj.Init(objectsToSpawn, transform.localPosition, transform.localRotation);
        return chanceObj;
    }
}

public class ChanceSpawner : MonoBehaviour {
    [System.Serializable]
    public class ChanceSpawnable {
        public GameObject toSpawn;
        public float spawnChance = 1.0f;
    }
    [System.Serializable]
    public class ChanceSpawnPosition {
        public Transform posTransform;
        public float chance = 1.0f;
    }
    #region Serialized
    [SerializeField]
    private ChanceSpawnable[] m_objectsToSpawn;
    [SerializeField]
    private ChanceSpawnPosition[] m_positionsToSpawn;
    [SerializeField]
    private bool m_spawnOnStart = false;
    #endregion

    private void Start() {
        if (m_spawnOnStart) {
            Spawn();
        }
    }

    /// <summary>
    /// Weighted draw over positions, using the same running-total scheme as Spawn.
    /// </summary>
    private Transform GetTransform() {
        float totalChance = 0f;
        for (int i = 0; i < m_positionsToSpawn.Length; i++) {
            totalChance += m_positionsToSpawn[i].chance;
        }
        float rnd = UnityEngine.Random.value * totalChance;

        totalChance = 0f;
        for (int i = 0; i < m_positionsToSpawn.Length; i++) {
            totalChance += m_positionsToSpawn[i].chance;
            if (rnd < totalChance || i == m_positionsToSpawn.Length - 1) {
                return m_positionsToSpawn[i].posTransform;
            }
        }
        return m_positionsToSpawn[0].posTransform;
    }

    /// <summary>
    /// With weights 1 and 3, the total is 4; a draw of 2.5 exceeds the first running total of 1 but
    /// is below 4, so the second prefab spawns. An empty array spawns nothing.
    /// </summary>
    public void Spawn() {
        float totalChance = 0f;
        for (int i = 0; i < m_objectsToSpawn.Length; i++) {
            totalChance += m_objectsToSpawn[i].spawnChance;
        }
        float rnd = UnityEngine.Random.value * totalChance;

        totalChance = 0f;
        for (int i = 0; i < m_objectsToSpawn.Length; i++) {
            totalChance += m_objectsToSpawn[i].spawnChance;
            // The last-index test guarantees a pick when the draw lands exactly on the total.
            if (rnd < totalChance || i == m_objectsToSpawn.Length - 1) {
                Transform newObj = Instantiate(m_objectsToSpawn[i].toSpawn).transform;
                newObj.parent = GetTransform();
                newObj.localPosition = Vector3.zero;
                newObj.localRotation = Quaternion.identity;
                break;
            }
        }
    }
}
