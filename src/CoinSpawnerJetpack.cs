/*
 * Lays a coin trail ahead of the character for the length of a jetpack ride, ending in a random
 * pickup. Awake listens for the Jetpack collectable event. Once this object's own
 * AttachableCollectable is grabbed, it swaps to listening for JetpackEquipped. That event triggers
 * SpawnCoins, which estimates the ride distance, builds random lane segments and starts the
 * coroutine. JetpackOver destroys the object shortly afterwards if it was grabbed. The coroutine
 * spaces coins by the character's live velocity and stops early if forward speed is zero.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using BR;

public class CoinSpawnerJetpack : MonoBehaviour
{
    /// <summary>
    /// Built fresh by SpawnCoins for each ride, not set in the inspector.
    /// </summary>
    private List<CoinPathNode> m_pathPositions;

	[SerializeField]
	private RandomGameObjectGetter m_randomPickups;
	[SerializeField]
	private int m_maxPickupCount;

    private AttachableCollectable m_attachableCollectable;
    private bool m_grabbed;
    private Vector3 m_velocity;
    private CoinSpawnerManager m_spawnerManager;
    /// <summary>
    /// Nominal spacing. The coroutine scales the along-path step by forward.z.
    /// </summary>
    private float m_coinDistance = 8;
    [SerializeField]
    private float m_distanceOffset = 100;
    [SerializeField]
    private float m_minSegmentDistance = 50;
    [SerializeField]
    private float m_maxSegmentDistance = 150;

    private void Awake()
    {
        m_attachableCollectable = GetComponent<AttachableCollectable>();
        // Until a grab happens, only these two events are handled.
        Messenger.AddListener<Collectable>(BusEvent.CollectableEvents.Jetpack, OnJetpackGrab);
        Messenger.AddListener(BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
        m_spawnerManager = CoinSpawnerManager.Instance;
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<Collectable>(BusEvent.CollectableEvents.Jetpack, OnJetpackGrab);
        Messenger.RemoveListener(BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
        Messenger.RemoveListener(BusEvent.PowerUpEvents.JetpackEquipped, OnJetpackStart);
    }

    private void OnJetpackOver()
    {
        if (m_grabbed)
        {
            // Destruction is delayed 0.2 s.
            Destroy(gameObject, 0.2f);
        }
    }

    private void OnJetpackStart()
    {
        SpawnCoins();
    }

    private void OnJetpackGrab(Collectable c)
    {
        // Ignores jetpacks other than this one and repeats of the grab. Only the first matching
        // grab switches the listeners over.
        if (!m_grabbed && c == m_attachableCollectable)
        {
            m_grabbed = true;
            Messenger.RemoveListener<Collectable>(BusEvent.CollectableEvents.Jetpack, OnJetpackGrab);
            Messenger.AddListener(BusEvent.PowerUpEvents.JetpackEquipped, OnJetpackStart);
        }
    }

    /// <summary>
    /// Estimates distance by stepping the character's currentDistance forward by
    /// currentSpeed·fixedDeltaTime until jetpackBaseTime has passed. It then puts currentDistance
    /// back as it was. For example, speed 20 over 3 s gives about 60.
    /// </summary>
    private float GetJetpackDistance()
    {
        var gameRules = GameRules.current;
        var character = gameRules.character;
        var currentTime = character.GetComponent<JetpackHandler>().jetpackBaseTime;

        float time = 0;
        float dist = 0;
        float prevDist = character.currentDistance;
        var currentSpeed = character.currentSpeed;
        var getter = character.SpeedGetter;
        while (time < currentTime)
        {         
            character.currentDistance += character.currentSpeed * Time.fixedDeltaTime;
            time += Time.fixedDeltaTime;
        }
        dist = character.currentDistance - prevDist;
        // Restores the real value so the simulation leaves the character's progress unchanged.
        character.currentDistance = prevDist;
        return dist;
    }

    public void SpawnCoins()
    {
        GameRules gameRules = GameRules.current;
        float height = 0;
        // Only Endless and Mission rules supply a jetpack height. Any other rules leave the trail
        // at height 0.
        if (gameRules is BR.EndlessGameRules)
            height = (gameRules as BR.EndlessGameRules).jetpackHeight;
        else if (gameRules is BR.MissionGameRules)
            height = (gameRules as BR.MissionGameRules).jetpackHeight;

        m_pathPositions = new List<CoinPathNode>();
        float accDist = m_distanceOffset;
        float jetpackDist = GetJetpackDistance();
        int lane = 0;
        // If jetpackDist is not above m_distanceOffset, no nodes are made and the coroutine spawns
        // nothing.
        while (accDist < jetpackDist)
        {
            CoinPathNode node = new CoinPathNode();
            // The last segment is cut to fit. For example, with jetpackDist 400 and segments 120
            // and 150 from 100, the third is min(random, 30) = 30.
            node.distance = Mathf.Min(Random.Range(m_minSegmentDistance, m_maxSegmentDistance), jetpackDist - accDist);
            node.startHeight = height;
            node.endHeight = height;
            // Random walk over lanes −1, 0 and 1. Stepping past either edge resets to the centre
            // lane, and lanePos becomes −3, 0 or 3.
            lane += Random.value > 0.5f ? -1 : 1;
            if (lane > 1 || lane < -1)
            {
                lane = 0;
            }
            node.lanePos = lane * 3;
            accDist += node.distance;
            m_pathPositions.Add(node);
        }

        transform.parent = null;

        StartCoroutine(SpawnCoinsCoroutine());
    }

    private IEnumerator SpawnCoinsCoroutine()
    {
        if (m_pathPositions != null && m_pathPositions.Count > 0 && m_coinDistance > 0)
        {
            transform.parent = null;
            // Coins are parented to this transform, so this object carries
            // UnparentPoolObjectOnDestroy itself.
            gameObject.AddComponent<UnparentPoolObjectOnDestroy>();

            var str = PathController.GetStreetAt(transform.position);
            if (str == null)
            {
                str = PathController.GetStreetAt(transform.position);
            }

            // Distance along the path is taken from the object's own position rather than from a
            // module.
            float startZ = PathController.Instance.GetDistance(transform.position) + m_distanceOffset;

            int currIndex = 0;
            float currDistance = 0;
            float accumDistance = m_pathPositions[currIndex].distance;
            float currNodeDistance = 0f;
            float x = m_pathPositions[currIndex].lanePos;

            var character = GameRules.current.character;
            m_velocity.x = character.laneSwitchVelocity;
            while (true)
            {
                // Uses the motor's live forward speed for each coin. The trail stops if that speed
                // is exactly 0.
                m_velocity.z = character.motor.velocity.z;
                if (m_velocity.z.Equals(0f))
                {
                    break;
                }
                var forward = m_velocity.normalized;
                if (x != m_pathPositions[currIndex].lanePos)
                {
                    if (!m_pathPositions[currIndex].hardX)
                    {
                        x = Mathf.MoveTowards(x, m_pathPositions[currIndex].lanePos, m_coinDistance * forward.z * forward.x);
                    }
                    else
                    {
                        x = m_pathPositions[currIndex].lanePos;
                    }
                }

                // Wait for path extension if necessary
                while (startZ + currDistance > PathController.Instance.maxLength)
                {
                    yield return null;
                }

                // Place coin
                Vector3 point = PathController.Instance.GetPosition(startZ + currDistance, x, false, true);
                // Height is the jetpack height stored in the nodes, written as an absolute y.
                point.y = Mathf.Lerp(m_pathPositions[currIndex].startHeight, m_pathPositions[currIndex].endHeight, currNodeDistance / m_pathPositions[currIndex].distance);

                // The path advances by spacing·forward.z while the node counter advances by the
                // full spacing. For velocity (3, 0, 4) that is 6.4 along the path against 8 in the
                // node.
                currDistance += m_coinDistance * forward.z;
                currNodeDistance += m_coinDistance;

                GameObject newCoin;
                // Both counters are advanced before the choice, so this tests whether the coin
                // just placed is the last one. That point gets a random pickup, or a coin if the
                // getter returns nothing.
                if (currDistance >= accumDistance && currIndex >= m_pathPositions.Count - 1)
                {
                    newCoin = m_randomPickups.GetElement();

                    if (newCoin != null)
                    {
                        // The pickup is a plain unparented instantiate, not a pooled element.
                        newCoin = GameObject.Instantiate(newCoin, point, Quaternion.identity);
                    }
                    else
                    {
                        newCoin = m_spawnerManager.getCoinToSpawn(point, transform, true);
                    }
                }
                else
                {
                    newCoin = m_spawnerManager.getCoinToSpawn(point, transform, true);
                }
                newCoin.transform.forward = PathController.Instance.GetDirection(startZ + currDistance);

                // Update for next coin
                if (currDistance >= accumDistance)
                {
                    if (currIndex < m_pathPositions.Count - 1)
                    {
                        x = m_pathPositions[currIndex].lanePos;
                        ++currIndex;
                        accumDistance += m_pathPositions[currIndex].distance;
                        currNodeDistance = 0f;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
    }
}
