/*
 * Turns coin pickups into score and plays particle effects on the character's chest. Premium coins
 * increment the premium count and notify the spawner. Ordinary coins add their value times
 * valueMultiplier. Initialize must run after Awake, because it uses the character's armature, and
 * it also subscribes to the coin event.
 */
using UnityEngine;

public class CoinHandler : CollectableHandler
{
    ParticleSystem m_coinGrabSparkles, m_coinGrabGlow, m_premiumCoinGrabGlow;
    GameRules m_currentRules;
    CoinSpawnerManager m_spawnerManager;

    float m_valueMultiplier = 1.0f;
    /// <summary>
    /// Scales the value of ordinary coins; CoinMultiplierHandler sets it while its power-up runs
    /// and resets it to 1 afterwards.
    /// </summary>
    public float valueMultiplier
    {
        get
        {
            return m_valueMultiplier;
        }
        set
        {
            m_valueMultiplier = value;
        }
    }

    public void Initialize()
    {
        m_currentRules = GameRules.current;
        m_spawnerManager = CoinSpawnerManager.Instance;
        m_valueMultiplier = 1.0f;
        collectableEventId = BusEvent.CollectableEvents.Coin;
        // Each effect is loaded from Resources, instantiated, parented to the chest bone at its
        // origin and stopped, so it shows only when a coin is taken.
        m_coinGrabGlow = (Instantiate(Resources.Load("Effects/CoinGrabGlow")) as GameObject).GetComponent<ParticleSystem>();
        m_coinGrabSparkles = (Instantiate(Resources.Load("Effects/CoinGrabSparkles")) as GameObject).GetComponent<ParticleSystem>();
        m_premiumCoinGrabGlow = (Instantiate(Resources.Load("Effects/PowerGetRubi")) as GameObject).GetComponent<ParticleSystem>();

        m_coinGrabGlow.transform.parent = m_character.armature.animator.GetBoneTransform(HumanBodyBones.Chest);
        m_coinGrabGlow.transform.localPosition = Vector3.zero;
        m_coinGrabGlow.Stop();

        m_coinGrabSparkles.transform.parent = m_character.armature.animator.GetBoneTransform(HumanBodyBones.Chest);
        m_coinGrabSparkles.transform.localPosition = Vector3.zero;
        m_coinGrabSparkles.Stop();

        m_premiumCoinGrabGlow.transform.parent = m_character.armature.animator.GetBoneTransform(HumanBodyBones.Chest);
        m_premiumCoinGrabGlow.transform.localPosition = Vector3.zero;
        m_premiumCoinGrabGlow.Stop();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnCollectableEvent(Collectable collectable)
    {
        Coin coin = collectable.GetComponent<Coin>();
        if (coin.isPremium)
        {
            m_currentRules.premiumCoin++;
            m_spawnerManager.pickPremiumCoin();
            m_premiumCoinGrabGlow.Play();
        }
        else
        {
            // For example, a coin of value 1 with a multiplier of 2 adds 2.
            m_currentRules.AddCoins((coin.value * m_valueMultiplier));
            m_coinGrabGlow.Emit(1);
        }

        // The integer overload of Random.Range excludes its upper bound, so this always emits 2
        // sparkles.
        m_coinGrabSparkles.Emit(Random.Range(2, 3));
        // The coin goes back to its pool by being deactivated rather than destroyed.
        collectable.GetComponent<PoolObject>().IsActive = false;
    }
}
