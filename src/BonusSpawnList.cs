using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spawn list of a bonus stage (the skate park), instantiated by BonusSpawner: its streets and, in
/// order, the obstacle module that goes on each street laid. The stage's spawning is over once every
/// module has been handed out.
/// </summary>
public class BonusSpawnList : MonoBehaviour
{
    [SerializeField]
    private List<StreetController> m_streets;
    [SerializeField]
    private List<ObstacleModule> m_obstacles;

    private int m_nextObstacle;

    public bool FinishSpawn
    {
        get { return m_obstacles == null || m_nextObstacle >= m_obstacles.Count; }
    }

    /// <summary>
    /// Wraps the index round the street list, e.g. 4 with 3 streets gives the second.
    /// </summary>
    public StreetController GetStreetAtIndex(int index)
    {
        int count = m_streets.Count;
        return m_streets[((index % count) + count) % count];
    }

    /// <summary>
    /// The next module in order; null once the list is finished.
    /// </summary>
    public ObstacleModule GetNextObstacleBonus()
    {
        if (FinishSpawn)
        {
            return null;
        }
        return m_obstacles[m_nextObstacle++];
    }
}
