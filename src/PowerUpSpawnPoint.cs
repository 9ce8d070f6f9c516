/*
 * On start, picks a power-up type from this point's weighted settings, raised by the current
 * offline rules' extra chances if there are any, and places that power-up's prefab here as a
 * child.
 */
using BR;
using UnityEngine;

public class PowerUpSpawnPoint : MonoBehaviour
{
    [SerializeField] private PowerUpProbability m_PowerUpProbability;

    private void Start()
    {
        OfflineGameRules rules = OfflineGameRules.current;
        PowerUpProbability newPowerUpProbability = null;
        if (rules != null)
        {
            if ((newPowerUpProbability = rules.GetPowerUpChanceExtra()) != null)
            {
                SetExtra(m_PowerUpProbability, newPowerUpProbability);
            }
        }
        InstancePowerUp(m_PowerUpProbability.GetPowerUpType());

    }

    /// <summary>
    /// Adds extra probability only for types active in both lists; types missing from the base list
    /// are ignored. The base settings are modified in place.
    /// </summary>
    public void SetExtra(PowerUpProbability powerupProbability, PowerUpProbability powerUpProbabilityExtra)
    {
        for (int i = 0; i < powerUpProbabilityExtra.probabitySetting.Count; i++)
        {
            PowerUpProbability.PowerUpSetting extra = powerUpProbabilityExtra.probabitySetting[i];
            PowerUpProbability.PowerUpSetting setting = powerupProbability.probabitySetting.Find(x => x.powerUpType == extra.powerUpType);
            if(setting != null && setting.active && extra.active)
            {
                setting.probability += extra.probability;
            }
        }
    }

    private void InstancePowerUp(PowerUpType type)
    {
        // Nothing is spawned if the prefab list has no power-up for the type.
        PowerUp powerUpPrefab = GameRules.current.prefabList.GetPowerUp(type);
        if (powerUpPrefab != null)
        {
            PowerUp powerUp = Instantiate(powerUpPrefab, transform.position, transform.rotation);
            powerUp.transform.SetParent(transform,true);
        }
    }

    /// <summary>
    /// Passes a weight of 1, which applies only when the type is not listed yet.
    /// </summary>
    public void SetActiveSpawnPowerUp(PowerUpType powerUpType, bool isActive)
    {
        m_PowerUpProbability.SetActiveSpawnPowerUp(powerUpType, isActive, 1f);
    }
}
