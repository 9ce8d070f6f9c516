/*
 * Turns a jump in lane 0 while grounded into a custom jump over this obstacle, switching the
 * obstacle's collider off during part of the jump animation. Entering the trigger subscribes to
 * jump-attempt and front-collision messages. Leaving unsubscribes unless a custom jump is running,
 * in which case CustomJumpEnd unsubscribes when it finishes. A jump attempt made during a running
 * custom jump is held in m_jump for 0.5 seconds. PendingJump replays it on a trigger entry once
 * the "Jump 1" state is over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomJumpObstacle : MonoBehaviour {

    /// <summary>
    /// Static, so it is shared by every instance; a jump held by one obstacle can start PendingJump
    /// on the next obstacle entered.
    /// </summary>
    static bool m_jump = false;

    private BusRushCharacter m_character;
    private IEnumerator m_CustomJumpCoroutine;
    [SerializeField]
    private Collider col;

    static Callback abt;

	public void Start () {
        m_character = GameRules.current.character;
	}
	
	private void OnTriggerEnter(Collider col)
    {
        if (col.tag.Equals("Player"))
        {
            Messenger.AddListener<Collision>((uint)BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
            Messenger.AddListener((uint)BusEvent.CharacterEvents.AttemptToJump, OnCharacterJumpAttempt);

            if (m_jump)
            {
                StartCoroutine(PendingJump());
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.tag.Equals("Player"))
        {
            if(m_CustomJumpCoroutine == null)
            {
                Messenger.RemoveListener((uint)BusEvent.CharacterEvents.AttemptToJump, OnCharacterJumpAttempt);
                Messenger.RemoveListener<Collision>((uint)BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
            }
        }
    }

    private void OnCharacterJumpAttempt()
    {
        if (m_CustomJumpCoroutine == null)
        {
            m_jump = false;
            // Jump blocking and the custom-jump flag apply only in lane 0 while groundState is 1,
            // but CustomJumpEnd is started either way.
            if (m_character.currentLane == 0 && m_character.armature.groundState == 1)
            {
                m_character.motor.BlockJump = true;
                m_character.armature.CustomJump = true;
            }

            m_CustomJumpCoroutine = CustomJumpEnd();
            StartCoroutine(m_CustomJumpCoroutine);
        }
        else
        {
            m_jump = true;
            this.WaitAndCall(() => { m_jump = false; }, 0.5f, false);
        }
    }

    private IEnumerator CustomJumpEnd()
    {
        int hash = Animator.StringToHash("Jump 1");
        // The first loop waits for the animator to enter "Jump 1"; the second runs for as long as
        // it stays there.
        while (!m_character.armature.animator.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(hash))
        {
            yield return new WaitForEndOfFrame();
        }
        while (m_character.armature.animator.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(hash))
        {
            AnimatorStateInfo actualState = m_character.armature.animator.GetCurrentAnimatorStateInfo(0);
            // The collider is left alone for the first 13% of the state, off until 85%, then on
            // again. For example, it is disabled at 0.5 and enabled at 0.9.
            if (actualState.normalizedTime > 0.13f)
            {
                col.enabled = actualState.normalizedTime > 0.85f;
            }
            yield return null;
        }

        // Once the state has ended, the collider, the jump block and the flag are restored and
        // both listeners are dropped.
        col.enabled = true;
        m_character.motor.BlockJump = false;
        m_character.armature.CustomJump = false;
        m_CustomJumpCoroutine = null;
        Messenger.RemoveListener((uint)BusEvent.CharacterEvents.AttemptToJump, OnCharacterJumpAttempt);
        Messenger.RemoveListener<Collision>((uint)BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
    }

    private IEnumerator PendingJump()
    {
        int hash = Animator.StringToHash("Jump 1");
        while (m_character.armature.animator.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(hash))
        {
            yield return new WaitForEndOfFrame();
        }
        OnCharacterJumpAttempt();
    }

    private void OnCharacterFrontCollision(Collision col)
    {
        // Releases the jump block and unsubscribes; a running CustomJumpEnd still finishes its own
        // reset.
        m_character.motor.BlockJump = false;
        Messenger.RemoveListener((uint)BusEvent.CharacterEvents.AttemptToJump, OnCharacterJumpAttempt);
        Messenger.RemoveListener<Collision>((uint)BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
    }
}
