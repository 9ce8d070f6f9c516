/*
 * The base objective counter, which keeps a float quantity and calls an optional callback after
 * each change. It subscribes to bonus enter and exit events in Awake and unsubscribes in
 * OnDestroy. While a bonus is active, AddQuantity and SetQuantity ignore input. The int and AddOne
 * overloads all funnel into the float AddQuantity or SetQuantity, so subclasses can override those
 * two and intercept every update.
 */
using UnityEngine;
using System;

public class ObjectiveCounter : MonoBehaviour
{
	[SerializeField]
	protected string m_description;
	[SerializeField]
	protected float m_currentQuantity;

	/// <summary>
	/// Level assigns its own OnQuantityUpdated here, so a quantity change drives that level's star
	/// progress.
	/// </summary>
	protected Action m_onQuantityUpdated;
	protected bool _DisableCounter;


	public string description
	{
		get
		{
			return m_description;
		}
	}

	public float quantity
	{
		get
		{
			return m_currentQuantity;
		}
	}

	public Action OnQuantityUpdated
	{
		get
		{
			return m_onQuantityUpdated;
		}
		set
		{
			m_onQuantityUpdated = value;
		}
	}

	protected virtual void Awake()
	{
		Messenger.AddListener((uint)BusEvent.BonusEvents.EnterBonus, OnEnterBonus);
		Messenger.AddListener((uint)BusEvent.BonusEvents.ExitBonus, OnExitBonus);
	}

	protected virtual void OnDestroy()
	{
		Messenger.RemoveListener((uint)BusEvent.BonusEvents.EnterBonus, OnEnterBonus);
		Messenger.RemoveListener((uint)BusEvent.BonusEvents.ExitBonus, OnExitBonus);
	}

	protected virtual void OnEnterBonus()
	{
		_DisableCounter = true;
	}

	protected virtual void OnExitBonus()
	{
		_DisableCounter = false;
	}

	public virtual void AddQuantity(float value)
	{
		if (_DisableCounter)
			return;

		m_currentQuantity += value;

		if (OnQuantityUpdated != null)
		{
			// The callback runs after the new value is stored, so it reads the updated quantity.
			OnQuantityUpdated();
		}
	}

	public virtual void SetQuantity(float value)
	{
		if (_DisableCounter)
			return;

		m_currentQuantity = value;

		if (OnQuantityUpdated != null)
		{
			OnQuantityUpdated();
		}
	}

	public virtual void AddQuantity(int value)
	{
		// Calls the virtual float version, so any subclass override of it also handles int input.
		AddQuantity((float)value);
	}

	public virtual void SetQuantity(int value)
	{
		SetQuantity((float)value);
	}

	public virtual void AddOne()
	{
		AddQuantity(1);
	}

	public virtual void AddOne(Collectable c)
	{
		AddQuantity(1);
	}

	public virtual void AddOne(UnityEngine.Collision c)
	{
		AddQuantity(1);
	}

	public virtual void AddOne(UnityEngine.GameObject obj)
	{
		AddQuantity(1);
	}
}
