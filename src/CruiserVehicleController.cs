/*
 * Moves this object forward at constant speed once the player comes within m_StartDistance of its
 * start position, then brakes onto a fixed stop point. Start caches the start and stop positions
 * along the initial forward axis. In loop mode the object teleports back to the start each time it
 * passes m_TravelChangePosition and fires the callback. It switches to braking only on a reset
 * where the player is within m_StopDistance. Braking scales speed through the curve over the last
 * m_DecelerationDistance, plays a stop animation once, and then snaps to the stop point.
 */
using UnityEngine;
using UnityEngine.Events;

public class CruiserVehicleController : MonoBehaviour
{
    [SerializeField]
    private bool m_InfiteLoop;
    [SerializeField]
    private float m_Speed;
    [SerializeField]
    private float m_StartDistance;
    [SerializeField]
    private float m_StopDistance;
    [SerializeField]
    private float m_TravelDistance;
    [SerializeField]
    private float m_TravelChangePosition;
    [SerializeField]
    private float m_DecelerationDistance = 3;
    [SerializeField]
    private AnimationCurve m_CurveDeceleration;
    [SerializeField]
    private UnityEvent m_ChangePositionCallback;
    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private string m_StopAnimationName;
    private bool m_IsPlayAnimation;

    private bool m_IsMove;
    private bool m_MoveCompleted;
    private bool m_Positionate;
    /// <summary>
    /// Set to the start position and never moved, so every player distance is measured from where
    /// the object began.
    /// </summary>
    private Vector3 m_PositionCheckDistance;
    private Transform m_PlayerTransform;

    private Vector3 m_StartPosition;
    private Vector3 m_StopPosition;
    private Vector3 m_PointChangePosition;

    // Use this for initialization
    private void Start()
    {
        m_StartPosition = transform.position;

        m_PointChangePosition = transform.position + transform.forward * m_TravelChangePosition;
        m_StopPosition = transform.position + transform.forward * m_TravelDistance;
        m_PositionCheckDistance = m_StartPosition;
        m_PlayerTransform = GameRules.current.character.transform;
    }

    private void FixedUpdate()
    {
        if (m_MoveCompleted)
            return;
        var distance = Vector3.Distance(m_PositionCheckDistance, m_PlayerTransform.position);
        if (m_IsMove)
        {
            if (!m_Positionate)
            {
                // Measured before this step's move, so the reset fires on the step after the
                // threshold has been passed.
                var currentDistance = Vector3.Distance(transform.position, m_StartPosition);
                transform.position += transform.forward.normalized * m_Speed * Time.fixedDeltaTime;
                // With m_InfiteLoop off, nothing sets m_Positionate, so the object keeps moving
                // forward without braking.
                if (m_InfiteLoop)
                {
                    if (currentDistance > m_TravelChangePosition)
                    {
                        transform.position = m_StartPosition;
                        m_ChangePositionCallback.Invoke();
                        if (distance <= m_StopDistance)
                        {
                            m_Positionate = true;
                        }
                    }
                }
            }
            else
            {
                // Vector3.Distance measures x, y and z, so braking starts along any facing.
                var distanceDeceleration = Vector3.Distance(m_StopPosition, transform.position);
                float lerp = 1;
                if (distanceDeceleration < m_DecelerationDistance)
                {
                    // lerp is the remaining share of the braking zone; for example, 1.5 units left
                    // of 3 gives 0.5. The curve is read at 1 - lerp, which is 0 before braking
                    // starts and rises toward 1 at the stop.
                    lerp = Mathf.Clamp(distanceDeceleration / m_DecelerationDistance, 0, 1);

                    if (!m_IsPlayAnimation)
                    {
                        m_IsPlayAnimation = true;
                        if (m_Animator != null)
                            m_Animator.Play(m_StopAnimationName);
                    }
                }
                transform.position += m_CurveDeceleration.Evaluate(1 - lerp) * transform.forward.normalized * m_Speed * Time.fixedDeltaTime;
                // Within 0.05 units it snaps to the exact stop point, and m_MoveCompleted halts
                // all later updates.
                if (distanceDeceleration < 0.05)
                {
                    m_MoveCompleted = true;
                    transform.position = m_StopPosition;
                }
            }
        }
        else
        {
            // The player's distance is compared against m_StartDistance every fixed step until it
            // starts the move.
            if (distance <= m_StartDistance)
            {
                m_IsMove = true;
            }
        }
    }
}
