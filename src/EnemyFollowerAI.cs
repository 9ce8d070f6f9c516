/*
 * Drives a follower that chases the player character. MainInitialized makes the BusRushCharacter
 * its target and starts the armature intro. GameStart ends the intro and then ramps speed to
 * farSpeed. Each Update turns the follower to face the target on the horizontal plane and moves it
 * by the offset to the target plus accumulated gravity, times speed, converted to local space. It
 * then copies motor state to the armature. FixedUpdate builds up gravity while airborne. MoveNear
 * and MoveAway blend speed over one second through one shared coroutine handle. Halt and Crash
 * stop movement and clear the target.
 */
using UnityEngine;

using System.Collections;



[RequireComponent( typeof( CapsuleCollider ) )]
public class EnemyFollowerAI : MonoBehaviour {
	[SerializeField] private CharacterMotor m_motor;
	public CharacterMotor motor {
		get { return m_motor; }
		set { m_motor = value; }
	}

	[SerializeField] private BR.CharacterArmature m_armature;
	public BR.CharacterArmature armature {
		get { return m_armature; }
		set { m_armature = value; }
	}

	[SerializeField] private float m_speed = 8;
	public float speed {
		get { return m_speed; }
		set { m_speed = value; }
	}

	[SerializeField] private float m_nearSpeed = 1;
	public float nearSpeed {
		get { return m_nearSpeed; }
		set { m_nearSpeed = value; }
	}

	[SerializeField] private float m_farSpeed = 8;
	public float farSpeed {
		get { return m_farSpeed; }
		set { m_farSpeed = value; }
	}

	private Transform m_target;
	public Transform target {
		get { return m_target; }
		set { m_target = value; }
	}

	private Vector3 m_gravity;

	Coroutine m_speedInterpolationRoutine;

    #region Monobehaviour API

    private void Awake() {
        Messenger.AddListener(BusEvent.GameStateEvents.MainInitialized, OnGameInitialized);
		Messenger.AddListener(BusEvent.GameStateEvents.GameStart, OnGameStart);
    }

    private void OnDisable() {
        Messenger.RemoveListener(BusEvent.GameStateEvents.MainInitialized, OnGameInitialized);
		Messenger.RemoveListener( BusEvent.GameStateEvents.GameStart, OnGameStart );
	}

    private void OnGameInitialized() {
        target = FindObjectOfType<BusRushCharacter>().transform;
		m_armature.BeginIntroAnimation();
    }

	private void OnGameStart() {
		m_armature.EndIntroAnimation( () => MoveAway() );
	}

    private void Update() {
        if (target != null) {
            Vector3 targetPosition = target.position;
            // Velocity is proportional to the gap, so the follower slows as it closes in. At speed
            // 8, a target 2 units away gives 16 units per second.
            Vector3 direction = targetPosition - transform.position;
            Vector3 lookDir = direction;
            // Scaling by (1,0,1) drops the vertical part so the follower stays upright. The zero
            // check avoids setting forward to a zero vector when the target is straight above or
            // below.
            lookDir.Scale(Vector3.one - Vector3.up);
            if (lookDir != Vector3.zero) {
                transform.forward = lookDir.normalized;
            }

            Vector3 localDirection = transform.InverseTransformDirection((direction + m_gravity) * speed);
            Move(localDirection);
        }
		UpdateArmatureState();
    }

    private void FixedUpdate() {
        SolveGravity(Time.fixedDeltaTime);
    }

    private void SolveGravity(float dt) {
        if (!motor.isGrounded) {
            m_gravity += Physics.gravity * dt;
            // A negative dot product means the target lies against gravity's direction, so
            // accumulated gravity is dropped and no longer pulls the follower away from it.
            if (target != null && Vector3.Dot(Physics.gravity, target.position - transform.position) < 0f) {
                m_gravity = Vector3.zero;
            }
        }
        else {
            m_gravity = Vector3.zero;
        }
    }

	private void UpdateArmatureState()
    {
        armature.movementLocalVelocity = motor.localMovementVelocity;
        armature.groundState = motor.treadWeight;
    }

	public void Move(Vector3 localMovementVelocity) {
        motor.Move(localMovementVelocity);
    }

    public void Halt()
    {
        Move(Vector3.zero);

        target = null;
    }

	public void MoveNear()
    {
        // The handle is shared with MoveAway, and InterpolateSpeed clears it when it finishes.
        ExtensionMethods.StartCoroutineSafe(this, ref m_speedInterpolationRoutine, InterpolateSpeed( nearSpeed, 1f ) );
    }

    public void MoveAway()
    {
        ExtensionMethods.StartCoroutineSafe(this, ref m_speedInterpolationRoutine, InterpolateSpeed( farSpeed, 1f ) );
    }

    /// <summary>
    /// Blends from the current speed to the given one. Going from 8 to 1 over 1 second gives 4.5
    /// after half a second. The final assignment sets the exact value once elapsed passes time.
    /// </summary>
    private IEnumerator InterpolateSpeed(float speed, float time) {
        var elapsed = 0f;
        float origin = this.speed;
        while (elapsed < time) {
            yield return null;
            elapsed += Time.deltaTime;
            this.speed = Mathf.Lerp(origin, speed, elapsed / time);
        }
        this.speed = speed;
        m_speedInterpolationRoutine = null;
    }

	public void Crash(float forwardImpact, int animationType)
    {
        // The animation id is set before Halt stops movement and drops the target.
        armature.animationId = animationType;
        Halt();
    }

	public Collider[] SearchTarget( float radius, int mask )
    {
        // Trigger colliders are ignored, so only solid colliders in the mask within the radius are
        // returned.
        return Physics.OverlapSphere(transform.position, radius, mask, QueryTriggerInteraction.Ignore);
    }
    #endregion


}
