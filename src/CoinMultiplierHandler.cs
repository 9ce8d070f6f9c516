/*
 * Runs the coin multiplier power-up by setting CoinHandler.valueMultiplier from the collected
 * pickup and counting down a shared remaining time. Each pickup adds its duration to the remaining
 * time, capped at m_coinMultiplierMaxTime, and only one countdown coroutine runs. When the time
 * runs out, on a loss or through StopMultiplier, SetDefaultValue puts the multiplier back to 1 and
 * clears the state.
 */
using System.Collections;
using UnityEngine;

public class CoinMultiplierHandler : PowerupHandler, IPowerUp
{
    private Coroutine m_resetMultiplierCoroutine;
    private float m_coinMultiplierTime = 10;
    private float m_coinMultiplierMaxTime = 30;

    #region IPowerUp Implementation
    private bool m_isActive;
    private float m_remainingTime;

    public bool isActive
    {
        get { return m_isActive; }
    }
    public float time
    {
        get { return m_remainingTime; }
    }
    public CollectableType powerUpType
    {
        get { return CollectableType.CoinMultiplier; }
    }
    #endregion

    public void Initialize(float duration)
    {
        this.m_coinMultiplierTime = duration;
    }

    protected override void Awake()
    {
        base.Awake();
        collectableEventId = BusEvent.CollectableEvents.CoinMultiplier;
        Messenger.AddListener(BusEvent.GameStateEvents.Lose, OnLose);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener(BusEvent.GameStateEvents.Lose, OnLose);
    }

    void OnLose()
    {
        SetDefaultValue();
    }

    public void StopMultiplier()
    {
        SetDefaultValue();
    }

    protected override void OnCollectableEvent(Collectable collectable)
    {
        CoinMultiplier cm = collectable.GetComponent<CoinMultiplier>();

        // A new pickup replaces the current multiplier rather than stacking with it.
        m_character.gameObject.GetComponent<CoinHandler>().valueMultiplier = cm.multiplierValue;
        m_isActive = true;

        // Durations stack up to the cap: with 25 s left and a 10 s duration, 35 is clamped to 30.
        m_remainingTime = Mathf.Clamp(m_remainingTime + m_coinMultiplierTime, -1f, m_coinMultiplierMaxTime);
        if (m_resetMultiplierCoroutine == null)
        {
            m_resetMultiplierCoroutine = StartCoroutine(WaitAndSetDefaultValue());
        }

        // The UI receives the per-pickup duration, not the stacked remaining time.
        Messenger.Broadcast<CollectableType, float>(BusEvent.CollectableEvents.CollectableTimerSet, CollectableType.CoinMultiplier, m_coinMultiplierTime);

        Destroy(collectable.gameObject);

        base.OnCollectableEvent(collectable);
    }

    IEnumerator WaitAndSetDefaultValue()
    {
        while (m_remainingTime > 0.0f)
        {
            m_remainingTime -= Time.deltaTime;
            yield return null;
        }
        SetDefaultValue();
    }

    void SetDefaultValue()
    {
        m_character.GetComponent<CoinHandler>().valueMultiplier = 1.0f;
        m_isActive = false;
        // When reached from the countdown itself, this stops the coroutine that is already
        // finishing; clearing the field afterwards lets the next pickup start a new one.
        if (m_resetMultiplierCoroutine != null)
            StopCoroutine(m_resetMultiplierCoroutine);
        m_remainingTime = 0;
        m_resetMultiplierCoroutine = null;
    }
}
