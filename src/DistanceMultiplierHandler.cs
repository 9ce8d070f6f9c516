/*
 * Temporarily sets the DistanceCounter's ratio to the value carried by a collected pickup, then
 * restores the ratio recorded in Initialize after m_distMultiplierTime. Each pickup cancels the
 * pending restore and schedules a new one, so the duration restarts rather than stacks.
 */
using UnityEngine;

public class DistanceMultiplierHandler : PowerupHandler
{
    private Coroutine m_resetMultiplierCoroutine;
    private DistanceCounter m_distanceCounter;
    private float m_distMultiplierTime = 10;
    private float m_initialDistanceRatio = 1;

    public void Initialize(float duration)
    {
        this.m_distMultiplierTime = duration;
        m_distanceCounter = GetComponent<DistanceCounter>();
        // Without a DistanceCounter on this object, the handler removes itself.
        if (m_distanceCounter == null)
        {
            Destroy(this);
        }
        else
        {
            // Recorded once here, this is the ratio that SetDefaultValue restores.
            m_initialDistanceRatio = m_distanceCounter.distanceRatio;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        collectableEventId = BusEvent.CollectableEvents.DistanceMultiplier;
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

    protected override void OnCollectableEvent(Collectable collectable)
    {
        DistanceMultiplier dm = collectable.GetComponent<DistanceMultiplier>();

        if (m_distanceCounter != null && dm != null)
        {
            m_distanceCounter.distanceRatio = dm.multiplierValue;
        }

        if (m_resetMultiplierCoroutine != null)
            StopCoroutine(m_resetMultiplierCoroutine);

        // The returned coroutine is kept so the next pickup can stop it before scheduling a new
        // one.
        m_resetMultiplierCoroutine = this.WaitAndCall(SetDefaultValue, m_distMultiplierTime, false);
        Destroy(collectable.gameObject);

        base.OnCollectableEvent(collectable);
    }

    void SetDefaultValue()
    {
        m_distanceCounter.distanceRatio = m_initialDistanceRatio;
        m_resetMultiplierCoroutine = null;
    }
}
