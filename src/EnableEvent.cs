/*
 * Raises events assigned in the inspector when the component is enabled or disabled, skipping the
 * first enable so initial activation fires nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnableEvent : MonoBehaviour 
{
	[SerializeField]
	UnityEvent m_EnableCallback;
	[SerializeField]
	UnityEvent m_DisableCallback;

	bool m_IgnoreFirstEnable = true;

	void OnEnable()
	{
		if (m_IgnoreFirstEnable)
		{
			m_IgnoreFirstEnable = false;
			return;
		}

		m_EnableCallback.Invoke();
	}

	void OnDisable()
	{
		m_DisableCallback.Invoke();
	}
}
