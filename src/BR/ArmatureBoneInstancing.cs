using UnityEngine;
using BR.Attachment;

namespace BR
{
    /*
		This script instances a target GameObject to the character or the scene on a desired Animator state.
	*/
    public class ArmatureBoneInstancing : StateMachineBehaviour
    {
        [SerializeField] private CharacterAttachment m_prefab; //reference to the object that will be instanced
        [SerializeField] private bool m_destroyOnExit; //is this a particle system than need's to be destroyed on Exit?
        private CharacterAttachment instance; //the actual instance
        /// <summary>
        /// Static, so the spawned bone is shared by every instance of this behaviour; only the
        /// first enter instantiates, later enters just reactivate it.
        /// </summary>
        private static MergeableBone child; //the mergeable bone of the instance

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!child)
            {
                instance = Instantiate(m_prefab as CharacterAttachment);
                child = instance.GetComponentInChildren<MergeableBone>();
                CharacterArmature armature = animator.GetComponent<CharacterArmature>();
                // The attachment runs its own coroutine to attach itself to the character's
                // armature.
                instance.StartCoroutine(instance.AttachFix(armature));
            }
            else
            {
                child.gameObject.SetActive(true);
            }
        }
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (m_destroyOnExit)
            {
                // Destroy is given the CharacterAttachment component, not its GameObject, and the
                // shared bone is only deactivated so a later enter can reuse it.
                Destroy(instance);
                child.gameObject.SetActive(false);
            }
        }
    }
}
