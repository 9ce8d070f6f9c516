/*
 * Emits a landing dust puff from the attached particle system on each Grounded event. Floors whose
 * name contains "Alcantarilla" are skipped, because SewerSplash emits on those. The puff size
 * scales with the vertical landing speed.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class LandDust : MonoBehaviour {
	[SerializeField]
	private float m_minCount;
	[SerializeField]
	private float m_maxCount;
	[SerializeField]
	private float m_minSpeed;
	[SerializeField]
	private float m_maxSpeed;

	private ParticleSystem m_particleSystem;
	private BusRushCharacter m_character;


	private void Awake() 
	{
		m_particleSystem = GetComponent<ParticleSystem> ();
		m_character = GetComponentInParent<BusRushCharacter> ();
		
		Messenger.AddListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
	}

	private void OnDestroy() {
		Messenger.RemoveListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
	}

	public void OnCharacterGrounded(GameObject floor)
	{
		if (!floor.name.Contains ("Alcantarilla")) 
		{
			// The speed used is the absolute vertical velocity of the character motor's rigidbody
			// at the moment the event arrives.
			Emit (Mathf.Abs (m_character.motor.rigidbody.velocity.y));
		}
	}

	public void Emit(float speed) 
	{
		// Mathf.Lerp clamps t to 0..1, so speeds outside the range give the minimum or maximum
		// count. With counts 5..15 and speeds 2..10, a speed of 6 gives t = 0.5, which emits 10
		// particles.
		m_particleSystem.Emit (Mathf.RoundToInt(Mathf.Lerp(m_minCount, 
															m_maxCount, 
															(speed - m_minSpeed) / (m_maxSpeed - m_minSpeed))
														));
	}
}
