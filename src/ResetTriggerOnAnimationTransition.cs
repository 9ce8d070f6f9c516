/*
 * A state machine behaviour that clears one trigger, given by hash, when its state is entered or
 * exited as configured, so a trigger that was set but never consumed does not fire a later
 * transition.
 */
using UnityEngine;

public class ResetTriggerOnAnimationTransition : StateMachineBehaviour {

    public enum TransitionState
    {
        Enter,
        Exit
    }

    [SerializeField]
    private TransitionState m_transition;

    [SerializeField]
    private int m_parameterHash;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (m_transition == TransitionState.Enter)
            Reset(animator);
	}

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (m_transition == TransitionState.Exit)
            Reset(animator);
    }

    private void Reset(Animator animator)
    {
        // Only clears the pending trigger; it does not change other parameters.
        animator.ResetTrigger(m_parameterHash);
    }
}
