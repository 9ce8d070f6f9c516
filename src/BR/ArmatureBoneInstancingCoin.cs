using UnityEngine;
using BR.Attachment;

namespace BR
{
    /*
		This script instances a target GameObject to the character or the scene on a desired Animator state.
	*/
    public class ArmatureBoneInstancingCoin : StateMachineBehaviour
    {
        [SerializeField] private CharacterAttachment m_prefab; //reference to the object that will be instanced
        private CharacterAttachment instance; //the actual instance
        /// <summary>
        /// Static and never cleared here, so after the first spawn every later enter only
        /// reactivates the existing bone.
        /// </summary>
        private static MergeableBone child; //the mergeable bone of the instance

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!child)
            {
                instance = Instantiate(m_prefab as CharacterAttachment);
                child = instance.GetComponentInChildren<MergeableBone>();
                CharacterArmature armature = animator.GetComponent<CharacterArmature>();
                // The attachment is put on the armature's layer so it renders and collides with
                // the character.
                instance.gameObject.SetLayerRecursive(armature.gameObject.layer);
                instance.StartCoroutine(instance.AttachFix(armature));
            }
            else
            {
                child.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Exit does nothing; the spawned attachment stays on the character.
        /// </summary>
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
