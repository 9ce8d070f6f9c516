/*
 * When this state is entered, calls MoveVertical(20, 20) on the parent BusRushCharacter.
 */
using UnityEngine;

public class MissionCompletedJump : StateMachineBehaviour {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        BusRushCharacter character = animator.GetComponentInParent<BusRushCharacter>();
        character.MoveVertical(20, 20);
    }
}
