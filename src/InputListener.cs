/*
 * Passes input commands to the BusRushCharacter and buffers jumps. A jump the character refuses
 * stays queued and is retried every Update for up to 0.33 seconds, then dropped. Crouch cancels a
 * queued jump. UseBoard is only broadcast.
 */
using UnityEngine;




public class InputListener : MonoBehaviour {
	private BusRushCharacter m_character;

	protected bool m_hasQueuedJump;
	/// <summary>
	/// -1000 sits far in the past, so no stale queue time can count as recent.
	/// </summary>
	protected float m_queuedJumpTime = -1000;

	public virtual void Update() {
		if( m_hasQueuedJump ) {
			if( m_character.Jump( true ) ) {
				m_hasQueuedJump = false;
                m_queuedJumpTime = -1000;
			}
			else if( Time.time - m_queuedJumpTime > 0.33f ) {
				m_hasQueuedJump = false;
			}
		}
	}

	public virtual void Awake() {
		m_character = GetComponent<BusRushCharacter>();
	}

	#region Public Functions

	/// <summary>
	/// Jump this instance.
	/// </summary>
	public virtual void Jump() {
		// A Jump while one is already queued is ignored and does not restart the 0.33 second
		// window.
		if( !m_hasQueuedJump ) {
			m_hasQueuedJump = true;
			m_queuedJumpTime = Time.time;

			if( m_character.Jump( true ) ) {
				m_hasQueuedJump = false;
                m_queuedJumpTime = -1000;
			}
			else if( Time.time - m_queuedJumpTime > 0.33f ) {
				m_hasQueuedJump = false;
			}
		}
	}

	/// <summary>
	/// Crouch this instance.
	/// </summary>
	public virtual void Crouch() {
		m_hasQueuedJump = false;
		m_character.Crouch();
	}

	public virtual void MoveLeft() {
		m_character.MoveLeft();
	}

	public virtual void MoveRight() {
		m_character.MoveRight();
	}

	public virtual void UseBoard() {
		Messenger.Broadcast( BusEvent.InputEvents.UseBoard );
	}

	#endregion
}
