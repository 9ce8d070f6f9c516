/*
 * Picks which power-up to spawn with a weighted random draw among the types that are switched on.
 * PowerUpChance keeps an on/off flag and a weight for each type, set in the inspector or through
 * SetActiveSpawnPowerUp. GetPowerUpType reads them to make the pick. PowerUpChanceExtra copies
 * another instance's flags and adds that instance's weights to its own, so SetPowerUpChange must
 * run before a draw for the combined weights to apply.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PowerUpChance
{
    /// <summary>
    /// A flag decides whether its type can be drawn at all, and each paired float is a relative
    /// weight that defaults to 1.
    /// </summary>
    [SerializeField] bool m_board;
    [SerializeField] bool m_magnet;
    [SerializeField] bool m_boots;
    [SerializeField] bool m_jetpack;
    [SerializeField] bool m_coinMultiplier;
    [SerializeField] bool m_distanceMultiplier;
    [SerializeField] float m_boardChance = 1;
    [SerializeField] float m_magnetChance = 1;
    [SerializeField] float m_bootsChance = 1;
    [SerializeField] float m_jetpackChance = 1;
    [SerializeField] float m_coinMultiplierChance = 1;
    [SerializeField] float m_distanceMultiplierChance = 1;

    internal virtual bool board { get { return m_board; } set { m_board = value; } }
    internal virtual float boardChance { get { return m_boardChance; } }
    internal virtual bool magnet { get { return m_magnet; } set { m_magnet = value; } }
    internal virtual float magnetChance { get { return m_magnetChance; } }
    internal virtual bool boots { get { return m_boots; } set { m_boots = value; } }
    internal virtual float bootsChance { get { return m_bootsChance; } }
    internal virtual bool jetpack { get { return m_jetpack; } set { m_jetpack = value; } }
    internal virtual float jetpackChance { get { return m_jetpackChance; } }
    internal virtual bool coinMultiplier { get { return m_coinMultiplier; } set { m_coinMultiplier = value; } }
    internal virtual float coinMultiplierChance { get { return m_coinMultiplierChance; } }
    internal virtual bool distanceMultiplier { get { return m_distanceMultiplier; } set { m_distanceMultiplier = value; } }
    internal virtual float distanceMultiplierChance { get { return m_distanceMultiplierChance; } }

    /// <summary>
    /// A chance of -1 means keep the current weight; any other value, including 0 or a negative,
    /// replaces it. A type not listed in the switch changes nothing.
    /// </summary>
    public void SetActiveSpawnPowerUp(PowerUpType powerUpType, bool isActive, float chance = -1)
    {
        switch (powerUpType)
        {
            case PowerUpType.Board:
                m_board = isActive;
                if (chance != -1)
                {
                    m_boardChance = chance;
                }
                
                break;
            case PowerUpType.Boots:
                m_boots = isActive;
                if (chance != -1)
                {
                    m_bootsChance = chance;
                }
                
                break;
            case PowerUpType.CoinMultiplier:
                m_coinMultiplier = isActive;
                if (chance != -1)
                {
                    m_coinMultiplierChance = chance;
                }
                
                break;
            case PowerUpType.DistanceMultiplier:
                m_distanceMultiplier = isActive;
                if (chance != -1)
                {
                    m_distanceMultiplierChance = chance;
                }
                
                break;
            case PowerUpType.Jetpack:
                m_jetpack = isActive;
                if (chance != -1)
                {
                    m_jetpackChance = chance;
                }
                
                break;
            case PowerUpType.Magnet:
                m_magnet = isActive;
                if (chance != -1)
                {
                    m_magnetChance = chance;
                }
                break;
        }
    }
    /// <summary>
    /// Builds a running total of the weights of the enabled types in a fixed order, then returns
    /// the first type whose total is at least a random draw scaled to the full sum. Example: with
    /// only board at 1 and jetpack at 3 enabled, the totals are [1, 4]; a draw of 0.5 scales to 2,
    /// which is past 1, so the result is Jetpack.
    /// </summary>
    public PowerUpType GetPowerUpType()
    {
        float totalChanceAdded = 0;

        List<float> chances = new List<float>();
        List<PowerUpType> powerups = new List<PowerUpType>();
        if (m_board)
        {
            // Weights are read through the virtual properties, so for a PowerUpChanceExtra the
            // summed weights apply here.
            chances.Add(totalChanceAdded += boardChance);
            powerups.Add(PowerUpType.Board);
        }
        if (m_magnet)
        {
            chances.Add(totalChanceAdded += magnetChance);
            powerups.Add(PowerUpType.Magnet);
        }
        if (m_boots)
        {
            chances.Add(totalChanceAdded += bootsChance);
            powerups.Add(PowerUpType.Boots);
        }
        if (m_jetpack)
        {
            chances.Add(totalChanceAdded += jetpackChance);
            powerups.Add(PowerUpType.Jetpack);
        }
        if (m_coinMultiplier)
        {
            chances.Add(totalChanceAdded += coinMultiplierChance);
            powerups.Add(PowerUpType.CoinMultiplier);
        }
        if (m_distanceMultiplier)
        {
            chances.Add(totalChanceAdded += distanceMultiplierChance);
            powerups.Add(PowerUpType.DistanceMultiplier);
        }


        // Random.value can be 1, which scales to exactly the total; the <= test still matches the
        // last entry.
        float powerUpQuota = Random.value * totalChanceAdded;
        int amount = chances.Count;
        for (int i = 0; i < amount; i ++)
        {
            if (powerUpQuota <= chances[i])
            {
                return powerups[i];
            }
        }

        // Reached when no type is enabled, because the lists are then empty.
        return PowerUpType.DistanceMultiplier;
    }
}

/// <summary>
/// Reports each weight as its own serialized weight plus the source instance's weight, so
/// GetPowerUpType favours types that are weighted in both.
/// </summary>
[System.Serializable]
public class PowerUpChanceExtra: PowerUpChance{

    /// <summary>
    /// Null until SetPowerUpChange runs; while it is null, each weight adds 1 instead.
    /// </summary>
    PowerUpChance m_powerUpChance;

    /// <summary>
    /// Only the flags are copied. Weights are read live through the stored reference, so later
    /// changes to the source's weights show up here, but later changes to its flags do not.
    /// </summary>
    public void SetPowerUpChange(PowerUpChance powerUpChange)
    {
        board = powerUpChange.board;
        boots = powerUpChange.boots;
        coinMultiplier = powerUpChange.coinMultiplier;
        distanceMultiplier = powerUpChange.distanceMultiplier;
        jetpack = powerUpChange.jetpack;
        magnet = powerUpChange.magnet;
        m_powerUpChance = powerUpChange;
    }

    /// <summary>
    /// Example: an own weight of 1 and a source weight of 2 give 3; with no source, the result is 1
    /// + 1 = 2.
    /// </summary>
    internal override float boardChance { get { return base.boardChance + (m_powerUpChance != null ? m_powerUpChance.boardChance : 1); } }
    internal override float bootsChance { get { return base.bootsChance + (m_powerUpChance != null ? m_powerUpChance.bootsChance : 1); } }
    internal override float coinMultiplierChance { get { return base.coinMultiplierChance + (m_powerUpChance != null ? m_powerUpChance.coinMultiplierChance : 1); } }
    internal override float distanceMultiplierChance { get { return base.distanceMultiplierChance + (m_powerUpChance != null ? m_powerUpChance.distanceMultiplierChance : 1); } }
    internal override float jetpackChance { get { return base.jetpackChance + (m_powerUpChance != null ? m_powerUpChance.jetpackChance : 1); } }
    internal override float magnetChance { get { return base.magnetChance + (m_powerUpChance != null ? m_powerUpChance.magnetChance : 1); } }
}
