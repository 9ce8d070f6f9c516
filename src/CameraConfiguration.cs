/*
 * Serializable set of camera tuning values, editable in the Unity inspector. It holds the target
 * offset, rotation and field of view, four movement thresholds, and smooth-time bounds that
 * default to 2 for the maximum and 0.5 for the default.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraConfiguration
{
    [SerializeField]
    public Vector3 m_targetOffset;
    [SerializeField]
    public Vector3 m_targetRotation;
    [SerializeField]
    public float m_targetFoV;
	[SerializeField]
	public float m_sideThreshold;
	[SerializeField]
	public float m_ceilThreshold;
	[SerializeField]
	public float m_heightThreshold;
	[SerializeField]
	public float m_downThreshold;
	[SerializeField]
	public float m_maxSmoothTime = 2.0f;
	[SerializeField]
	public float m_minSmoothTime;
	[SerializeField]
	public float m_defaultSmoothTime = 0.5f;
}
