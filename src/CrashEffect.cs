/*
 * Plays a crash burst by moving this object to the centre of a hit's bounds and emitting from each
 * listed particle system, with its shape scaled to the bounds' size. The three Play overloads
 * differ only in where the Bounds come from. The static instance finds the scene's CrashEffect on
 * first use, caches it, and returns null if none exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrashEffect : MonoBehaviour 
{
	private static CrashEffect m_instance;
	public static CrashEffect instance 
	{
		get 
		{
			if (m_instance == null) 
			{
				m_instance = FindObjectOfType<CrashEffect> ();
			}
			return CrashEffect.m_instance;
		}
	}

	[SerializeField]
	private List<ParticleSystem> particlesList;

	private Vector3 m_position = new Vector3 (0, 0, 1.5f);
	private Vector3 m_rotation = new Vector3 (180f, 0, 0);

	public void Play (Collider col) 
	{
		var bounds = col.bounds;
		SetParticlesProperties (bounds);
	}

	public void Play (Bounds bounds) {
		SetParticlesProperties (bounds);
	}

	public void Play (Collision col) 
	{
		var bounds = col.collider.bounds;
		SetParticlesProperties (bounds);
	}

	private void SetParticlesProperties (Bounds bounds) 
	{
		gameObject.transform.position = bounds.center;
		// The rotation is the same fixed value on every play, whatever the hit direction.
		gameObject.transform.rotation = Quaternion.Euler (m_rotation);

		var width = bounds.size.x;
		var height = bounds.size.y;
		var deep = bounds.size.z;

		foreach (var particles in particlesList) 
		{
			var shapeModule = particles.shape;

			shapeModule.enabled = true;
			shapeModule.scale = new Vector3 (width, height, deep);

			// The count is the sum of the three sizes, truncated: bounds of 2 × 1.5 × 0.8 emit
			// (int)4.3 = 4 particles.
			particles.Emit ((int) (width + height + deep));
		}
	}
}
