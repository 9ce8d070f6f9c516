/*
 * Invokes m_callback on each frame the Cancel input button goes down while this object is active.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BusRush.MiniGame.UI
{
	public class CancelAction : MonoBehaviour
	{
		[SerializeField]
		UnityEvent m_callback;

		void Update ()
		{
			if (gameObject.activeInHierarchy && Input.GetButtonDown("Cancel"))
			{
				if(m_callback != null)
					m_callback.Invoke ();
			}
		}
	}
}
