/*
 * Handles spring collectables. Each spring is used only once. With forwardSpeed of zero or more,
 * JumpSpringRoutine replaces the character's SpeedGetter with a constant forwardSpeed, can disable
 * crouch and forces a jump even in the air. On landing it restores crouch and the saved getter. A
 * negative forwardSpeed only makes the character jump. A spring hit during an active routine ends
 * that routine first.
 */
using UnityEngine;

using System.Collections;



[RequireComponent( typeof( BusRushCharacter ) )]
public class SpringHandler : CollectableHandler {

	private GetSpeedMultiplierDelegate m_lastVelMultGetter;
	private Coroutine m_lastSpringCoroutine;
	private float m_springSpeedMultiplier = 1f;

	#region implemented abstract members of CollectableHandler

	protected override void Awake() {
		base.Awake();
		collectableEventId = BusEvent.CollectableEvents.Spring;
	}

	protected override void OnCollectableEvent( Collectable collectable ) {
		Spring spring = collectable.GetComponent<Spring>();
		if( spring != null && !spring.used ) {
			spring.Use();
			if( spring.forwardSpeed >= 0f ) {
				if (m_lastSpringCoroutine != null)
				{
					// Ending the old routine first restores the original getter. Otherwise the new
					// routine would save the spring getter as the one to restore later.
					TerminateLastSpringCoroutine();
				}
				m_lastSpringCoroutine = StartCoroutine( JumpSpringRoutine( spring.forwardSpeed, spring.jumpPower, spring.disableCrouch ) );
			}
			else {
				m_character.Jump(spring.jumpPower, true);
			}
		}
	}
	#endregion

	private void TerminateLastSpringCoroutine()
	{
		if (m_lastSpringCoroutine != null)
		{
			StopCoroutine(m_lastSpringCoroutine);
			m_character.allowCrouch = true;
			// Assigning the saved delegate replaces the whole invocation list, so handlers added
			// to SpeedGetter during the spring are not kept.
			m_character.SpeedGetter = m_lastVelMultGetter;
			m_lastSpringCoroutine = null;
		}
	}

	public IEnumerator JumpSpringRoutine( float forwardSpeed, float jumpPower, bool disableCrouch ) {
		m_springSpeedMultiplier = forwardSpeed;
		m_lastVelMultGetter = m_character.SpeedGetter;
		// Replaced rather than added to, so during the spring the speed is exactly forwardSpeed
		// and no other multiplier runs.
		m_character.SpeedGetter = GetSpeedMultiplier;
		m_character.motor.SetVelocityAxis( 0f, Vector3.up );
		m_character.allowJump = true;
		m_character.allowCrouch = true;
		// Crouch is allowed just long enough for Standup. It is then set from disableCrouch.
		m_character.Standup();
		m_character.allowCrouch = !disableCrouch;
		// Air jumping is allowed only for this one Jump call, so the spring also works when the
		// character is airborne.
		m_character.motor.allowAirJump = true;
		m_character.motor.Jump( jumpPower );
		m_character.motor.allowAirJump = false;
		// Wait one step so the coroutine handle is assigned before landing is checked.
		yield return new WaitForFixedUpdate();
		while (!m_character.motor.isGrounded) {
			yield return new WaitForFixedUpdate();
		}
        m_character.allowCrouch = true;

        // Uses the same cleanup as an early end: it restores the getter and clears the handle so
        // the next spring starts fresh.
        TerminateLastSpringCoroutine();
	}

	private void GetSpeedMultiplier( ref float speed ) {
		speed = m_springSpeedMultiplier;
	}



}
