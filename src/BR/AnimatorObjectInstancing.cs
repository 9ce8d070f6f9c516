using UnityEngine;
using UnityStandardAssets.Utility;

namespace BR
{
    /*
        This script instances a target GameObject to the character or the scene on a desired Animator state.
    */
    public class AnimatorObjectInstancing : StateMachineBehaviour
    {
        [SerializeField] GameObject m_prefab; //reference to the object that will be instanced
        [SerializeField] bool m_useLocal = true; //is this a local instancing (attached to player)?
        [SerializeField] bool destroyOnEnter; //is this a particle system that needs to be destroyed on Enter?
        [SerializeField] bool destroyOnExit; //is this a particle system than need's to be destroyed on Exit?
        [SerializeField] Vector3 m_position = Vector3.zero; //local position offset 
        [SerializeField] Vector3 m_rotation = Vector3.zero; //local rotation offset 
        [SerializeField] Vector3 m_scale = Vector3.one; //local scale offset 
        GameObject instance; //the actual instance
        [SerializeField] private float destroyDelay = 5f;
        [SerializeField] private float destroyTime = 5f;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Transform animatorTransform = animator.transform;
            instance = Instantiate(m_prefab as GameObject);

            // Local mode sets the offsets after parenting, so they are relative to the character.
            if (m_useLocal)
            {
                instance.transform.parent = animatorTransform;
                instance.transform.localPosition = m_position;
                instance.transform.localRotation = Quaternion.Euler(m_rotation);
                instance.transform.localScale = m_scale;
            }
            else
            {
                // Non-local mode sets world position and rotation and leaves the instance in the
                // scene, so it keeps that world pose and does not follow the character.
                instance.transform.position = m_position;
                instance.transform.rotation = Quaternion.Euler(m_rotation);
                // Scale is set while the instance has no parent, so the value applies in world
                // terms.
                instance.transform.localScale = m_scale;
                instance.transform.parent = null;
            }

            // Enter-time destruction starts right after spawning, so the effect plays out during
            // the delay and is then removed.
            if (destroyOnEnter)
            {
                // A ParticleSystemDestroyer on the prefab handles the stop and removal itself with
                // the configured delay and time.
                ParticleSystemDestroyer ps = instance.GetComponent<ParticleSystemDestroyer>();
                if (ps != null)
                {
                    ps.StopAndDestroy(destroyDelay, destroyTime);
                }
                else
                {
                    // Without that component every child particle system is stopped, so no new
                    // particles are emitted, and the object is destroyed after destroyTime
                    // seconds.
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
            // Exit-time destruction acts on the instance spawned by the latest enter of this
            // behaviour.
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
