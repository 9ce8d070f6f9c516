/*
 * Swaps the street's path curve to m_curveToSet whenever any collider enters.
 */
using UnityEngine;

public class StreetCurveChanger : MonoBehaviour {

	[SerializeField]
	private BezierCurve m_curveToSet;

	[SerializeField]
	private StreetController m_streetController;

	private void OnTriggerEnter(Collider col)
	{
		m_streetController.pathCurve = m_curveToSet;
	}
}
