/*
 * Runs the jetpack power-up. Picking up a Jetpack collectable creates the attachment from the
 * collectable's prefab provider and starts JetpackFlyRoutine. That routine turns off gravity,
 * collisions, crouch and jump, widens lane restraint to -1..1, and adds a speed multiplier to the
 * character. The character first climbs to jetpackHeight at half multiplier, then flies at full
 * multiplier until the remaining time runs out. After that the settings are restored, the
 * attachment removed and the timer and over events broadcast. Initialize sets the tuning values
 * from code.
 */
using UnityEngine;

using System.Collections;

using BR.Attachment;



[RequireComponent( typeof( BusRushCharacter ) )]
public class JetpackHandler : PowerupHandler, IPowerUp {
	[SerializeField] private float m_jetpackUpSpeed;
	[SerializeField] private float m_jetpackBaseTime;
	private float m_speedMult;
	[SerializeField]private float m_jetpackVelocityMultiplier;
	[SerializeField] private float m_jetpackHeight;

	#region Accessors 

	public float jetpackUpSpeed {
		get { return m_jetpackUpSpeed; }
		set { m_jetpackUpSpeed = value; }
	}
	public float jetpackBaseTime {
		get { return m_jetpackBaseTime; }
		set { m_jetpackBaseTime = value; }
	}
	public float jetpackVelocityMultiplier {
		get { return m_jetpackVelocityMultiplier; }
		set { m_jetpackVelocityMultiplier = value; }
	}
	public float jetpackHeight {
		get { return m_jetpackHeight; }
		set { m_jetpackHeight = value; }
	}

	#endregion

	#region PowerupHandler implementation

	private bool m_isActive = false;
    public bool isActive { get { return m_isActive; } }
    private float m_remainingTime;
    public float time { get { return m_remainingTime; } }
    public CollectableType powerUpType { get { return CollectableType.Jetpack; } }

    protected override void Awake() {
		base.Awake ();

		collectableEventId = BusEvent.CollectableEvents.Jetpack;
	}

	protected override void OnCollectableEvent( Collectable collectable ) {
		AttachableCollectable jetpackCollectable = (AttachableCollectable) collectable;
		CharacterAttachment jetpackAttachment = Instantiate( jetpackCollectable.attachmentPrefabProvider.SolvePrefab( m_character ) );
		m_isActive = true;
		StartCoroutine( JetpackFlyRoutine( m_jetpackUpSpeed, m_jetpackBaseTime, 50f, m_jetpackHeight, m_jetpackVelocityMultiplier, jetpackAttachment ) );

		// The base call plays the grab effect after the flight has been started.
		base.OnCollectableEvent( collectable );
	}

	private IEnumerator JetpackFlyRoutine(float upSpeed, float airTime, float safeDistance, float height, float velocityMultiplier, CharacterAttachment jetpackAttachment) {
		var currentSet = m_character.setCustomization.currentSetObj;
		// When the current outfit set hides the jetpack, its child objects are turned off. The
		// attachment is still attached and timed.
		if (currentSet != null && currentSet.hideJetPack)
		{
			foreach(Transform child in jetpackAttachment.transform)
			{
				child.gameObject.SetActive(false);
			}
		}
		jetpackAttachment.Attach(m_character.armature);
		m_character.motor.Jump(0f);
		m_character.gravityScale = 0f;
		m_character.motor.SetCollisionsEnabled(false);
		m_character.allowCrouch = false;
		m_character.allowJump = false;
		m_character.motor.minLaneRestraint = -1;
		m_character.motor.maxLaneRestraint = 1;
		// The countdown loop below only starts after the climb, so total flight time is climb time
		// plus airTime.
		m_remainingTime = airTime;
		m_character.armature.SetJetpackState( 1 );
		m_speedMult = 0.5f;
		// Added with +=, so this multiplier scales whatever the earlier SpeedGetter handlers
		// produced.
		m_character.SpeedGetter += GetSpeedMultiplier;

		Messenger.Broadcast( BusEvent.CollectableEvents.CollectableTimerSet, CollectableType.Jetpack, m_jetpackBaseTime );
		yield return StartCoroutine( MoveToPointY( height, upSpeed ) );
		m_character.armature.SetJetpackState( 2 );
		m_speedMult = 1f;
		Messenger.Broadcast( BusEvent.PowerUpEvents.JetpackEquipped );

		// Counts down one fixed step at a time. An airTime of 5 with a 0.02 step lasts 250 physics
		// steps.
		while( m_remainingTime > 0 ) {
			yield return new WaitForFixedUpdate();
			m_remainingTime -= Time.fixedDeltaTime;
		}
			

		m_remainingTime = 0;
		m_isActive = false;
		jetpackAttachment.Dettach( m_character.armature );
		Destroy( jetpackAttachment.gameObject );
		m_character.SpeedGetter -= GetSpeedMultiplier;
		m_character.motor.gravityScale = m_character.defaultGravityScale;
		m_character.motor.SetCollisionsEnabled(true);
		m_character.allowCrouch = true;
		m_character.allowJump = true;
		m_character.motor.minLaneRestraint = 0;
		m_character.motor.maxLaneRestraint = 0;
		m_character.armature.SetJetpackState( 0 );
		Messenger.Broadcast( BusEvent.CollectableEvents.CollectableTimerSet, CollectableType.Jetpack, 0f );
		Messenger.Broadcast( BusEvent.PowerUpEvents.JetpackOver );
	    // After everything is restored, the routine only ends once the character has landed.
	    while (!m_character.motor.isGrounded)
	    {
	        yield return null;
	    }
	}

	private IEnumerator MoveToPointY( float yPoint, float speed ) {
		float percent = 0f;
		float elapsed = 0f;
		bool finalStep = false;
		float startY = transform.position.y;
		// Gives the speed the sign of the direction to travel, so the same code climbs or
		// descends.
		float moveSpeed = speed * Mathf.Sign( yPoint - startY );
		while( Mathf.Abs( yPoint - transform.position.y ) > Mathf.Epsilon ) {
			float deltaY = yPoint - transform.position.y;
			// Uses full speed while one fixed step would not pass the target. With speed 10, step
			// 0.02 and 0.1 left, it sets 5 instead and ends the loop after that step.
			if( Mathf.Abs( moveSpeed * Time.fixedDeltaTime ) <= Mathf.Abs( deltaY ) ) {
				m_character.motor.SetVelocityAxis( moveSpeed, Vector3.up );
			}
			else {
				m_character.motor.SetVelocityAxis( deltaY / Time.fixedDeltaTime, Vector3.up );
				finalStep = true;
			}

			if( percent < 1f )
				yield return new WaitForFixedUpdate();

			elapsed += Time.fixedDeltaTime;
			if( finalStep )
				break;
		}

		// Vertical velocity is zeroed so the climb stops at the target height.
		m_character.motor.SetVelocityAxis( 0f, Vector3.up );
	}

	private void GetSpeedMultiplier( ref float speed ) {
		// Scales the incoming speed. With multiplier 2 it gives ×1 during the climb (0.5 × 2) and
		// ×2 during flight.
		speed = speed * (m_jetpackVelocityMultiplier * m_speedMult);
	}

	#endregion

	internal void Initialize(float jetpackUpSpeed, float jetpackBaseTime, float jetpackVelocityMultiplier, float jetpackHeight) {
		m_jetpackUpSpeed = jetpackUpSpeed;
		m_jetpackBaseTime = jetpackBaseTime;
		m_jetpackVelocityMultiplier = jetpackVelocityMultiplier;
		m_jetpackHeight = jetpackHeight;
	}
}
