/*
 * Launches whatever enters this trigger into a fixed jump with a set forward speed, and draws the
 * predicted arc in the editor. JumpSpringRoutine broadcasts a jump attempt, swaps the character's
 * speed getter for one that returns m_forwardSpeed, and jumps. It then waits for landing before
 * TerminateLastSpringCoroutine restores crouch and the saved getter. Entering again while a launch
 * is running stops that launch and restores its state before a new one starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is attached in RampTrigger (child) and is responsible for make the player jump when it detects a collision.
/// </summary>
public class SkateRampJump : MonoBehaviour
{
    [SerializeField]
    private float m_forwardSpeed;
    [SerializeField]
    private float m_jumpPower;
    [SerializeField]
    private bool m_disableCrouch;

    private float m_springSpeedMultiplier = 1;

    /// <summary>
    /// The getter that was active before the launch; it is put back when the launch ends or is cut
    /// short.
    /// </summary>
    private GetSpeedMultiplierDelegate m_lastVelMultGetter;
    private Coroutine m_lastStepJumpCoroutine = null;

    public float forwardSpeed {
        get {
            return m_forwardSpeed;
        }
    }

    private BusRushCharacter m_character;

    private void Start()
    {
        m_character = GameRules.current.character;   
    }

    private void OnTriggerEnter(Collider col)
    {
        if(m_lastStepJumpCoroutine != null)
        {
            // Terminating first restores the original getter, so the new routine saves that getter
            // and not this component's own.
            TerminateLastSpringCoroutine();
        }

        m_lastStepJumpCoroutine = StartCoroutine(JumpSpringRoutine(m_forwardSpeed, m_jumpPower, m_disableCrouch));    
    }

    private void TerminateLastSpringCoroutine()
    {
        if (m_lastStepJumpCoroutine != null)
        {
            StopCoroutine(m_lastStepJumpCoroutine);
            m_character.allowCrouch = true;
            m_character.SpeedGetter = m_lastVelMultGetter;
            m_lastStepJumpCoroutine = null;
        }
    }

    public IEnumerator JumpSpringRoutine(float forwardSpeed, float jumpPower, bool disableCrouch)
    {
        // Broadcast before any state changes, so listeners such as CustomJumpObstacle react to the
        // jump attempt.
        Messenger.Broadcast((uint)BusEvent.CharacterEvents.AttemptToJump);
        
        m_springSpeedMultiplier = forwardSpeed;

        m_lastVelMultGetter = m_character.SpeedGetter;
        m_character.SpeedGetter = GetSpeedMultiplier;
        
        m_character.motor.SetVelocityAxis(0, Vector3.up);
        m_character.allowJump = true;
        m_character.allowCrouch = true;
        // Crouch is allowed around Standup and then set from disableCrouch for the flight.
        m_character.Standup();
        m_character.allowCrouch = !disableCrouch;
        m_character.motor.allowAirJump = true;
        m_character.motor.Jump(jumpPower);
        m_character.motor.allowAirJump = false;
        
        // Checked once per fixed step until the motor reports it is grounded.
        while (!m_character.motor.isGrounded)
        {
            yield return new WaitForFixedUpdate();
        }

        m_character.allowCrouch = true;

        TerminateLastSpringCoroutine();
    }
    
    private void GetSpeedMultiplier(ref float speed)
    {
        // Ignores the incoming speed and overwrites it with the launch value.
        speed = m_springSpeedMultiplier;
    }

	private void OnDrawGizmos()
    {
        var street = PathController.GetStreetAt(transform.position, true);
        var obs = GetComponentInParent<ObstacleController>();
        if (street && obs)
        {
            var vel = transform.forward * m_forwardSpeed + transform.up * m_jumpPower;
            var pos = obs.time;
            var lastPos = street.pathCurve.GetPoint(pos, obs.modulePosition.x);
            lastPos.y = transform.position.y;
            var last3DPos = lastPos;
            lastPos += Vector3.up * 0.1f;
            var posY = lastPos.y;
            // Traces the jump with fixed steps until the height drops below -16. Each step
            // advances along the street curve by speed × dt / streetLength; for example, 20 × 0.02
            // / 100 = 0.004. Height is integrated with four times the gravity.
            while (posY >= -16)
            {
                Debug.DrawLine(last3DPos, lastPos);
                posY = lastPos.y;
                last3DPos = lastPos;
                pos += m_forwardSpeed * Time.fixedDeltaTime / street.streetLength;
                lastPos = street.pathCurve.GetPoint(pos, obs.modulePosition.x);
                lastPos.y = posY + vel.y * Time.fixedDeltaTime;
                var acceleration = Physics.gravity * 4;
                vel += acceleration * Time.fixedDeltaTime;
            }
        }
    }
}
