/*
 * Adds to an objective only inside a window opened by StartCounting and closed by StopCounting. It
 * still records the latest reported total while the window is closed. Because of that,
 * UpdateQuantity can add just the change since the last report instead of a running total.
 * Entering a bonus closes the window, and leaving one does not reopen it, so a caller must start
 * counting again.
 */
using UnityEngine;

public class ConditionalObjectiveCounter : ObjectiveCounter
{
	protected bool m_isCounting;
	protected float m_lastQuantityTotal;

	protected override void Awake()
	{
		base.Awake();
		m_isCounting = false;
		m_lastQuantityTotal = 0f;
	}

	public virtual void StartCounting()
	{
		if (_DisableCounter)
			return;

		m_isCounting = true;
	}

	public virtual void StopCounting()
	{
		if (_DisableCounter)
			return;

		m_isCounting = false;
	}

    protected override void OnEnterBonus()
    {
        base.OnEnterBonus();

        // Exiting the bonus only clears the disable flag, so counting stays off until
        // StartCounting is called again.
        m_isCounting = false;
    }

    protected override void OnExitBonus()
    {
        base.OnExitBonus();
    }

    public virtual void StartCountingCollectable(Collectable c)
    {
        if (_DisableCounter)
            return;

        StartCounting();
    }

    public virtual void StopCountingCollectable(Collectable c)
    {
        if (_DisableCounter)
            return;

        StopCounting();
    }

	public override void AddQuantity(float value)
	{
		if (_DisableCounter)
			return;

		if (m_isCounting)
		{
			base.AddQuantity(value);
		}
		// The total is tracked even when not counting, so a later UpdateQuantity measures from the
		// latest report.
		m_lastQuantityTotal += value;
	}

	public override void SetQuantity(float value)
	{
		if (_DisableCounter)
			return;

		if (m_isCounting)
		{
			base.SetQuantity(value);
		}
		m_lastQuantityTotal = value;
	}

	public virtual void UpdateQuantity(float value)
	{
		if (_DisableCounter)
			return;

		if (m_isCounting)
		{
			// Only the change is added. Example: the last total was 5 and UpdateQuantity(8)
			// arrives while counting, so 3 is added and the stored total becomes 8.
			base.AddQuantity(value - m_lastQuantityTotal);
		}
		m_lastQuantityTotal = value;
	}

	public override void AddQuantity(int value)
	{
		// The int and AddOne overloads route through the float AddQuantity, so the counting gate
		// applies to all of them.
		AddQuantity((float)value);
	}

	public override void SetQuantity(int value)
	{
		SetQuantity((float)value);
	}

	public override void AddOne()
	{
		AddQuantity(1);
	}

	public override void AddOne(Collectable c)
	{
		AddQuantity(1);
	}

	public override void AddOne(UnityEngine.Collision c)
	{
		AddQuantity(1);
	}
}
