/*
 * Holds the coin prefabs and hands out pooled coins, deciding for each one whether it is a premium
 * coin. Awake registers the singleton, reads tuning values from remote config, and picks the base
 * or enhanced set depending on whether the premiumCoinMultiplier purchase is owned. Premium coins
 * are scheduled in windows of currentSpawnEvery coins. At the start of each window, setPremiumCoin
 * rolls whether the window holds one premium coin and at which index. Every getCoinToSpawn call
 * advances the counter through IsPremiumCoin. Without the purchase, premium coins stop once
 * pickPremiumCoin has raised premiumCoinValue to the limit.
 */
using System;
using UnityEngine;
using BR.Store;
using AlbeTix;

public class CoinSpawnerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened manager becomes Instance.
    /// </summary>
    static private CoinSpawnerManager m_current;

    [SerializeField]
    GameObject coinPrefab;
    [SerializeField]
    GameObject premiumCoinPrefab;
    [SerializeField]
    private GameObject m_coinObstaclesPrefab;
    [SerializeField]
    GameObject jetpackCoinPrefab;
    [SerializeField]
    GameObject jetpackPremiumCoinPrefab;

	/// <summary>
	/// Count of premium coins taken through pickPremiumCoin. It is compared against
	/// premiumCoinLimit.
	/// </summary>
	protected float m_premiumCoinValue = 0;
    int premiumCoinLimit = 3;
    int premiumCoinBaseSpawnProbability = 25;
    int premiumCoinBaseSpawnEvery = 350;
    int premiumCoinEnhancedSpawnProbability = 100;
    int premiumCoinEnhancedSpawnEvery = 250;

    int currentSpawnProbability;
    int currentSpawnEvery;

    int premiumCoinCounter = 0;
    int premiumCoinToSpawn = 0;
    bool enhancedPack = false;

    public static CoinSpawnerManager Instance
    {
        get{ return m_current; }
        set{ m_current = value; }
    }

	public float premiumCoinValue
	{
		get{ return m_premiumCoinValue; }
		set{ m_premiumCoinValue = value; }
	}

    // Use this for initialization
    public void Awake()
    {
        m_current = this;
        premiumCoinBaseSpawnProbability = BxRemoteConfig.instance.GetIntProperty("coin_premium_spawn_chance", premiumCoinBaseSpawnProbability);
        premiumCoinBaseSpawnEvery = BxRemoteConfig.instance.GetIntProperty("coin_premium_spawn_every", premiumCoinBaseSpawnEvery);
        premiumCoinEnhancedSpawnProbability = BxRemoteConfig.instance.GetIntProperty("coin_premium_enhanced_spawn_chance", premiumCoinEnhancedSpawnProbability);
        premiumCoinEnhancedSpawnEvery = BxRemoteConfig.instance.GetIntProperty("coin_premium_enhanced_spawn_every", premiumCoinEnhancedSpawnEvery);
        premiumCoinLimit = BxRemoteConfig.instance.GetIntProperty("coin_premium_limit", premiumCoinLimit);
        // Read once. Buying the pack later does not change the values already chosen.
        enhancedPack = BusInventory.Instance.FindProductIAP("premiumCoinMultiplier").IsBought();
        setCurrentValues();
        // Rolls the first window while the counter is still 0.
        setPremiumCoin();
    }

    public bool IsPremiumCoin()
    {
        bool isPremium = false;
        // After the limit is reached the counter stops advancing, so the schedule freezes.
        if (premiumCoinValue >= premiumCoinLimit && enhancedPack == false)
        {
            return false;
        }
        // A target of −1 never matches, so that window has no premium coin.
        if (premiumCoinCounter == premiumCoinToSpawn)
        {
            isPremium = true;
        }
        premiumCoinCounter++;
        // Each window ends after currentSpawnEvery coins, and a new target is rolled.
        if (premiumCoinCounter >= currentSpawnEvery)
        {
            setPremiumCoin();
            premiumCoinCounter = 0;
        }
        return isPremium;
    }

    public GameObject getCoinToSpawn(Vector3 aPoint, Transform aParent, bool isJetpack = false)
    {
        GameObject newCoin;
        if (IsPremiumCoin())
        {
            if (isJetpack)
            {
                newCoin = GlobalPool.instance.GetElement(jetpackPremiumCoinPrefab, aPoint, Quaternion.identity, aParent);
            }
            else
            {
                newCoin = GlobalPool.instance.GetElement(premiumCoinPrefab, aPoint, Quaternion.identity, aParent);
            }
        }
        else
        {
            if (isJetpack)
            {
                newCoin = GlobalPool.instance.GetElement(jetpackCoinPrefab, aPoint, Quaternion.identity, aParent);
            }
            else
            {
                newCoin = GlobalPool.instance.GetElement(coinPrefab, aPoint, Quaternion.identity, aParent);
            }
        }
        return newCoin;
    }

    /// <summary>
    /// Always uses the obstacle prefab and never touches the premium counter.
    /// </summary>
    public GameObject GetCoinForObstacles(Vector3 point, Transform parent)
    {
        GameObject newCoin;
        newCoin = GlobalPool.instance.GetElement(m_coinObstaclesPrefab, point, Quaternion.identity, parent);
        return newCoin;
    }

    void setPremiumCoin()
    {
        float rand = UnityEngine.Random.value;
        // The probability is a percentage. With 25, a roll of 0.3 (30 > 25) gives no premium coin.
        // At 100, a premium coin is always scheduled.
        if (rand * 100 > currentSpawnProbability)
        {
            premiumCoinToSpawn = -1;
        }
        else
        {
            // Keeps the target in the middle half of the window. With 350, cantSpawnEvery is 87
            // and Range(87, 263) yields an index from 87 to 262, because the int upper bound is
            // excluded.
            int cantSpawnEvery = currentSpawnEvery / 4;
            premiumCoinToSpawn = UnityEngine.Random.Range(cantSpawnEvery, currentSpawnEvery - cantSpawnEvery);
        }

    }

    void setCurrentValues()
    {
        currentSpawnProbability = enhancedPack == false ? premiumCoinBaseSpawnProbability : premiumCoinEnhancedSpawnProbability;
        currentSpawnEvery = enhancedPack == false ? premiumCoinBaseSpawnEvery : premiumCoinEnhancedSpawnEvery;
    }

    protected virtual void OnDestroy()
    {
        // Clears the singleton only if it still points at this instance, so a newer manager is not
        // unset.
        if (m_current == this)
        {
            m_current = null;
        }
    }

	public void pickPremiumCoin()
	{
		m_premiumCoinValue++;
        // Besides the local count, adds one premiumCoin to the store inventory.
        BusInventory.Instance.AddCurrencyStock(CurrencyType.premiumCoin, 1);
	}
}
