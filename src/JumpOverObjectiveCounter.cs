/*
 * Counts distinct objects jumped over during a single jump while the counting window is open. A
 * Jumped event sets the airborne flag, and Grounded clears it and empties the list of scored
 * objects. This lets each object score once per jump. Each JumpOver event is resolved to the
 * object to score through the serialized flags, checked against the filter, and scored only if it
 * is not yet in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpOverObjectiveCounter : ConditionalObjectiveCounter
{
	enum CheckProperty
	{
		Tag, Name, Layer
	}

	[SerializeField]
	private CheckProperty m_propertyToCheck = CheckProperty.Name;
	[SerializeField]
	private string m_checkString = string.Empty;
	[SerializeField]
	private bool m_checkObstacleController;
	[SerializeField]
	private bool m_checkInObject = true;
	[SerializeField]
	private bool m_checkSuperParent;
	[SerializeField]
	private bool m_checkInParent;

	private List<GameObject> m_jumpedObjects;

	private bool m_jumping;

	private void Start()
	{
		Messenger.AddListener<GameObject>((uint)BusEvent.CharacterEvents.JumpOver, ObjectJumped);
		Messenger.AddListener((uint)BusEvent.CharacterEvents.Jumped, OnJumped);
		Messenger.AddListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnLanded);

		m_jumpedObjects = new List<GameObject>();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Messenger.RemoveListener<GameObject>((uint)BusEvent.CharacterEvents.JumpOver, ObjectJumped);
        Messenger.RemoveListener((uint)BusEvent.CharacterEvents.Jumped, OnJumped);
		Messenger.RemoveListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnLanded);
	}

	private void OnJumped()
	{
		m_jumping = true;
	}

	private void OnLanded(GameObject obj)
	{
		m_jumping = false;
        // Clearing on landing lets the same object score again on the next jump.
        m_jumpedObjects.Clear();
	}

	private void ObjectJumped(GameObject obj)
	{
		// JumpOver events that arrive while grounded or outside the counting window are ignored.
		if (m_isCounting && m_jumping)
		{
			GameObject objectToAdd = null;
			// The flags are checked in order: root or ancestor first, then the direct parent, then
			// the object itself. If none is set, objectToAdd stays null and nothing is counted.
			if (m_checkObstacleController)
			{
				ObstacleController obstacleController = null;
				if (m_checkSuperParent)
				{
					// GetComponentInParent searches the object and its ancestors for the nearest
					// ObstacleController, so several child colliders resolve to one scored
					// obstacle.
					obstacleController = obj.GetComponentInParent<ObstacleController>();
				}
				else if (m_checkInParent)
				{
					obstacleController = obj.transform.parent.GetComponent<ObstacleController>();
				}
				else if (m_checkInObject)
				{
					obstacleController = obj.GetComponent<ObstacleController>();
				}
				if (obstacleController != null)
				{
					objectToAdd = obstacleController.gameObject;
				}
			}
			else
			{
				if (m_checkSuperParent)
				{
					// Without an ObstacleController check, the root, the parent or the hit object
					// itself is used as is.
					objectToAdd = obj.transform.root.gameObject;
				}
				else if (m_checkInParent)
				{
					objectToAdd = obj.transform.parent.gameObject;
				}
				else if (m_checkInObject)
				{
					objectToAdd = obj;
				}
			}

			if (objectToAdd != null && CheckString(objectToAdd) && !m_jumpedObjects.Contains(objectToAdd))
			{
				m_jumpedObjects.Add(objectToAdd);
				AddOne();
			}
		}
	}

	protected bool CheckString(GameObject obj)
	{
		// An empty filter string accepts everything. Name matches are case-insensitive substrings,
		// Tag uses CompareTag, and Layer compares the layer name.
		if (m_checkString == string.Empty)
		{
			return true;
		}
		switch (m_propertyToCheck)
		{
			case CheckProperty.Name:
				return obj.name.Contains(m_checkString, System.StringComparison.OrdinalIgnoreCase);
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
		base.StopCounting();
	}

	public override void StartCountingCollectable(Collectable c)
	{
		base.StartCountingCollectable(c);
	}

	public override void StopCountingCollectable(Collectable c)
	{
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
