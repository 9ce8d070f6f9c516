/*
 * Base for power-up handlers. Awake finds the character's PowerupGrabEffect or creates one from
 * Resources under the character. Every collectable event plays it, so subclasses call base to get
 * the effect.
 */
using UnityEngine;

public class PowerupHandler : CollectableHandler {

	private PowerupGrabEffect m_grabEffect;

	#region implemented abstract members of CollectableHandler

	protected override void Awake() {
		base.Awake ();
		m_grabEffect = m_character.GetComponentInChildren<PowerupGrabEffect>();
		if (m_grabEffect == null) {
			m_grabEffect = (Instantiate (Resources.Load("Effects/PowerupGrabEffect"), m_character.transform, false) as GameObject).GetComponent<PowerupGrabEffect>();
		}
	}

	protected override void OnCollectableEvent( Collectable collectable ) {
		m_grabEffect.Play();
	}
	#endregion
}
