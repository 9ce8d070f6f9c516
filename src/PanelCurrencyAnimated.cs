/*
 * Pops up a counter when a currency's stock changes: it plays a show clip, waits, counts the
 * linked CurrencyCounterAnimated to the new stock over m_timeToSum seconds, waits again and plays
 * a hide clip. m_isShowing keeps to one run at a time. Messages that arrive during a run only
 * refresh m_currentStock, and the count uses whatever value is latest when it starts.
 */
using BR.Store;
using UnityEngine;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.EventSystems;

public class PanelCurrencyAnimated : UIBehaviour
{
    [SerializeField]
    private CurrencyType m_currencyType;
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private string m_showName;
    [SerializeField]
    private string m_hideName;

    [SerializeField]
    private CurrencyCounterAnimated m_currencyCounterAnimated;

    private float m_currentStock;
    private bool m_isShowing;
    [SerializeField]
    private float m_timeBeforeToSum = 1;
    [SerializeField]
    private float m_timeToSum = 1;
    [SerializeField]
    private float m_timeAfterToSum = 1;

    protected override void Start()
    {
        base.Start();
        // The listener stays subscribed from Start to OnDestroy, so messages also arrive while the
        // object is inactive; UpdateCurrency filters them with activeSelf.
        Messenger.AddListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Deactivating the object stops its coroutines, which would leave m_isShowing set; this
        // jumps the hide clip to its last frame and clears the flag.
        if (m_isShowing)
        {
            m_animation.Play(m_hideName);
            m_animation[m_hideName].normalizedTime = 1;
            m_isShowing = false;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
    }

    private void UpdateCurrency(BusCurrency c)
    {
        if (gameObject.activeSelf && c.type == m_currencyType)
        {
            m_currentStock = c.stock;
            if (!m_isShowing)
            {
                m_isShowing = true;
                // The counter's duration is set before each run, so the count takes m_timeToSum
                // seconds.
                m_currencyCounterAnimated.timeSum = m_timeToSum;
                StartCoroutine(ShowCurrency());
            }
        }
    }

    private IEnumerator ShowCurrency()
    {
        yield return StartCoroutine(m_animation.Play(m_showName, false, null));
        // A zero wait is skipped entirely instead of yielding a zero-second WaitForSeconds.
        if (m_timeBeforeToSum != 0)
        {
            yield return new WaitForSeconds(m_timeBeforeToSum);
        }
        yield return m_currencyCounterAnimated.PlayAnimation((int) m_currentStock);
        if (m_timeAfterToSum != 0)
        {
            yield return new WaitForSeconds(m_timeAfterToSum);
        }
        yield return StartCoroutine(m_animation.Play(m_hideName, false, null));
        m_isShowing = false;
    }
}
