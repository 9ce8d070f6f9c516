/*
 * Counts the obstacles the character has passed. When an obstacle module spawns, its children are
 * filtered by name, tag or layer, sorted by distance along the path, and appended to a queue. Each
 * LateUpdate watches the head of the queue and calls AddOne once the character is
 * m_obstacleDistance past that obstacle, then takes the next one. The spawn listener is added in
 * Awake and removed in OnDestroy, and GameRules.current must be set by Start, where the character
 * is read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PassObstacleObjetiveCounter : ObjectiveCounter
{
    [SerializeField]
    CheckProperty m_propertyToCheck = CheckProperty.Name;
    [SerializeField]
    string m_checkString = string.Empty;
    [SerializeField]
    float m_obstacleDistance = 15f;
    List<Transform> m_checkObstaclesList = new List<Transform>();
    Transform m_currenyObstacleToCheck;
    BusRushCharacter m_busCharacter;

    protected bool CheckString(GameObject obj)
    {
        // An empty filter matches every child.
        if (m_checkString == string.Empty)
        {
            return true;
        }
        switch (m_propertyToCheck)
        {
            case CheckProperty.Name:
                // A name matches on a case-insensitive substring; a tag or layer must match
                // exactly.
                return obj.name.Contains(m_checkString, System.StringComparison.OrdinalIgnoreCase);
            case CheckProperty.Tag:
                return obj.CompareTag(m_checkString);
            case CheckProperty.Layer:
                return LayerMask.LayerToName(obj.layer) == m_checkString;
        }
        return false;        
    }

    protected override void Awake()
    {
        base.Awake();
        Messenger.AddListener<ObstacleModule>(BusEvent.SpawnerEvents.ObstacleSpawned, ObstacleSpawnedEvent);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener<ObstacleModule>(BusEvent.SpawnerEvents.ObstacleSpawned, ObstacleSpawnedEvent);
    }

    protected virtual void ObstacleSpawnedEvent(ObstacleModule obstacle)
    {
        UpdateObstacles(obstacle.transform);
    }

    protected void UpdateObstacles(Transform obstacleParent)
    {
        if (obstacleParent == null)
        {
            return;
        }
        // Sorting happens only within one spawned module, and the existing queue is never
        // re-sorted.
        List<Transform> checkObstacles = new List<Transform>();
        for (int i = obstacleParent.childCount - 1; i >= 0; i--)
        {
            Transform child = obstacleParent.GetChild(i);
            if (CheckString(child.gameObject))
            {
                checkObstacles.Add(child);
            }
        }
        if (checkObstacles.Count > 0)
        {
            // Order from older to newer
            m_checkObstaclesList.AddRange((from x in checkObstacles 
                                           let r = x 
                                           orderby PathController.Instance.GetDistance(x.position) 
                                           select r).ToArray());
        }
    }

    void Start()
    {
        m_busCharacter = GameRules.current.character;
    }

    void LateUpdate()
    {
        if (m_busCharacter != null && !m_busCharacter.isDead && m_checkObstaclesList.Count > 0) 
        {
            // For example, with an obstacle at path distance 100 and a margin of 15, it counts
            // once the character's distance is above 115.
            if (m_currenyObstacleToCheck != null && (PathController.Instance.GetDistance(m_currenyObstacleToCheck.position) + m_obstacleDistance) < m_busCharacter.currentDistance)
            {
                AddOne();
                m_checkObstaclesList.Remove(m_currenyObstacleToCheck);
                m_currenyObstacleToCheck = null;
            }
            // A new head is picked after a count or on the first frame, and it is first tested on
            // the next frame.
            if (m_currenyObstacleToCheck == null)
            {
                m_checkObstaclesList.Remove(m_currenyObstacleToCheck);
                if (m_checkObstaclesList.Count > 0)
                {
                    m_currenyObstacleToCheck = m_checkObstaclesList[0];
                }
            }
        }
    }

    enum CheckProperty
    {
        Tag,
        Name,
        Layer
    }
}
