using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A spawn script prefab (Resources "SpawnScripts/...", instantiated by EndlessSpawner): which street the
/// endless run lays next and which obstacle module goes on it. Entries are picked by chance, or walked in
/// list order (wrapping round) when m_inOrder is set, as a tutorial script does, among those that fit:
/// their conditions comply, their game mode flags hold the current mode (no flags: any mode), they suit the
/// jetpack state, a street is allowed after the last one (if none is, any street that fits otherwise is
/// taken), and an obstacle module fits the environment of the street it goes on.
/// </summary>
public class SpawnScript : MonoBehaviour
{
    [Serializable]
    public class StreetEntry
    {
        public StreetController street;
        public float chance = 1f;
        public SpawnScriptCondition[] conditions;
    }

    [Serializable]
    public class ObstacleEntry
    {
        public ObstacleModule obstacle;
        public float chance = 1f;
        public SpawnScriptCondition[] conditions;
    }

    [SerializeField]
    private List<StreetEntry> m_streets;
    [SerializeField]
    private List<ObstacleEntry> m_obstacles;
    [SerializeField]
    private bool m_inOrder;

    private int m_streetIndex;
    private int m_obstacleIndex;
    private int m_landingIndex;
    private bool m_jetpackMode;

    /// <summary>
    /// The street prefab handed out last; null before the first one.
    /// </summary>
    public StreetController lastStreet
    {
        get;
        private set;
    }

    public void SetJetpackMode(bool jetpackMode)
    {
        m_jetpackMode = jetpackMode;
    }

    public StreetController GetNextStreet()
    {
        StreetEntry entry = Pick(m_streets, ref m_streetIndex, e => FitsStreet(e) && Follows(e.street), e => e.chance);
        if (entry == null)
        {
            entry = Pick(m_streets, ref m_streetIndex, FitsStreet, e => e.chance);
        }
        if (entry != null)
        {
            lastStreet = entry.street;
        }
        return entry != null ? entry.street : null;
    }

    /// <summary>
    /// A module for the last street; null (an empty street) when none fits.
    /// </summary>
    public ObstacleModule GetNextObstacle()
    {
        ObstacleEntry entry = Pick(m_obstacles, ref m_obstacleIndex, e => FitsObstacle(e, false), e => e.chance);
        return entry != null ? entry.obstacle : null;
    }

    /// <summary>
    /// A module that is safe to land on after a jetpack flight or a revive (jetpack interaction
    /// OnlyJetpackLand or NormalAndJetpackLand); null (an empty street) when none fits.
    /// </summary>
    public ObstacleModule GetLandingObstacle()
    {
        ObstacleEntry entry = Pick(m_obstacles, ref m_landingIndex, e => FitsObstacle(e, true), e => e.chance);
        return entry != null ? entry.obstacle : null;
    }

    private bool FitsStreet(StreetEntry e)
    {
        if (e.street == null || !Complies(e.conditions) || !FitsMode(e.street.gameModeFlags))
        {
            return false;
        }
        switch (e.street.jetpackInteraction)
        {
            case JetpackInteraction.OnlyJetpackLand:
                return m_jetpackMode;
            case JetpackInteraction.DontSpawnWhileOnJetpack:
                return !m_jetpackMode;
            default:
                return true;
        }
    }

    private bool FitsObstacle(ObstacleEntry e, bool landing)
    {
        if (e.obstacle == null || !Complies(e.conditions) || !FitsMode(e.obstacle.gameModeFlags))
        {
            return false;
        }
        if (lastStreet != null && !Contains(e.obstacle.enviromentType, lastStreet.enviromentType))
        {
            return false;
        }
        JetpackInteraction interaction = e.obstacle.jetpackInteraction;
        if (landing)
        {
            return interaction == JetpackInteraction.OnlyJetpackLand || interaction == JetpackInteraction.NormalAndJetpackLand;
        }
        return interaction != JetpackInteraction.OnlyJetpackLand && !(m_jetpackMode && interaction == JetpackInteraction.DontSpawnWhileOnJetpack);
    }

    private bool Follows(StreetController street)
    {
        return lastStreet == null || Contains(lastStreet.allowedNextEnviromentTypes, street.enviromentType);
    }

    /// <summary>
    /// A missing mask places no restriction, as an empty one does in EnviromentType.
    /// </summary>
    private static bool Contains(EnviromentType mask, EnviromentType type)
    {
        return ReferenceEquals(mask, null) || ReferenceEquals(type, null) || mask.Contains(type);
    }

    private bool Complies(SpawnScriptCondition[] conditions)
    {
        if (conditions != null)
        {
            foreach (SpawnScriptCondition condition in conditions)
            {
                if (condition != null && !condition.ConditionComplies(this))
                {
                    return false;
                }
            }
        }
        return true;
    }

    private static bool FitsMode(GameModeFlags flags)
    {
        GameModeFlags current;
        switch (Configuration.currentGameMode)
        {
            case GameMode.Mission:
                current = GameModeFlags.Missions;
                break;
            case GameMode.Multiplayer:
                current = GameModeFlags.Multiplayer;
                break;
            default:
                current = GameModeFlags.Endless;
                break;
        }
        return flags == GameModeFlags.None || (flags & current) != 0;
    }

    /// <summary>
    /// In order: the first fitting entry from index on, wrapping round, and index moves past it. By chance:
    /// a roll over the summed chances of the fitting entries, e.g. chances 1, 3 and a roll of 2.5 pick the
    /// second; the last fitting entry takes what rounding leaves. Null when nothing fits.
    /// </summary>
    private T Pick<T>(List<T> entries, ref int index, Func<T, bool> fits, Func<T, float> chance) where T : class
    {
        if (entries == null || entries.Count == 0)
        {
            return null;
        }
        if (m_inOrder)
        {
            for (int n = 0; n < entries.Count; n++)
            {
                int i = (index + n) % entries.Count;
                if (entries[i] != null && fits(entries[i]))
                {
                    index = (i + 1) % entries.Count;
                    return entries[i];
                }
            }
            return null;
        }

        List<T> fitting = entries.FindAll(e => e != null && fits(e));
        float total = 0f;
        foreach (T e in fitting)
        {
            total += Mathf.Max(0f, chance(e));
        }
        float rnd = Random.value * total;
        float sum = 0f;
        for (int i = 0; i < fitting.Count; i++)
        {
            sum += Mathf.Max(0f, chance(fitting[i]));
            if (rnd < sum || i == fitting.Count - 1)
            {
                return fitting[i];
            }
        }
        return null;
    }
}
