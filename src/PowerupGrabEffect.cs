/*
 * Keeps the first ParticleSystem on this object or its children stopped from Awake until Play
 * starts it.
 */
using UnityEngine;

public class PowerupGrabEffect : MonoBehaviour {
	private ParticleSystem m_particleSystem;

	void Awake() {
		m_particleSystem = GetComponentInChildren<ParticleSystem>();
		m_particleSystem.Stop();		
	}

	public void Play() {
		m_particleSystem.Play();
	}
}
