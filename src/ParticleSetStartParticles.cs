/*
 * On Start, replaces the particle system's contents with particles built from the serialized
 * m_startParticles entries, copying each field one to one so the effect begins in a preset state.
 * The particleSystem property fetches the ParticleSystem on this object lazily and caches it, and
 * its setter lets another system be assigned instead.
 */
using UnityEngine;

public class ParticleSetStartParticles : MonoBehaviour
{
	private ParticleSystem m_particleSystem;
	[SerializeField]
	public ParticleSerializable[] m_startParticles;

	public ParticleSystem particleSystem {
		get { 
			if (m_particleSystem == null) {
				m_particleSystem = GetComponent<ParticleSystem> ();
			}
			return m_particleSystem;
		}
		set { m_particleSystem = value; }
	}

	private void Start ()
	{
		// The array has one slot per entry, so index i of the particles matches index i of
		// m_startParticles.
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_startParticles.Length];

		for (int i = 0; i < particles.Length; i++) {
			particles [i] = new ParticleSystem.Particle ();
			particles [i].angularVelocity = m_startParticles [i].angularVelocity;
			particles [i].angularVelocity3D = m_startParticles [i].angularVelocity3D;
			// The current remaining lifetime and the start lifetime come from two separate
			// serialized fields.
			particles [i].remainingLifetime = m_startParticles [i].lifetime;
			particles [i].position = m_startParticles [i].position;
			particles [i].randomSeed = m_startParticles [i].randomSeed;
			particles [i].rotation = m_startParticles [i].rotation;
			particles [i].rotation3D = m_startParticles [i].rotation3D;
			particles [i].startColor = m_startParticles [i].startColor;
			particles [i].startLifetime = m_startParticles [i].startLifetime;
			particles [i].startSize = m_startParticles [i].startSize;
			particles [i].startSize3D = m_startParticles [i].startSize3D;
			particles [i].velocity = m_startParticles [i].velocity;
		}

		// With no entries, SetParticles is not called and the system keeps whatever particles it
		// already has.
		if (m_startParticles != null && m_startParticles.Length > 0)
			particleSystem.SetParticles (particles, particles.Length);
	}
}
