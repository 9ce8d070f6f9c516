/*
 * When this object is destroyed, moves each listed child to m_newParent so it outlives this
 * object, and destroys it after m_destroyAfter seconds unless that value is negative.
 */
using UnityEngine;

public class UnparentOnDestroy : MonoBehaviour 
{
	[SerializeField]
	private Transform[] m_unparentChilds;
	[SerializeField]
	private Transform m_newParent;
	[SerializeField]
	private float m_destroyAfter = 2f;
	
	
	private void OnDestroy () 
	{
		foreach (var child in m_unparentChilds) 
		{
			child.parent = m_newParent;
			if (m_destroyAfter >= 0) 
			{
				Destroy (child.gameObject, m_destroyAfter);
			}
		}
	}
}
