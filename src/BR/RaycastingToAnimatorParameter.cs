/*
 * Casts one ray from this object on each physics step and writes the hit's distance, surface
 * normal or point into animator float parameters. Each RaycastParameter entry chooses the hit data
 * and the parameter hashes that receive it: Distance uses the first hash, while Normal and Point
 * use the first three as x, y and z. On a miss, every hash in an entry is reset to the default
 * declared on the animator controller. That default is found by scanning the animator's parameter
 * list. The ray is also drawn in the scene view, with the same length as the cast.
 */
using UnityEngine;

namespace BR {
    public class RaycastingToAnimatorParameter : MonoBehaviour {
        [SerializeField] private float m_distance;
        [SerializeField] private QueryTriggerInteraction m_triggerAction;
        [SerializeField] private LayerMask m_collisionMask;

        [Header("Raycast")]
        [SerializeField] private Vector3 m_direction = Vector3.forward;
        [SerializeField] private bool m_localDirection = true;

        [Header("Animator")] 
        [SerializeField] private Animator m_animator;
        [SerializeField] private RaycastParameter[] m_params;
        [System.Serializable]
        private class RaycastParameter {
            public enum HitOption { Distance, Normal, Point }
            /// <summary>
            /// Distance reads only index 0. Normal and Point read indices 0 to 2, so those entries
            /// need at least three hashes whenever the ray hits.
            /// </summary>
            [SerializeField] public int[] parameterHash;
            [SerializeField] public HitOption hitData;
        }

        private void FixedUpdate() {
            ThrowRaycast();
        }

        public void ThrowRaycast() {
            RaycastHit hit;
            // On a miss, hit holds no data, so its fields are read only when collided is true.
            bool collided = Physics.Raycast(GenerateRay(), out hit, m_distance, m_collisionMask, m_triggerAction);

            Animator a = m_animator;
            foreach(RaycastParameter p in m_params) {
                switch (p.hitData) {
                    case RaycastParameter.HitOption.Distance:
                        if (collided) {
                            a.SetFloat(p.parameterHash[0], hit.distance);
                        } else {
                            // A miss resets the values rather than leaving the last hit's values
                            // in place, so blends driven by them fall back to their rest state.
                            RestoreDefaultAnimatorValue(p.parameterHash);
                        }
                        break;
                    case RaycastParameter.HitOption.Normal:
                        if (collided) {
                            a.SetFloat(p.parameterHash[0], hit.normal.x);
                            a.SetFloat(p.parameterHash[1], hit.normal.y);
                            a.SetFloat(p.parameterHash[2], hit.normal.z);
                        } else {
                            RestoreDefaultAnimatorValue(p.parameterHash);
                        }
                        break;
                    case RaycastParameter.HitOption.Point:
                        if (collided) {
                            a.SetFloat(p.parameterHash[0], hit.point.x);
                            a.SetFloat(p.parameterHash[1], hit.point.y);
                            a.SetFloat(p.parameterHash[2], hit.point.z);
                        } else {
                            RestoreDefaultAnimatorValue(p.parameterHash);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Each hash is looked up separately. Hashes with no matching parameter are skipped, and
        /// Trigger parameters match no case, so they are left unchanged.
        /// </summary>
        private void RestoreDefaultAnimatorValue(int[] hashes) {
            for (int i = 0; i < hashes.Length; i++) {
                int hash = hashes[i];
                AnimatorControllerParameter p = GetAnimatorParameter(hash);
                if (p != null) {
                    switch (p.type) {
                        case AnimatorControllerParameterType.Bool: m_animator.SetBool(hash, p.defaultBool); break;
                        case AnimatorControllerParameterType.Float: m_animator.SetFloat(hash, p.defaultFloat); break;
                        case AnimatorControllerParameterType.Int: m_animator.SetInteger(hash, p.defaultInt); break;
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan on every call that returns the first parameter whose name hash matches, or
        /// null if none does.
        /// </summary>
        private AnimatorControllerParameter GetAnimatorParameter(int parameterHash) {
            foreach (AnimatorControllerParameter p in m_animator.parameters) {
                if (p.nameHash.Equals(parameterHash)) {
                    return p;
                }
            }
            return null;
        }

        private Ray GenerateRay() {
            // With m_localDirection set, m_direction is rotated by this transform, so the default
            // forward follows the object's facing. Otherwise it is used as a world direction.
            return new Ray(transform.position, m_localDirection ? transform.TransformDirection(m_direction) : m_direction);
        }

        private void OnDrawGizmos() {
            Ray r = GenerateRay();
            // The Ray stores a unit direction, so multiplying by m_distance draws exactly the cast
            // range.
            Debug.DrawRay(r.origin, r.direction * m_distance, Color.yellow);
        }
    }
}
