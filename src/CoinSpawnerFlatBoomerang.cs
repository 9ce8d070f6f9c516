/*
 * Follows the same node walk as CoinSpawnerFlat but reveals coins one at a time, waiting SpawnTime
 * seconds after each. Coins come from the manager's obstacle-coin prefab, so the premium-coin roll
 * is never used. Placement uses the module's x, and the node heights are added on top of the
 * module's y. The spawner destroys itself when the walk ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinSpawnerFlatBoomerang : CoinSpawnerFlatBase
{
    [SerializeField]
    private float m_spawnTime;

    /// <summary>
    /// Lets code change the delay between coins.
    /// </summary>
    public float SpawnTime { get { return m_spawnTime;} set { m_spawnTime = value;} }

    protected override IEnumerator SpawnCoinsCoroutine()
    {
        if (m_pathPositions != null && m_pathPositions.Count > 0 && m_coinDistance > 0)
        {
            var str = PathController.GetStreetAt(transform.position);
            var obsC = GetComponent<ObstacleController>();
            float startZ = PathController.Instance.GetGlobalDistance(str, obsC.modulePosition.z);

            int currIndex = 0;
            float currDistance = 0;
            float accumDistance = m_pathPositions[currIndex].distance;
            float currNodeDistance = 0f;
            float x = m_pathPositions[currIndex].lanePos;

            var character = GameRules.current.character;
            var distanceSpeedMultiplier = character.GetComponent<DistanceSpeedMultiplier>();
            velocity.x = character.laneSwitchVelocity;
            while (true)
            {
                velocity.z = 0;
                if(distanceSpeedMultiplier != null)
                {
                    distanceSpeedMultiplier.GetSpeedMultiplier(ref velocity.z);
                }

                var forward = velocity.normalized;
                if(x != m_pathPositions[currIndex].lanePos )
                {
                    if(!m_pathPositions[currIndex].hardX)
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
                Vector3 point = PathController.Instance.GetPosition(startZ + currDistance, obsC.modulePosition.x);
                // Unlike CoinSpawnerFlat, the node height is added to the module's y. For example,
                // module y 1 with heights 0→2 halfway through a node gives y 2.
                point.y = obsC.modulePosition.y + Mathf.Lerp(m_pathPositions[currIndex].startHeight, m_pathPositions[currIndex].endHeight, currNodeDistance / m_pathPositions[currIndex].distance);
                // Coins come from the fixed obstacle prefab, with no premium roll.
                GameObject newCoin = m_spawnerManager.GetCoinForObstacles(point, m_coinParent);
                newCoin.transform.forward = PathController.Instance.GetDirection(startZ + currDistance);

                m_coinParent.GetOrAddComponent<UnparentPoolObjectOnDestroy>();
                // Waits after every coin, including the last one before Destroy. With spacing 2
                // and SpawnTime 0.1, a path 20 long gives 10 coins and takes about 1 s.
                yield return new WaitForSeconds(SpawnTime);

                // Update for next coin
                currDistance += m_coinDistance;
                currNodeDistance += m_coinDistance;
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

        Destroy(gameObject);
    }
}
