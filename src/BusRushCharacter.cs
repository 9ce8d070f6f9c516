/*
 * Fronts a runner character: movement commands and tuning properties go to a
 * KinematicRigidbodyCharacterMotor, while a CharacterArmature gets animation variants and state,
 * and Messenger carries character and collision events to other code. Jetpack and board flags
 * follow power-up events, registered in Awake and removed in OnDestroy. Each Update copies motor
 * state into the armature. Collisions are sorted into front or side hits and reported at most once
 * per physics step, because FixedUpdate clears the latch. Awake calls Reset, which calls
 * m_motor.Reset, so the motor reference must already be assigned when the object wakes.
 */
using UnityEngine;
using System.Collections;
using System;
using BR;

public class BusRushCharacter : MonoBehaviour, IBusRushCharacterType
{
    [SerializeField] private CharacterType m_characterType;
    [SerializeField] private KinematicRigidbodyCharacterMotor m_motor;
    [SerializeField] private CharacterArmature m_armature;
    [SerializeField] private CharacterCustomization m_customization;
    [SerializeField] private BR2.Sound.SoundCharacter m_soundCharacter;
    [SerializeField] private SetCustomization m_customizationSet;
    private InputListener m_input;
    private bool m_dead = false;
    private Coroutine m_restoreSideCrashRoutine;
    /// <summary>
    /// Set when a front or side collision is broadcast, and cleared in FixedUpdate; while set,
    /// OnCollisionEnter returns at once.
    /// </summary>
    private bool m_collidedThisFrame;
    private bool m_isJetPackEquipped;
    private bool m_isBoardEquipped;

    #region IBusRush interface implementation

    public CharacterType characterType
    {
        get { return m_characterType; }
        set { m_characterType = value; }
    }

    public KinematicRigidbodyCharacterMotor motor
    {
        get { return m_motor; }
        set { m_motor = value; }
    }

    public CharacterArmature armature
    {
        get { return m_armature; }
        set { m_armature = value; }
    }

    public CharacterCustomization customization
    {
        get { return m_customization; }
        set { m_customization = value; }
    }

    public BR2.Sound.SoundCharacter soundCharacter
    {
        get { return m_soundCharacter; }
        set { m_soundCharacter = value; }
    }

    public SetCustomization setCustomization
    {
        get { return m_customizationSet; }
        set { m_customizationSet = value; }
    }

    public InputListener input
    {
        get { return m_input; }
        // The previous listener is disabled before it is replaced. A null value only detaches the
        // old one, and a non-null listener is enabled and parented under this transform.
        set
        {
            if (m_input != null)
                m_input.enabled = false;
            m_input = value;
            if (m_input != null)
            {
                m_input.enabled = true;
                m_input.transform.parent = this.transform;
            }
        }
    }

    public bool isDead
    {
        get { return m_dead; }
        set { m_dead = value; }
    }

    public bool isCrouching
    {
        get { return m_motor.isCrouching; }
    }

    /// <summary>
    /// Returns false without touching the armature when dead. Otherwise a random slide variant is
    /// picked even if the motor then refuses, and Crouched is broadcast only when the motor
    /// accepts.
    /// </summary>
    public bool Crouch()
    {
        if (isDead)
        {
            return false;
        }
        armature.SetRandomSlide();
        if (m_motor.Crouch())
        {
            Messenger.Broadcast ((uint)BusEvent.CharacterEvents.Crouched);
            return true;
        }
        return false;
    }

    /// <summary>
    /// AttemptToJump is broadcast on every attempt by a living character, before the motor decides.
    /// Jumped follows only if the motor accepts the jump and broadcastEvent is true.
    /// </summary>
    public bool Jump(bool broadcastEvent = true)
    {

        if (isDead)
        {
            return false;
        }

        armature.SetRandomJump();

        Messenger.Broadcast((uint)BusEvent.CharacterEvents.AttemptToJump);

        if (m_motor.Jump())
        {
            if (broadcastEvent)
            {
                Messenger.Broadcast((uint)BusEvent.CharacterEvents.Jumped);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same sequence as the parameterless Jump, but value goes to the motor's Jump overload.
    /// </summary>
    public bool Jump(float value, bool broadcastEvent = true)
    {

        if (isDead)
        {
            return false;
        }

        armature.SetRandomJump();

        Messenger.Broadcast((uint)BusEvent.CharacterEvents.AttemptToJump);

        if (m_motor.Jump(value))
        {
            if (broadcastEvent)
            {
                Messenger.Broadcast((uint)BusEvent.CharacterEvents.Jumped);
            }
            return true;
        }
        return false;
    }

    public void Standup()
    {
        m_motor.Standup();
    }

    /// <summary>
    /// Unlike MoveLeft and MoveRight, this ignores isDead, plays the lane-switch animation before
    /// the motor acts, and broadcasts nothing.
    /// </summary>
    public void MoveToNearestLane()
    {
        armature.SetRandomLaneSwitch();
        armature.PlayLaneSwitchAnimation();
        m_motor.MoveToNearestLane();
    }

    public void MoveToLastLane()
    {
        armature.SetRandomLaneSwitch();
        armature.PlayLaneSwitchAnimation();
        m_motor.MoveToLastLane();
    }

    public float jumpSpeed
    {
        get { return m_motor.jumpSpeed; }
        set { m_motor.jumpSpeed = value; }
    }

    public bool allowCrouch
    {
        get { return m_motor.allowCrouch; }
        set { m_motor.allowCrouch = value; }
    }

    public bool allowJump
    {
        get { return m_motor.allowJump; }
        set { m_motor.allowJump = value; }
    }

    public bool allowMoveSide
    {
        get { return m_motor.allowMoveSide; }
        set { m_motor.allowMoveSide = value; }
    }

    public float currentDistance
    {
        get { return m_motor.currentDistance; }
        set { m_motor.currentDistance = value; }
    }

    public float currentLane
    {
        get { return m_motor.targetLane; }
        set { m_motor.targetLane = value; }
    }

    public float currentSpeed
    {
        get { return m_motor.currentSpeed; }
        set { m_motor.currentSpeed = value; }
    }

    public float defaultGravityScale
    {
        get { return m_motor.defaultGravityScale; }
        set { m_motor.defaultGravityScale = value; }
    }

    public float gravityScale
    {
        get { return m_motor.gravityScale; }
        set { m_motor.gravityScale = value; }
    }

    public float laneSwitchVelocity
    {
        get { return m_motor.laneSwitchVelocity; }
        set { m_motor.laneSwitchVelocity = value; }
    }

    public bool isJetPackEquipped
    {
        get { return m_isJetPackEquipped; }
        set { m_isJetPackEquipped = value; }
    }

    public bool isBoardEquipped
    {
        get { return m_isBoardEquipped; }
        set { m_isBoardEquipped = value; }
    }

    #endregion

    void Awake()
    {
        // BoardEquipped and SuperBoardEquipped both set the same board flag, so the two are not
        // told apart here.
        Messenger.AddListener<Collectable>((uint)BusEvent.CollectableEvents.Jetpack, OnJetpackCollect);
        Messenger.AddListener((uint)BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
        Messenger.AddListener((uint)BusEvent.PowerUpEvents.BoardEquipped, OnBoardEquipped);
        Messenger.AddListener((uint)BusEvent.PowerUpEvents.SuperBoardEquipped, OnBoardEquipped);
        Messenger.AddListener((uint)BusEvent.PowerUpEvents.BoardOver, OnBoardOver);
        Reset();
    }

    void OnDestroy()
    {
        // Removes each handler that Awake added, with the same event ids.
        Messenger.RemoveListener<Collectable>((uint)BusEvent.CollectableEvents.Jetpack, OnJetpackCollect);
        Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
        Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.BoardEquipped, OnBoardEquipped);
        Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.SuperBoardEquipped, OnBoardEquipped);
        Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.BoardOver, OnBoardOver);
    }

    public void OnJetpackCollect(Collectable c)
    {
        m_isJetPackEquipped = true;
    }

    public void OnJetpackOver()
    {
        m_isJetPackEquipped = false;
    }

    public void OnBoardEquipped()
    {
        m_isBoardEquipped = true;
    }

    public void OnBoardOver()
    {
        m_isBoardEquipped = false;
    }

    /// <summary>
    /// A random lane-switch variant is set whether or not the move succeeds. The animation and
    /// MovedLeft are only triggered when the motor accepts the move.
    /// </summary>
    public bool MoveLeft()
    {
        if (isDead)
        {
            return false;
        }
        armature.SetRandomLaneSwitch();
        if (m_motor.MoveLeft())
        {
            armature.PlayLaneSwitchAnimation();
            Messenger.Broadcast((uint)BusEvent.CharacterEvents.MovedLeft);
            return true;
        }
        return false;
    }

    public bool MoveRight()
    {
        if (isDead)
        {
            return false;
        }

        armature.SetRandomLaneSwitch();
        if (m_motor.MoveRight())
        {
            armature.PlayLaneSwitchAnimation();
            Messenger.Broadcast((uint)BusEvent.CharacterEvents.MovedRight);
            return true;
        }
        return false;
    }

    public void SetLaneSnap(bool value)
    {
        m_motor.SetSnapToLane(value);
    }

    public GetSpeedMultiplierDelegate SpeedGetter
    {
        get { return m_motor.SpeedGetter; }
        set { m_motor.SpeedGetter = value; }
    }

    public void StartMovement()
    {
        m_motor.StartMovement();
    }

    public void StopMovement()
    {
        m_motor.StopMovement();
    }

    public Vector3 velocity
    {
        get { return m_motor.velocity; }
    }

    public void Revive()
    {
    }

    /// <summary>
    /// Unity defers Destroy until the end of the frame, so the old motor object still exists during
    /// this call. The new motor is made a child and bound to this object's transform, Rigidbody and
    /// CapsuleCollider.
    /// </summary>
    public void SwitchMotor(KinematicRigidbodyCharacterMotor newMotor)
    {
        Destroy(this.motor.gameObject);
        newMotor.transform.parent = this.transform;
        m_motor = newMotor;
        m_motor.basePivot = this.transform;
        m_motor.rigidbody = GetComponent<Rigidbody>();
        m_motor.collider = GetComponent<CapsuleCollider>();
    }

    public void Reset()
    {
        // Stopping all coroutines also ends any IncreaseVerticalPos lift in progress, before
        // rotation, alive state and motor state are restored.
        StopAllCoroutines();
        transform.rotation = Quaternion.identity;
        m_dead = false;
        m_motor.Reset();
    }

    void Update()
    {
        UpdateArmatureState();
    }

    void UpdateArmatureState()
    {
        armature.maxLaneSwitchVelocity = motor.laneSwitchVelocity;
        armature.movementLocalVelocity = motor.velocity;
        // verticalPose is -1 while crouching and 0 otherwise. groundState is 1 when grounded and 0
        // when airborne.
        armature.verticalPose = this.motor.isCrouching ? -1 : 0;
        armature.groundState = motor.isGrounded ? 1 : 0;
    }

    public void Move(Vector3 localVelocity)
    {
        m_motor.Move(localVelocity);
    }

    void FixedUpdate()
    {
        // Clearing the latch here means only the first front or side hit within a physics step is
        // reported.
        if (m_collidedThisFrame)
        {
            m_collidedThisFrame = false;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (isDead || m_collidedThisFrame)
        {
            return;
        }

        int collisionDir = -1; //-1 ignore, 0 forward, 1 sides
        int cLength = collision.contacts.Length;
        // Aligning forward with the path direction at the current distance makes
        // InverseTransformDirection below express normals along the path (z) and across it (x).
        transform.forward = PathController.Instance.GetDirection(m_motor.currentDistance);

        for (int i = 0; i < cLength; i++)
        {
            Collider other = collision.contacts[i].otherCollider;
            if (other != null)
            {
                Vector3 dir = transform.InverseTransformDirection(collision.contacts[i].normal);
                Debug.DrawRay(
                    collision.contacts[i].point,
                    collision.contacts[i].normal,
                    Color.magenta,
                    1);

                // Normals with |y| of 0.33 or more count as floor or ceiling contacts and are
                // ignored. Of the rest, only normals that oppose the motor velocity count.
                // Example: a local normal (0.1, 0, -0.9) with velocity (0, 0, 10) gives dot -9,
                // and since |z| > |x| it is a front hit.
                if (Mathf.Abs(dir.y) < 0.33f)
                {
                    if (Vector3.Dot(dir, m_motor.velocity) < 0)
                    {
                        // Mathf.Max lets a side hit (1) win over a front hit (0) when both occur
                        // in one collision, and either one wins over -1.
                        if (Mathf.Abs(dir.z) > Mathf.Abs(dir.x))
                        {
                            collisionDir = Mathf.Max(0, collisionDir); //front //towards forward-backward
                        }
                        else
                        {
                            collisionDir = Mathf.Max(1, collisionDir); //side  //towards left-right avoiding ground collisions
                        }
                    }
                }
            }
        }
        // Velocity is zeroed on every handled collision, even when no contact qualifies as front
        // or side and nothing is broadcast.
        m_motor.SetVelocity(Vector3.zero);

        if (collisionDir == 0)
        {
            m_collidedThisFrame = true;
            Messenger.Broadcast((uint)BusEvent.CollisionEvents.Front, collision);
        }
        else if (collisionDir == 1)
        {
            m_collidedThisFrame = true;
            Messenger.Broadcast((uint)BusEvent.CollisionEvents.Side, collision);
        }
    }

    public virtual void Crash(float forwardImpact, float sideImpact = 0)
    {
        // The armature takes the side impact first and the forward impact second, the reverse of
        // this method's parameters.
        armature.Crash(sideImpact, forwardImpact);
    }

    /// <summary>
    /// Waits one frame, then until the end of the next frame, before resetting the armature crash
    /// state. callback may be null.
    /// </summary>
    private IEnumerator ResetCrashStateDelayed(Action callback)
    {
        yield return null;
        yield return new WaitForEndOfFrame();
        armature.ResetCrashState();
        callback?.Invoke();
    }

    public virtual void ResetCrashState()
    {
        armature.ResetCrashState();
    }

    public void BeginIntroAnimation()
    {
        m_armature.BeginIntroAnimation();
    }

    public void EndIntroAnimation(Action callback)
    {
        m_armature.EndIntroAnimation(callback);
    }

    /// <summary>
    /// StartCoroutine runs the lift up to its first yield right away, so its first velocity is set
    /// before gravityScale becomes 0. Zero gravity keeps gravity from working against the driven
    /// vertical velocity.
    /// </summary>
    public void MoveVertical(float yAmount, float speed)
    {
        motor.Jump(0f);
        StartCoroutine(IncreaseVerticalPos(yAmount, speed));
        gravityScale = 0f;
    }

    /// <summary>
    /// Each fixed step sets vertical velocity toward startY + yAmount, and the last step is
    /// shortened so it lands exactly on the target. Example: yAmount 2, speed 4 and fixedDeltaTime
    /// 0.02 move 0.08 per step while percent grows by 0.04, so the lift ends after 25 steps. With
    /// yAmount 0 the loop never runs, so percent is never divided by zero.
    /// </summary>
    private IEnumerator IncreaseVerticalPos(float yAmount, float speed)
    {
        float percent = 0f;
        float elapsed = 0f;
        float startY = this.transform.position.y;
        float yPoint = this.transform.position.y + yAmount;
        float moveSpeed = speed * Mathf.Sign(yPoint - startY);

        while (percent < 1.0f && Mathf.Abs(yPoint - transform.position.y) > Mathf.Epsilon)
        {
            float deltaY = yPoint - transform.position.y;

            if (Mathf.Abs(moveSpeed * Time.fixedDeltaTime) <= Mathf.Abs(deltaY))
            {
                motor.SetVelocityAxis(moveSpeed, Vector3.up);
            }
            else
            {
                motor.SetVelocityAxis(deltaY / Time.fixedDeltaTime, Vector3.up);
            }
            if (percent < 1.0f)
            {
                yield return new WaitForFixedUpdate();
            }
            elapsed += Time.fixedDeltaTime;
            percent = elapsed * Mathf.Abs(speed) / Mathf.Abs(yAmount);
        }
        // Vertical velocity is left at zero once the target is reached or the time budget runs
        // out.
        motor.SetVelocityAxis(0, Vector3.up);
    }
}
