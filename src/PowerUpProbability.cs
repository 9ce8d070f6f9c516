/*
 * Holds a serializable list of per-type power-up settings and picks a type at random, weighted by
 * the probabilities of the active entries. Add and SetActiveSpawnPowerUp append entries only for
 * types not yet listed, so the first entry for a type is kept.
 */
using System;
using System.Collections.Generic;
using BR;
using UnityEngine;

[Serializable]
public class PowerUpProbability
{
    [SerializeField] private List<PowerUpSetting> m_ProbabitySetting = new List<PowerUpSetting>();

    public List<PowerUpSetting> probabitySetting
    {
        get { return m_ProbabitySetting; }
    }

    /// <summary>
    /// New entries keep active false, so they take no part in picking until activated.
    /// </summary>
    public void Add(PowerUpType powerUpType, float probability)
    {
        if (probabitySetting.Find(x => x.powerUpType == powerUpType) == null)
        {
            m_ProbabitySetting.Add(new PowerUpSetting() { probability = probability, powerUpType = powerUpType });
        }
    }


    /// <summary>
    /// An existing entry for the type is left unchanged, including its active flag.
    /// </summary>
    public void SetActiveSpawnPowerUp(PowerUpType powerUpType, bool isActive, float chance = -1f)
    {
        if (!m_ProbabitySetting.Exists(x => x.powerUpType == powerUpType))
        {
            m_ProbabitySetting.Add(new PowerUpSetting() { powerUpType = powerUpType, active = isActive, probability = chance});
        }
    }

    public bool HasElements()
    {
        return m_ProbabitySetting.Count > 0;
    }

    /// <summary>
    /// Picks a random active power up type, weighted by probability
    /// </summary>
    /// <returns></returns>
    public PowerUpType GetPowerUpType()
    {
        // Builds cumulative bounds over the active entries. For example, active A with weight 1
        // and B with weight 3 give bounds 1 and 4; a draw in [0, 4] up to 1 picks A (25%), and
        // otherwise B.
        List<PowerUpSetting> activeSettings = new List<PowerUpSetting>();
        List<float> chanceRanged = new List<float>();
        float currentChance = 0;
        for (int i = 0; i < m_ProbabitySetting.Count; i++)
        {
            PowerUpSetting setting = m_ProbabitySetting[i];
            if (setting.active)
            {
                activeSettings.Add(setting);
                chanceRanged.Add(currentChance += setting.probability);
            }
        }
        float rand = UnityEngine.Random.value * currentChance;
        for (int i = 0; i < activeSettings.Count; i++)
        {
            if (rand <= chanceRanged[i])
            {
                return activeSettings[i].powerUpType;
            }
        }

        // Reached when no entry is active.
        return PowerUpType.DistanceMultiplier;
    }

    [Serializable]
    public class PowerUpSetting
    {
        [SerializeField] public PowerUpType powerUpType;
        [SerializeField] public bool active = false;
        [SerializeField] public float probability = 1f;
    }
}
