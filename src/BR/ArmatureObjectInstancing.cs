using UnityEngine;

namespace BR
{
    /*
		This script instances a target GameObject to the character or the scene on a desired Animator state.
	*/
    public class ArmatureObjectInstancing : StateMachineBehaviour
    {
        [SerializeField] private GameObject m_prefab; //reference to the object that will be instanced
        [SerializeField] Vector3 m_localPosition = Vector3.zero; //local position offset 
        [SerializeField] Vector3 m_localRotation = Vector3.zero; //local rotation offset 
        [SerializeField] Vector3 m_localScale = Vector3.one; //local scale offset 
        [SerializeField] HumanBodyBones m_bone; //target bone used as reference to spawn the object
        [SerializeField] private bool m_destroyOnExit; //is this a particle system than need's to be destroyed on Exit?
        private GameObject instance; //the actual instance

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // GetBoneTransform returns null for a bone the rig lacks; the instance then has no
            // parent and the offsets act in world space.
            Transform characterBone = animator.GetBoneTransform(m_bone);
            instance = Instantiate(m_prefab as GameObject);
            // Offsets are applied after parenting, so they are relative to the bone.
            instance.transform.parent = characterBone;
            instance.transform.localPosition = m_localPosition;
            instance.transform.localRotation = Quaternion.Euler(m_localRotation);
            instance.transform.localScale = m_localScale;
        }
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (m_destroyOnExit)
            {
                // Without the exit flag the spawned object stays on the bone after the state ends.
                Destroy(instance);
            }
        }
    }
}
