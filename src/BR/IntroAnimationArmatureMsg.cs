/*
 * When the animator leaves this state, tells the CharacterArmature on the same object that the
 * intro ended.
 */
using UnityEngine;

namespace BR {
    public class IntroAnimationArmatureMsg : StateMachineBehaviour {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            animator.GetComponent<CharacterArmature>().OnIntroAnimationEnded();
        }
    }
}
