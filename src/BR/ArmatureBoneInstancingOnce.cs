using UnityEngine;
using BR.Attachment;

namespace BR
{
    /*
		This script instances a target GameObject to the character or the scene on a desired Animator state.
	*/
    public class ArmatureBoneInstancingOnce : StateMachineBehaviour
    {
        [SerializeField] private CharacterAttachment m_prefab; //reference to the object that will be instanced
        private CharacterAttachment instance; //the actual instance

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // A child at "Armature/Objeto" counts as an existing held object and blocks spawning.
            Transform objeto = animator.transform.Find("Armature/Objeto");
            SetCustomization setCustomization = animator.GetComponent<SetCustomization>();
            // Spawning happens only when a SetCustomization component exists, has no current set
            // object, and no held object is already present.
            if(setCustomization != null && setCustomization.currentSetObj == null && !objeto)
            {
                // Resetting "animationId" to 0 sends the animator back to its default id before
                // the attachment is added.
                animator.SetInteger("animationId", 0);

                instance = Instantiate(m_prefab as CharacterAttachment);
                CharacterArmature armature = animator.GetComponent<CharacterArmature>();
                instance.gameObject.SetLayerRecursive(armature.gameObject.layer);

                instance.StartCoroutine(instance.AttachFix(armature));
            }
        }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
