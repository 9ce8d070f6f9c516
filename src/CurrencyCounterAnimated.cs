/*
 * Extends CurrencyCounter so that a stock change counts the text up or down over m_timeSum seconds
 * instead of jumping, and optionally plays a named clip as the count starts. With m_autoUpdate
 * off, stock messages are ignored entirely, and a caller drives the count with PlayAnimation(int),
 * as PanelCurrencyAnimated does.
 */
using BR;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Text))]
public class CurrencyCounterAnimated : CurrencyCounter
{
    [SerializeField]
    private Animation anim;
    [SerializeField]
    private string m_animName;
    [SerializeField]
    private float m_timeSum = 1;

    [SerializeField]
    private bool m_autoUpdate = true;

    public float timeSum
    {
        get { return m_timeSum; }
        set
        {
            m_timeSum = value;
        }
    }

    protected override void UpdateCurrency(BR.Store.BusCurrency c)
    {
        if(m_autoUpdate)
        {
            // The old value is kept before base.UpdateCurrency overwrites stock, so the count runs
            // from it to the new value.
            int lastStock = stock;
            base.UpdateCurrency(c);

            if (currencyType == c.type)
            {
                if (lastStock != stock)
                {
                    if(anim != null)
                        anim.Play(m_animName);
                    PlayAnimation(lastStock, stock);
                }
            }
        }
    }

    public Coroutine PlayAnimation(int currentStock)
    {
        // stock is set to the target before counting, so later stock messages compare against the
        // new value.
        int lastStock = stock;
        stock = currentStock;
        return PlayAnimation(lastStock, currentStock);
    }

    public Coroutine PlayAnimation(int laststock, int currentStock)
    {
        return StartCoroutine(SumCurrencyCounterCoroutine(laststock, currentStock));
    }

    /// <summary>
    /// Interpolates with scaled delta time, so it pauses while the time scale is 0; from 100 to 200
    /// with m_timeSum 1, the text shows 125 after 0.25 s. The loop ends on the frame in which
    /// percentage is clamped to exactly 1.
    /// </summary>
    IEnumerator SumCurrencyCounterCoroutine(int laststock, int currentStock)
    {
        float elapsed = 0;
        float percentage = 0;
        while(percentage != 1)
        {
            elapsed += Time.deltaTime;
            percentage = elapsed / m_timeSum;
            if (percentage > 1)
                percentage = 1;
            text.text = Mathf.Lerp(laststock, currentStock, percentage).ToString("N0");
            yield return null;
        }
    }
}
