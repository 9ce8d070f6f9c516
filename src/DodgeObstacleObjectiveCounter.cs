/*
 * Counts moving buses that the character headed toward and then passed. Each LateUpdate, while the
 * character is alive, it first scores tracked obstacles whose path distance has fallen behind the
 * character's current distance. It then casts a ray ahead to find new candidates. A hit is tracked
 * only if it has an ObstacleController that passes the filter, is not already listed, and has a
 * BusController whose speed is above zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class DodgeObstacleObjectiveCounter : ObjectiveCounter
{
    enum CheckProperty
    {
        Tag, Name, Layer
    }

    [SerializeField]
    CheckProperty m_propertyToCheck = CheckProperty.Name;
    [SerializeField]
    string m_checkString = string.Empty;
    [SerializeField]
    LayerMask m_checkLayers;
    [SerializeField]
    float m_checkDistance;

    List<ObstacleController> m_checkObstacles;

    /// <summary>
    /// An empty filter string accepts every object. Name is a case-insensitive substring match, Tag
    /// uses CompareTag, and Layer compares the layer's name exactly.
    /// </summary>
    protected bool CheckString(GameObject obj)
    {
        if (m_checkString == string.Empty)
        {
            return true;
        }
        switch (m_propertyToCheck)
        {
            case CheckProperty.Name:
                return obj.name.Contains(m_checkString, System.StringComparison.OrdinalIgnoreCase);
            case CheckProperty.Tag:
                return obj.CompareTag(m_checkString);
            case CheckProperty.Layer:
                return LayerMask.LayerToName(obj.layer) == m_checkString;

        }
        return false;
    }

    Vector3 m_localPoint1;
    Vector3 m_localPoint2;

    RaycastHit m_colliderHits;
    BusRushCharacter m_busCharacter;

    private void Start()
    {
        m_busCharacter = GameRules.current.character;
        m_localPoint1 = Vector3.up * m_busCharacter.motor.collider.radius;
        m_localPoint2 = Vector3.up * (m_busCharacter.motor.collider.radius + m_busCharacter.motor.collider.height);
        m_checkObstacles = new List<ObstacleController>();
    }

    private void LateUpdate()
    {
        if (m_busCharacter != null && !m_busCharacter.isDead)
        {
            // The loop runs backwards so RemoveAt does not shift unvisited items and skip one.
            for (int i = m_checkObstacles.Count - 1; i >= 0; i--)
            {
                // A tracked obstacle counts once its distance along the path is smaller than the
                // character's, meaning the character has moved past it.
                if (m_checkObstacles[i] != null && PathController.Instance.GetDistance(m_checkObstacles[i].transform.position) < m_busCharacter.currentDistance)
                {
                    AddOne();
                    m_checkObstacles.RemoveAt(i);
                }
            }

            // The ray starts one unit above the character's position, points along its forward
            // direction and stops at m_checkDistance within m_checkLayers.
            if (Physics.Raycast(m_busCharacter.transform.position + Vector3.up, m_busCharacter.transform.forward, out m_colliderHits, m_checkDistance, (int)m_checkLayers))
            {
                ObstacleController obstacle = m_colliderHits.collider.GetComponentInParent<ObstacleController>();
                if (obstacle != null && !m_checkObstacles.Contains(obstacle) && CheckString(obstacle.gameObject))
                {
                    BusController bus = obstacle.GetComponent<BusController>();
                    // Only buses with a speed above zero are tracked, so parked buses never add to
                    // the count.
                    if (bus != null && bus.speed > 0f)
                    {
                        m_checkObstacles.Add(obstacle);
                    }
                }
            }
        }
    }

    public override void AddQuantity(float value)
    {
        base.AddQuantity(value);
    }

    public override void AddQuantity(int value)
    {
        base.AddQuantity(value);
    }

    public override void SetQuantity(float value)
    {
        base.SetQuantity(value);
    }

    public override void SetQuantity(int value)
    {
        base.SetQuantity(value);
    }

    public override void AddOne()
    {
        base.AddOne();
    }

    public override void AddOne(Collectable c)
    {
        base.AddOne(c);
    }

    public override void AddOne(UnityEngine.Collision c)
    {
        base.AddOne(c);
    }

    public override void AddOne(UnityEngine.GameObject obj)
    {
        base.AddOne(obj);
    }
}
