/*
 * Stops the character's movement while this animator state runs and starts it again when the state
 * exits.
 */
using DAO;
using UnityEngine;

public class StopVelocityOnEnterResumeOnExit : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The character is searched on the animator's object and its parents; if none is found
        // this is null and the next call throws.
        var busRushCharacter = animator.GetComponentInParent<BusRushCharacter>();
        busRushCharacter.StopMovement();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var busRushCharacter = animator.GetComponentInParent<BusRushCharacter>();
        busRushCharacter.StartMovement();
    }
}
