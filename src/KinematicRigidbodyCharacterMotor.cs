/*
 * Moves a character along a path supplied by PathController. One coroutine advances
 * currentDistance by currentSpeed on each physics step, and another steers toward the target
 * lane's point at that distance by setting local velocity components. FixedUpdate rotates the
 * local m_velocity through m_basePivot into the rigidbody velocity, probes the ground with a
 * downward ray to set treadWeight and snap the pivot onto the surface, and adds scaled gravity
 * while airborne. Jump, crouch and lane calls edit m_velocity, m_targetLane, collider height or
 * gravity scale, which the next physics step applies. StartMovement starts the path routines, and
 * Reset clears per-run state.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CapsuleCollider))]
public class KinematicRigidbodyCharacterMotor : CharacterMotor {
	[SerializeField] private Rigidbody m_rigidbody;
    private CapsuleCollider m_collider;
    
    /// <summary>
    /// Ground contact strength from 0 to 1, set by CheckGround; 0.5 or more counts as grounded.
    /// </summary>
    private float m_treadWeight;
    /// <summary>
    /// Set by Jump so the next CheckGround skips its ray and reports airborne, instead of snapping
    /// the character back onto the ground it just left.
    /// </summary>
    private bool m_forceLeaveGround;

    private bool m_crouching;

    [SerializeField] private float m_currentDistance;
    private GetSpeedMultiplierDelegate m_speedGetter;
    public float m_currentSpeed;
    [SerializeField] private float m_laneSwitchVelocity;

    [SerializeField] private float m_defaultGravityScale;
    private bool m_allowAirJump;
    /// <summary>
    /// Set through BlockJump; while true, Jump reports success without changing any velocity.
    /// </summary>
    private bool m_simulateJump;

    private Coroutine m_adjustToTrackCoroutine;
    private Coroutine m_moveTrackCoroutine;
    private Coroutine m_stopCrouchCoroutine;

    private int m_minLaneRestraint; // Lane restraints limit the minumum lane and maximum lane the character can travel
    private int m_maxLaneRestraint; // By default there are no restraints so the player can move freely in all the four lanes
    /// <summary>
    /// Lane that MoveToLastLane returns to; MoveLeft, MoveRight and MoveToNearestLane update it.
    /// </summary>
    private int m_lastLane;
    /// <summary>
    /// Can hold a fraction after MoveFree; lane stepping and snapped movement use its rounded
    /// value.
    /// </summary>
    [SerializeField] private float m_targetLane;

    /// <summary>
    /// Expressed in m_basePivot space: x is sideways, y is vertical and z runs along the path.
    /// </summary>
    [SerializeField] private Vector3 m_velocity = Vector3.zero;
    [SerializeField] protected float m_stepHeight = 0.2f;
    [SerializeField] protected float m_jumpOverCheckDistance = 4.0f; // When the character leaves the ground
    [SerializeField] protected float m_ceilCheckDistance = 4.0f; // How much space is checked to stop crouching

    private GameObject m_lastGround;
    private GameObject m_lastJumpedObject;
    private GameObject m_lastCrouchedObject;

    private bool m_solveGravity = true;

    [SerializeField] private float m_jumpPower = 12.0f;
    [SerializeField] private float m_airCrouchGravityScale = 16.0f;
    [SerializeField] private float m_crouchTime = 0.75f;

    private bool m_allowJump = true;
    private bool m_allowCrouch = true;
    private bool m_allowMoveSide = true;

    [SerializeField] private bool m_snapToLanes = true;

    public Rigidbody rigidbody { get { return m_rigidbody; } set { m_rigidbody = value; } }
    public override Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
    public CapsuleCollider collider { get { return m_collider; } set { m_collider = value; } }

    public override float treadWeight {
		get { return m_treadWeight; }
	}
	public override bool isGrounded {
		// The 0.5 cut matches the thresholds CheckGround uses to broadcast Grounded and Fall.
		get { return treadWeight >= 0.5f; }
	}

    public bool solveGravity {
        get { return m_solveGravity; }
        set { m_solveGravity = value; }
    }

    /// <summary>
    /// Scales the center by the same ratio as the height. For example, height 2 with center y 1 set
    /// to height 1 gives center y 0.5, so the bottom stays at 0.
    /// </summary>
    public override float height {
        get { return collider.height; }
        set {
            float oldHeight = collider.height;
            collider.height = value;
            collider.center *= value / oldHeight;
        }
    }

    public override bool isCrouching {
        get { return m_crouching; }
    }

    public float currentDistance { get { return m_currentDistance; } set { m_currentDistance = value; } }
    public GetSpeedMultiplierDelegate SpeedGetter { get { return m_speedGetter; } set { m_speedGetter = value; } }
    /// <summary>
    /// Reading calls the speed getter, which can rewrite m_currentSpeed through ref before it is
    /// returned. MoveTrackRoutine reads it on every step.
    /// </summary>
    public float currentSpeed {
        get {
            if(m_speedGetter != null) { m_speedGetter(ref m_currentSpeed); }
            return m_currentSpeed;
        }
        set { m_currentSpeed = value; }
    }
    public float laneSwitchVelocity { get { return m_laneSwitchVelocity; } set { m_laneSwitchVelocity = value; } }

    public float jumpSpeed { get { return m_jumpPower; } set { m_jumpPower = value; } }

    /// <summary>
    /// While crouched, the current gravity stays at the air-crouch scale, and the new default takes
    /// effect when Standup restores it.
    /// </summary>
    public float defaultGravityScale {
        get { return m_defaultGravityScale; }
        set {
            m_defaultGravityScale = value;
            if (!isCrouching) {
                gravityScale = value;
            }
        }
    }
    public bool allowAirJump { get { return m_allowAirJump; } set { m_allowAirJump = value; } }
    public bool allowJump { get { return m_allowJump; } set { m_allowJump = value; } }
    public bool BlockJump { set { m_simulateJump = value; } }
    public bool allowCrouch { get { return m_allowCrouch; } set { m_allowCrouch = value; } }
    public bool allowMoveSide { get { return m_allowMoveSide; } set { m_allowMoveSide = value; } }

    public int minLaneRestraint { get { return m_minLaneRestraint; } set { m_minLaneRestraint = value; } }
    public int maxLaneRestraint { get { return m_maxLaneRestraint; } set { m_maxLaneRestraint = value; } }

    public float targetLane { get { return m_targetLane; } set { m_targetLane = value; } }
    public int nearestLane { get { return PathController.Instance.GetNearestLane(currentDistance, transform.position); } }
	public bool snapToLane { get { return m_snapToLanes; } }

    /// <summary>
    /// Turning snapping on retargets the lane the character is currently nearest, rather than
    /// rounding a free target that may lie far away.
    /// </summary>
    public void SetSnapToLane(bool value) {
        m_snapToLanes = value;
        if (m_snapToLanes) {
            MoveToNearestLane();
        }
    }

    /// <summary>
    /// Clears the coroutine handles, so a later StartMovement will start fresh routines.
    /// </summary>
    public void Reset() {
        m_currentSpeed = 0;
        m_currentDistance = 0;
        m_targetLane = 0;
        m_lastLane = 0;

        allowCrouch = true;
        allowJump = true;

        m_velocity = Vector3.zero;

        if (m_collider == null) {
            m_collider = GetComponent<CapsuleCollider>();
        }

        m_collider.isTrigger = false;

        m_rigidbody.angularVelocity = Vector3.zero;

        m_moveTrackCoroutine = null;
        m_adjustToTrackCoroutine = null;
        m_stopCrouchCoroutine = null;

        // Writes the base field directly rather than going through defaultGravityScale, so the
        // crouch state is not consulted.
        m_gravityScale = m_defaultGravityScale;

        m_lastGround = null;
    }

    public void StartMovement() {
        // The null handles prevent a second copy of either routine from starting.
        if (m_moveTrackCoroutine == null) {
            m_moveTrackCoroutine = StartCoroutine(MoveTrackRoutine());
        }

        if (m_adjustToTrackCoroutine == null) {
            m_adjustToTrackCoroutine = StartCoroutine(AdjustToTrackRoutine());
        }
    }

    public IEnumerator MoveTrackRoutine() {
        while (true) {
            yield return new WaitForFixedUpdate();
            // For example, speed 10 with a 0.02 s fixed step advances 0.2 path units per step.
            currentDistance += currentSpeed * Time.fixedDeltaTime;
        }
    }

    public void StopMovement() {
        if (m_moveTrackCoroutine != null) {
            StopCoroutine(m_moveTrackCoroutine);
            m_moveTrackCoroutine = null;
        }
        if (m_adjustToTrackCoroutine != null) {
            StopCoroutine(m_adjustToTrackCoroutine);
            m_adjustToTrackCoroutine = null;
        }

        // Zeroes the whole velocity, vertical part included.
        Move(Vector3.zero);
    }

    public void MoveToNearestLane() {
        // Remembers the rounded previous target so MoveToLastLane can go back to it.
        m_lastLane = Mathf.RoundToInt(m_targetLane);
        m_targetLane = nearestLane;
    }

    /// <summary>
    /// Swaps targets: the character heads to the remembered lane, and the lane it is nearest now
    /// becomes the one to return to.
    /// </summary>
    public void MoveToLastLane() {
        m_targetLane = m_lastLane;
        m_lastLane = nearestLane;
    }

    private bool CanMoveToLane(int lane) {
        // A minimum of 0 skips the restraint check, because && binds tighter than ||. Otherwise
        // the lane must lie within the minimum and maximum inclusive.
        if (m_minLaneRestraint == 0 || lane >= m_minLaneRestraint && lane <= m_maxLaneRestraint) {
            Vector3 start = PathController.Instance.GetPositionLaneIndex(currentDistance, lane, true);
            // Starts the probe just under the next multiple of 4 above the character. For y 5,
            // MoveLaneAux gives 1 and start.y is 4 + 3.8 = 7.8; for y 0, Sign returns 1 and
            // start.y is 3.8.
            start.y = (MoveLaneAux(transform.position.y) * 4 + 3.8f * Mathf.Sign(transform.position.y)) * Mathf.Sign(transform.position.y);
            // The move is allowed only if ground lies within 50 units below that point over the
            // candidate lane.
            return Physics.Raycast(start, Vector3.down, 50, (int)m_groundCollisionMask, QueryTriggerInteraction.Ignore);
        }

        return false;
    }

    /// <summary>
    /// Divides the absolute height by 4, then floors it for positive input and ceils it for
    /// negative input. For example, 5 gives 1 and -5 gives 2.
    /// </summary>
    private float MoveLaneAux(float posY) {
        float temp = Mathf.Abs(posY) / 4;
        float toReturn = 0;
        if (posY >= 0) {
            toReturn = Mathf.FloorToInt(temp);
        } else {
            toReturn = Mathf.CeilToInt(temp);
        }
        return toReturn;
    }

    public bool MoveLeft() {
        // Tests the lane next to the rounded target rather than the current lane, so quick
        // repeated presses can stack moves.
        if (m_allowMoveSide && CanMoveToLane(Mathf.RoundToInt(m_targetLane) - 1)) {
            m_lastLane = nearestLane;
            m_targetLane--;
            return true;
        }

        return false;
    }

    public bool MoveRight() {
        if (m_allowMoveSide && CanMoveToLane(Mathf.RoundToInt(m_targetLane) + 1)) {
            m_lastLane = nearestLane;
            m_targetLane++;
            return true;
        }

        return false;
    }

    public void MoveFree(float delta) {
        // With snapping on, AdjustToTrackRoutine rounds this value. With it off, the fraction goes
        // straight to GetPosition.
        m_targetLane += delta;
    }

    private IEnumerator AdjustToTrackRoutine() {
        while (true) {
            // These rays show the pivot axes one unit up before the pivot is aligned with the
            // path, and two units up after.
            Debug.DrawRay(m_basePivot.position + m_basePivot.up, m_basePivot.forward, Color.blue);
            Debug.DrawRay(m_basePivot.position + m_basePivot.up, m_basePivot.up, Color.green);
            Debug.DrawRay(m_basePivot.position + m_basePivot.up, m_basePivot.right, Color.red);

            m_basePivot.forward = PathController.Instance.GetDirection(currentDistance);

            Debug.DrawRay(m_basePivot.position + m_basePivot.up * 2, m_basePivot.forward, Color.blue);
            Debug.DrawRay(m_basePivot.position + m_basePivot.up * 2, m_basePivot.up, Color.green);
            Debug.DrawRay(m_basePivot.position + m_basePivot.up * 2, m_basePivot.right, Color.red);

            Vector3 targetPoint = Vector3.zero;
            if (m_snapToLanes) {
				targetPoint = PathController.Instance.GetPositionLaneIndex(currentDistance, Mathf.RoundToInt(m_targetLane), true);
            } else {
                targetPoint = PathController.Instance.GetPosition(currentDistance, m_targetLane, false, false);
            }

            // Converts the target into the pivot's local frame, so x is the sideways gap and z is
            // the gap along the path.
            Vector3 localDeltaPosition = m_basePivot.InverseTransformPoint(targetPoint);
            float localDistanceZ = Mathf.Abs(localDeltaPosition.z);
            float localDistanceX = Mathf.Abs(localDeltaPosition.x);

            if (localDistanceX > 0) {
                float moveSpeed = laneSwitchVelocity * Mathf.Sign(localDeltaPosition.x);
                float distanceToMove = 0f;
                // Side speed is capped at laneSwitchVelocity unless a full step would overshoot.
                // In that case it uses the speed that lands exactly in one step: speed 10, step
                // 0.02 s and gap 0.1 give 0.1 / 0.02 = 5.
                if (Mathf.Abs(moveSpeed * Time.fixedDeltaTime) <= localDistanceX) {
                    distanceToMove = moveSpeed;
                } else {
                    distanceToMove = localDeltaPosition.x / Time.fixedDeltaTime;
                }
                SetVelocityAxis(distanceToMove, Vector3.right);
            } else {
                SetVelocityAxis(0, Vector3.right);
            }

            if (localDistanceZ > 0) {
                // The whole forward gap is closed in one step, keeping the body locked to
                // currentDistance.
                float distanceToMove = localDeltaPosition.z / Time.fixedDeltaTime;
                SetVelocityAxis(distanceToMove, Vector3.forward);
            } else {
                SetVelocityAxis(0, Vector3.forward);
            }

            yield return new WaitForFixedUpdate();
        }
    }

    public bool Jump() {
        return Jump(m_jumpPower);
    }

    protected void Awake() {
        if (m_collider == null) {
            m_collider = GetComponent<CapsuleCollider>();
        }
        // Records the standing height that Crouch scales and Standup restores.
        m_originalHeight = height;
    }

    /// <summary>
    /// The order matters. Velocity set by the previous step's logic is applied first, then the
    /// ground probe snaps the position and may zero vertical speed. Gravity added afterwards is
    /// only applied on the next step.
    /// </summary>
    protected void FixedUpdate() {
        var deltaTime = Time.fixedDeltaTime;
        SolveVelocity(m_velocity, deltaTime);

        CheckGround();
        if (m_solveGravity) {
            SolveGravity(deltaTime);
        }

        // Zeroing this on every step keeps contacts from spinning the body.
        m_rigidbody.angularVelocity = Vector3.zero;
    }

    // Theoretically, move should add a velocity and add all the vectors afterwards at the fixed update with a Rigidbody motor.
    // But we have a whole simulation, so this is the routine we follow.
    public void SolveVelocity(Vector3 velocity, float deltaTime) {
        // Rotates the local vector into world space. A zero vector normalizes to zero, so it stays
        // zero.
        velocity = m_basePivot.TransformDirection(velocity.normalized) * velocity.magnitude;
        m_rigidbody.velocity = velocity;
    }

    /// <summary>
    /// Replaces the velocity's component along the axis with axis times speed. For example, (3, 2,
    /// 5) with Vector3.right and speed 1 gives (1, 2, 5).
    /// </summary>
    public override void SetVelocityAxis(float speed, Vector3 axis) {
        Vector3 newVelocity = m_velocity;
        Vector3 verticalComponent = m_velocity;
        Vector3 v = new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
        verticalComponent.Scale(v);
        m_velocity = newVelocity - verticalComponent + axis * speed;
    }

    public override void AddVelocity(Vector3 velocity) {
    }

    public override void SetVelocity(Vector3 velocity) {
    }

    public override void Move(Vector3 localMovementDirection) {
        var movementDirection = m_basePivot.TransformDirection(localMovementDirection);
        m_velocity = movementDirection;
	}

	public override void Move(BR.CharacterArmature armature) {
	}

    public override bool Crouch() {
        if (m_allowCrouch) {
            // Gravity rises on every call, even when already crouched, so crouching in the air
            // drops faster. Only the first call shrinks the collider and starts the timed
            // stand-up.
            m_gravityScale = m_airCrouchGravityScale;
            if (!isCrouching) {
                height = m_originalHeight * crouchHeightScale;
                m_crouching = true;
                this.StartCoroutineSafe(ref m_stopCrouchCoroutine, StopCrouchRoutine(m_crouchTime));
                return true;
            }
        }
        return false;
    }

    public IEnumerator StopCrouchRoutine(float time) {
        float elapsed = 0.0f;
        // The character stays down until m_crouchTime has passed, it is grounded, nothing is
        // overhead and crouching is allowed. With 0.75 s and 0.02 s steps, that is about 38 steps
        // at least.
        while (IsStandingInLowHeadroom() || elapsed < time || !isGrounded || !m_allowCrouch) {
            yield return new WaitForFixedUpdate();
            elapsed += Time.fixedDeltaTime;
        }
        Standup();
        m_stopCrouchCoroutine = null;
    }

    public override void Standup() {
        // Does nothing while crouching is disallowed, so the crouched height and gravity persist
        // until it is allowed again.
        if (m_allowCrouch) {
            this.StopCoroutineSafe(ref m_stopCrouchCoroutine);

            m_gravityScale = m_defaultGravityScale;
            if (isCrouching) {
                height = m_originalHeight;
                m_crouching = false;
            }
        }
    }

    public bool IsStandingInLowHeadroom() {
        // Starts just below the collider top and casts along the pivot's up for
        // m_ceilCheckDistance. CrouchedUnder is broadcast only when the overhead object differs
        // from the last one.
        Ray ray = new Ray(new Vector3(transform.position.x, m_collider.bounds.max.y - 0.02f, transform.position.z), m_basePivot.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, m_ceilCheckDistance, (int)m_groundCollisionMask, QueryTriggerInteraction.Ignore)) {
            if (m_lastCrouchedObject != hit.collider.gameObject) {
                m_lastCrouchedObject = hit.collider.gameObject;
                Messenger.Broadcast((uint)BusEvent.CharacterEvents.CrouchedUnder, hit.collider.gameObject);
            }

            return true;
        }

        return false;
    }

    // This simulation is based on the criterion that gravity is a general force 
    public void SolveGravity(float deltaTime) {
        // Gravity accumulates into m_velocity, and SolveVelocity applies it on the next step. With
        // gravity y of -9.81, scale 2 and a 0.02 s step, that adds about -0.39 per step.
        if (!isGrounded) {
            Vector3 gravity = Physics.gravity * gravityScale;
            m_velocity += gravity * deltaTime;
        }
    }

    public override bool Jump(float power) {
        if (m_simulateJump) {
            return true;
        }

        if (m_allowJump && (m_allowAirJump || isGrounded)) {
            // Standing up first restores the collider and gravity. The forced flag then stops the
            // next ground probe from pulling the character back down.
            Standup();
            m_forceLeaveGround = true;
            m_treadWeight = 0;
            m_velocity.y = power;
            return true;
        }

        return false;
    }

    public override void SetCollisionsEnabled(bool value) {
        // Switching the collider to a trigger keeps ray probes working but stops physical
        // contacts.
        m_collider.isTrigger = !value;
    }

    /// <summary>
    /// Casts down from one step height above the body. A hit within distanceToGround grounds the
    /// character and snaps the pivot to it. A farther hit, within m_jumpOverCheckDistance, counts
    /// as something jumped over. No hit means airborne.
    /// </summary>
    public bool CheckGround() {
        if (m_forceLeaveGround) {
            m_treadWeight = 0;
            m_forceLeaveGround = false;
            return false;
        }

        var ray = new Ray(m_rigidbody.position + m_basePivot.up * m_stepHeight, - m_basePivot.up);
        // The probe reaches further while grounded, and further by this step's downward travel.
        // For example, step 0.2, check 0.1, threshold 0.05 and a fall of 5 units/s at 0.02 s give
        // 0.2 + 0.1 + 0.05 + 0.1 = 0.45.
        var distanceToGround = m_stepHeight + (isGrounded && !m_forceLeaveGround ? m_groundCheckDistance : 0) + m_groundThreshold 
            + Mathf.Clamp(-m_rigidbody.velocity.y * Time.fixedDeltaTime, 0, float.PositiveInfinity);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, distanceToGround + m_jumpOverCheckDistance, (int)m_groundCollisionMask, QueryTriggerInteraction.Ignore)) {
            if (hit.distance <= distanceToGround) {
                float oldTreadWeight = m_treadWeight;
                // The weight is 1 at exactly the step height and falls linearly to 0 at check plus
                // threshold beyond it. With the numbers above, a hit at 0.275 gives 1 - 0.075 /
                // 0.15 = 0.5, which is just grounded.
                m_treadWeight = Mathf.Clamp01(1 - (hit.distance - m_stepHeight) / (m_groundCheckDistance + m_groundThreshold));
                if (oldTreadWeight < 0.5f && m_treadWeight >= 0.5f && !m_forceLeaveGround) {
                    Messenger.Broadcast((uint)BusEvent.CharacterEvents.Grounded, hit.collider.gameObject);
                    // On landing, vertical speed is cleared in both the motor and the rigidbody,
                    // so the fall speed is not carried into the ground.
                    m_velocity.y = 0;
                    m_rigidbody.velocity = new Vector3(m_rigidbody.velocity.x, 0, m_rigidbody.velocity.z);
                }
                Vector3 newPosition = m_rigidbody.position;
                newPosition.y = hit.point.y + m_groundThreshold;
                m_basePivot.position = newPosition;
                var currentAngles = m_basePivot.rotation.eulerAngles;
                // Tilts the pivot so its up matches the surface normal while keeping its heading.
                var targetRotation = Quaternion.FromToRotation(m_basePivot.up, hit.normal) * Quaternion.Euler(currentAngles);
                m_basePivot.rotation = targetRotation;
                if (m_lastGround != hit.collider.gameObject) {
                    m_lastGround = hit.collider.gameObject;
                    Messenger.Broadcast((uint)BusEvent.CharacterEvents.ChangedPlatform, m_lastGround);
                }
            } else {
                // Fall is broadcast only on leaving the ground, not on every airborne step.
                if(m_treadWeight >= 0.5f) {
                    Messenger.Broadcast((uint)BusEvent.CharacterEvents.Fall);
                }

                m_treadWeight = 0;
                m_forceLeaveGround = false;
                if (m_lastJumpedObject != hit.collider.gameObject) {
                    m_lastJumpedObject = hit.collider.gameObject;
                    Messenger.Broadcast((uint)BusEvent.CharacterEvents.JumpOver, m_lastJumpedObject);
                }
            }
        } else {
            if (m_treadWeight >= 0.5f) {
                Messenger.Broadcast((uint)BusEvent.CharacterEvents.Fall);
            }

            m_treadWeight = 0;
            m_forceLeaveGround = false;
        }

        return isGrounded;
    }
}
