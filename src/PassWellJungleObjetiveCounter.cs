/*
 * Filters only the spawned module's "Streets" child; modules lacking it add nothing.
 */
using UnityEngine;

public class PassWellJungleObjetiveCounter : PassObstacleObjetiveCounter
{
    protected override void ObstacleSpawnedEvent(ObstacleModule obstacle)
    {
        UpdateObstacles(obstacle.transform.Find("Streets"));
    }
}
