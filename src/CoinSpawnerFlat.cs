/*
 * Walks the inherited list of CoinPathNode entries from the obstacle module's position and drops a
 * coin every m_coinDistance along the path. Each node covers its own distance, has a target lane
 * offset, and blends its height from startHeight to endHeight. Between nodes, the lane either
 * snaps (hardX) or eases toward the new lane by a step set by lane-switch speed against forward
 * speed. The spawner object destroys itself when the walk ends, or at once if there is nothing to
 * spawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinSpawnerFlat : CoinSpawnerFlatBase
{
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
            // x of the velocity is the lane-switch speed and z is the forward speed. They are
            // combined below to size each lane-easing step.
            velocity.x = character.laneSwitchVelocity;
            while (true)
            {
                velocity.z = 0;
                if(distanceSpeedMultiplier != null)
                {
                    // velocity.z stays 0 without a DistanceSpeedMultiplier.
                    distanceSpeedMultiplier.GetSpeedMultiplier(ref velocity.z);
                }

                var forward = velocity.normalized;
                if(x != m_pathPositions[currIndex].lanePos )
                {
                    if(!m_pathPositions[currIndex].hardX)
                    {
                        // The step is spacing·forward.z·forward.x. For velocity (3, 0, 4), forward
                        // is (0.6, 0, 0.8), so 2·0.8·0.6 = 0.96 per coin.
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
                Vector3 point = PathController.Instance.GetPosition(startZ + currDistance, x + obsC.modulePosition.x);
                // The height is written as an absolute y and blended across the current node by
                // how far into it this coin sits.
                point.y = Mathf.Lerp(m_pathPositions[currIndex].startHeight, m_pathPositions[currIndex].endHeight, currNodeDistance / m_pathPositions[currIndex].distance);

                GameObject newCoin = m_spawnerManager.getCoinToSpawn(point, m_coinParent);
                newCoin.transform.forward = PathController.Instance.GetDirection(startZ + currDistance);

                // Makes sure the parent that receives the pooled coins carries
                // UnparentPoolObjectOnDestroy.
                m_coinParent.GetOrAddComponent<UnparentPoolObjectOnDestroy>();

                // Update for next coin
                currDistance += m_coinDistance;
                currNodeDistance += m_coinDistance;
                // For nodes of 10 and 6 with spacing 2, coins go at 0–8 on the first node and
                // 10–14 on the second. After the coin at 14 the distance reaches 16, which is the
                // last node's end, so the loop breaks with 8 coins.
                if (currDistance >= accumDistance)
                {
                    if (currIndex < m_pathPositions.Count - 1)
                    {
                        // Snaps x to the finished node's lane so that easing toward the next lane
                        // starts from there.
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
