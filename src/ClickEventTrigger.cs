using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reports a click on this object's graphic to code that has no inspector link to it, e.g. the
/// carousel items ScrollViewController builds at run time.
/// </summary>
public class ClickEventTrigger : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// Called with the clicked GameObject.
	/// </summary>
	public event Action<GameObject> callback;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (callback != null)
		{
			callback(gameObject);
		}
	}
}
