using UnityEngine;
using UnityStandardAssets.Utility;

namespace BR
{
    /*
        This script instances a target GameObject to the character or the scene on a desired Animator state.
    */
    public class ArmatureParticlesInstancing : StateMachineBehaviour
    {
        [SerializeField] private GameObject m_prefab; //reference to the object that will be instanced
        [SerializeField] bool destroyOnEnter; //is this a particle system that needs to be destroyed on Enter?
        [SerializeField] bool destroyOnExit; //is this a particle system than need's to be destroyed on Exit?
        [SerializeField] Vector3 m_localPosition = Vector3.zero; //local position offset 
        [SerializeField] Vector3 m_localRotation = Vector3.zero; //local rotation offset 
        [SerializeField] Vector3 m_localScale = Vector3.one; //local scale offset 
        [SerializeField] HumanBodyBones m_bone; //target bone used as reference to spawn the object
        private GameObject instance; //the actual instance
        [SerializeField] private float destroyDelay = 5f;
        [SerializeField] private float destroyTime = 5f;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The effect is parented to the chosen bone so it follows that bone's animation.
            Transform characterBone = animator.GetBoneTransform(m_bone);
            instance = Instantiate(m_prefab as GameObject);
            // Local offsets are set after parenting, so position, rotation and scale are relative
            // to the bone.
            instance.transform.parent = characterBone;
            instance.transform.localPosition = m_localPosition;
            instance.transform.localRotation = Quaternion.Euler(m_localRotation);
            instance.transform.localScale = m_localScale;

            // Enter-time destruction lets a one-shot effect stop emitting and be removed on its
            // own, independent of the state's length.
            if (destroyOnEnter)
            {
                ParticleSystemDestroyer ps = instance.GetComponent<ParticleSystemDestroyer>();
                if (ps != null)
                {
                    // A ParticleSystemDestroyer on the prefab takes over the stop and cleanup
                    // timing with the configured delay and time.
                    ps.StopAndDestroy(destroyDelay, destroyTime);
                }
                else
                {
                    // Without it, every child particle system stops emitting at once and the
                    // object is destroyed after destroyTime seconds.
                    ParticleSystem[] particleSystems = instance.GetComponentsInChildren<ParticleSystem>();

                    foreach (ParticleSystem particle in particleSystems)
                    {
                        particle.Stop();
                    }

                    Destroy(instance, destroyTime);
                }
            }
        }
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // On exit the same cleanup applies to the instance from the latest enter.
            if (destroyOnExit)
            {
                ParticleSystemDestroyer ps = instance.GetComponent<ParticleSystemDestroyer>();
                if (ps != null)
                {
                    ps.StopAndDestroy(destroyDelay, destroyTime);
                }
                else
                {
                    ParticleSystem[] particleSystems = instance.GetComponentsInChildren<ParticleSystem>();

                    foreach (ParticleSystem particle in particleSystems)
                    {
                        particle.Stop();
                    }

                    Destroy(instance, destroyTime);
                }
            }
        }
    }
}
