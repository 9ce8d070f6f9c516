/*
 * Spawns a random obstacle prefab at a pivot each time the tracked bus passes the next configured
 * distance. Update takes the settings in array order, loading one on an idle frame. It then waits
 * until the bus's travelDistance exceeds that setting's distance plus the z-offset between this
 * object and the spawn pivot, while still short of pathDistance. It spawns, clears the setting,
 * and lets the next one load, so the distances should ascend.
 */
using System;
using UnityEngine;

public class BusSpawnObstaclePath : MonoBehaviour
{
    [SerializeField]
    private BusControllerPath m_busController;
    [SerializeField]
    private ObstacleSetting[] m_obstaclesPoints;
    [SerializeField]
    private GameObject[] m_obstaclePrefabs;
    [SerializeField]
    private Transform m_spawnerPivot;

    private Collider m_truckCollider;
    private int m_lastObstacleSettingIndex = -1;
    private ObstacleSetting currentObstacleToCheck;
    private int obstaclesPointsCount = -1;
    private float m_busAndObstacleoffset;

    [Serializable]
    public class ObstacleSetting
    {
        [SerializeField]
        public Transform pivot;
        [SerializeField]
        public float distance;
    }

    public ObstacleSetting[] obstaclesPoints
    {
        get { return m_obstaclesPoints; }
        set { m_obstaclesPoints = value; }
    }

    private void Start()
    {
        m_truckCollider = m_busController.GetComponent<Collider>();
        obstaclesPointsCount = m_obstaclesPoints.Length;
        // Added to each threshold so the spawn happens relative to the pivot rather than this
        // object's origin; it is computed once.
        m_busAndObstacleoffset = Mathf.Abs(transform.position.z - m_spawnerPivot.position.z);
    }

    private void Update()
    {
        if (m_lastObstacleSettingIndex >= obstaclesPointsCount || obstaclesPointsCount < 1)
            return;

        // The return means loading a setting and checking it happen on separate frames.
        if (currentObstacleToCheck == null && m_lastObstacleSettingIndex + 1 < obstaclesPointsCount)
        {
            m_lastObstacleSettingIndex++;
            currentObstacleToCheck = m_obstaclesPoints[m_lastObstacleSettingIndex];
            return;
        }

        if (currentObstacleToCheck != null && m_busController.travelDistance < m_busController.pathDistance && m_busController.travelDistance > currentObstacleToCheck.distance + m_busAndObstacleoffset)
        {
            currentObstacleToCheck = null;
            Debug.Log("InstantiateObstacleRandom");
            InstantiateObstacleRandom();
        }
    }

    private void InstantiateObstacleRandom()
    {
        // The integer Random.Range excludes its upper bound, so any prefab index can be picked;
        // the instance is parented to this object.
        var randomObs = m_obstaclePrefabs[UnityEngine.Random.Range(0, m_obstaclePrefabs.Length)];
        var instance = Instantiate(randomObs, m_spawnerPivot.position, Quaternion.identity);
        instance.transform.parent = transform;
    }
}
