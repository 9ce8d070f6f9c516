/*
 * Base class for character movement: it declares the movement and ground API, including velocity,
 * moving, jumping, crouching, turning and balance. Its default bodies do nothing or return fixed
 * values, for subclasses to override. Inspector settings for gravity, crouch scale and ground
 * checks are exposed as properties. The four collision and trigger events are raised only through
 * the protected On… methods. Local and world velocity are converted through the transform, so
 * ClampMovementVelocity works on whatever velocity a subclass provides.
 */
using System;
using UnityEngine;
using BR;

public class CharacterMotor : MonoBehaviour
{
    /// <summary>
    /// Unlike collisionExit, this event takes an object rather than a Collision, so subscribers
    /// must check the type they receive.
    /// </summary>
    public event Action<object> collisionEnter;
    public event Action<Collision> collisionExit;
    public event Action<Collider> triggerEnter;
    public event Action<Collider> triggerExit;

    /// <summary>
    /// Not assigned in this class; left for subclasses.
    /// </summary>
    protected float m_originalHeight;
    [SerializeField]
    protected LayerMask m_groundCollisionMask;
    [SerializeField]
    protected Transform m_basePivot;
    [SerializeField]
    protected float m_crouchHeightScale = 0.5f;

    [SerializeField]
    protected float m_gravityScale = 2F;
    [SerializeField]
    protected float m_groundCheckDistance=0.1f;
    [SerializeField]
    protected float m_groundThreshold = 0.02f;

    public float crouchHeightScale
    {
        get
        {
            return m_crouchHeightScale;
        }
        set
        {
            m_crouchHeightScale = value;
        }
    }

    public float gravityScale
    {
        get
        {
            return m_gravityScale;
        }
        set
        {
            m_gravityScale = value;
        }
    }
    public float groundCheckDistance
    {
        get
        {
            return m_groundCheckDistance;
        }
        set
        {
            m_groundCheckDistance = value;
        }
    }

    public LayerMask groundCollisionMask
    {
        get
        {
            return m_groundCollisionMask;
        }
        set
        {
            m_groundCollisionMask = value;
        }
    }

    public float groundThreshold
    {
        get
        {
            return m_groundThreshold;
        }
        set
        {
            m_groundThreshold = value;
        }
    }

    public Transform basePivot
    {
        get
        {
            return m_basePivot;
        }
        set
        {
            m_basePivot = value;
        }
    }

    /// <summary>
    /// The base value is always 1 and assignments are discarded.
    /// </summary>
    public virtual float height
    {
        get
        {
            return 1;
        }
        set
        {

        }
    }

    /// <summary>
    /// The base motor always reports grounded, never crouching, with full tread weight and zero
    /// velocity.
    /// </summary>
    public virtual bool isGrounded
    {
        get
        {
            return true;
        }
    }

    public virtual float treadWeight
    {
        get
        {
            return 1F;
        }
    }

    public virtual bool isCrouching
    {
        get
        {
            return false;

        }
    }

    /// <summary>
    /// Zero in the base class, and assignments are ignored, so the local-velocity round trip has no
    /// effect until a subclass overrides this.
    /// </summary>
    public virtual Vector3 velocity
    {
        get
        {
            return Vector3.zero;
        }
        set
        {

        }
    }

    /// <summary>
    /// Converts with the transform's rotation only (TransformDirection ignores scale and position),
    /// mapping between world velocity and the character's local axes.
    /// </summary>
    public virtual Vector3 localMovementVelocity
    {
        get
        {
            return transform.InverseTransformDirection(velocity);
        }
        set
        {
            velocity = transform.TransformDirection(value);
        }
    }

    /// <summary>
    /// Clamps each local axis to ±the matching component. Example: max (2, 5, 10) and local
    /// velocity (3, -1, 12) give (2, -1, 10), which is then written back through the world-space
    /// velocity setter.
    /// </summary>
    public virtual void ClampMovementVelocity(Vector3 maxMagnitude)
    {
        Vector3 localVelocity = localMovementVelocity;
        localVelocity.x = Mathf.Clamp(localVelocity.x, -maxMagnitude.x, maxMagnitude.x);
        localVelocity.y = Mathf.Clamp(localVelocity.y, -maxMagnitude.y, maxMagnitude.y);
        localVelocity.z = Mathf.Clamp(localVelocity.z, -maxMagnitude.z, maxMagnitude.z);

        localMovementVelocity = localVelocity;
    }

    /// <summary>
    /// This and the methods below are empty or return false here; subclasses supply the behaviour.
    /// </summary>
    public virtual void SetCollisionsEnabled(bool value)
    {

    }

    public virtual void MoveWithTurn(Vector3 localMovementVelocity)
    {

    }

    public virtual void Move(Vector3 localMovementVelocity)
    {

    }

    public virtual void SetVelocityAxis(float speed, Vector3 axis)
    {
       
    }

    public virtual void AddVelocity(Vector3 velocity)
    {

    }
    public virtual void SetVelocity(Vector3 velocity)
    {

    }

    /// <summary>
    /// Overload that takes an armature instead of a velocity vector; empty in the base class.
    /// </summary>
    public virtual void Move(CharacterArmature armature)
    {

    }

    public virtual bool Crouch()
    {
        return false;
    }

    public virtual void Standup()
    {
        
    }

    public virtual bool Jump(float power)
    {
        return false;
    }

    public virtual void Balance(float power)
    {

    }

    public virtual void Turn(float velocity)
    {

    }

    /// <summary>
    /// The null check skips raising the event when no one has subscribed; subclasses call this and
    /// the other three to raise their events.
    /// </summary>
    protected virtual void OnCharacterCollisionEnter(object collisionObject)
    {
        if (collisionEnter != null)
            collisionEnter(collisionObject);
    }

    protected virtual void OnCharacterCollisionExit(Collision collision)
    {
        if (collisionExit != null)
            collisionExit(collision);
    }

    protected virtual void OnCharacterTriggerEnter(Collider trigger)
    {
        if (triggerEnter != null)
            triggerEnter(trigger);
    }

    protected virtual void OnCharacterTriggerExit(Collider trigger)
    {
        if (triggerExit != null)
            triggerExit(trigger);
    }
}
