/*
 * Counts distinct objects the character crouches under while the counting window is open. A
 * CrouchedUnder listener is registered in Start and removed in OnDestroy. Each object that passes
 * the filter is scored once per window, because the list of scored objects is cleared whenever
 * counting stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuckUnderObjectiveCounter : ConditionalObjectiveCounter
{
	enum CheckProperty
	{
		Tag, Name, Layer
	}
    [SerializeField]
    private CheckProperty m_propertyToCheck = CheckProperty.Name;
    [SerializeField]
    private string m_checkString = string.Empty;

    private List<GameObject> m_crouchedObjects;

    private void Start()
    {
        Messenger.AddListener<GameObject>((uint)BusEvent.CharacterEvents.CrouchedUnder, ObjectCrouched);

        m_crouchedObjects = new List<GameObject>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Messenger.RemoveListener<GameObject>((uint)BusEvent.CharacterEvents.CrouchedUnder, ObjectCrouched);
    }

    private void ObjectCrouched(GameObject obj)
    {
        // The Contains check scores each object once per window, even if several CrouchedUnder
        // events arrive for it.
        if (m_isCounting && CheckString(obj) && !m_crouchedObjects.Contains(obj))
        {
            m_crouchedObjects.Add(obj);
            AddOne();
        }
    }

    protected bool CheckString(GameObject obj)
    {
        if (m_checkString == string.Empty)
        {
            return true;
        }
        switch (m_propertyToCheck)
        {
            case CheckProperty.Name:
                // Unlike the other counters, the name match here is case-sensitive.
                return obj.name.Contains(m_checkString);
            case CheckProperty.Tag:
                return obj.CompareTag(m_checkString);
            case CheckProperty.Layer:
                return LayerMask.LayerToName(obj.layer) == m_checkString;

        }
        return false;
    }

	public override void StartCounting()
	{
		base.StartCounting();
	}

	public override void StopCounting()
	{
        // Clearing on stop lets the same object score again in a later counting window.
        m_crouchedObjects.Clear();

        base.StopCounting();
	}

	public override void StartCountingCollectable(Collectable c)
	{
		base.StartCountingCollectable(c);
	}

	public override void StopCountingCollectable(Collectable c)
	{
        m_crouchedObjects.Clear();

        base.StopCountingCollectable(c);
	}

	public override void AddQuantity(float value)
	{
		base.AddQuantity(value);
	}

	public override void AddQuantity(int value)
	{
		base.AddQuantity(value);
	}

	public override void SetQuantity(float value)
	{
		base.SetQuantity(value);
	}

	public override void SetQuantity(int value)
	{
		base.SetQuantity(value);
	}

	public override void UpdateQuantity(float value)
	{
		base.UpdateQuantity(value);
	}

	public override void AddOne()
	{
		base.AddOne();
	}

	public override void AddOne(Collectable c)
	{
		base.AddOne(c);
	}

	public override void AddOne(UnityEngine.Collision c)
	{
		base.AddOne(c);
	}
}
