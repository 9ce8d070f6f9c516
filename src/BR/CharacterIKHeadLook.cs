/*
 * Drives the Animator's look-at IK from a single weight. In each IK pass the weight is copied into
 * an animator float parameter and used as the look-at weight, and the head is aimed at the target
 * transform when the weight is nonzero. The weight can be set directly, or eased toward a target
 * over time by a coroutine that LerpWeight starts unless the lock flag is set. The Animator is
 * only fetched in Start, so IK does nothing before then.
 */
using System.Collections;
using UnityEngine;

namespace BR {
    [RequireComponent(typeof(Animator))]
    public class CharacterIKHeadLook : MonoBehaviour {
        private Animator m_animator;
        [SerializeField]
        [Range(0f, 1f)]
        private float m_weight;
        [SerializeField]
        private Transform m_lookAtRoot;
        [SerializeField]
        private int m_parameterHash;
        private bool m_lockNewInterpolation = false;

        public float weight {
            get {
                return m_weight;
            }
            set {
                m_weight = value;
            }
        }

        public Transform lookAtRoot {
            get {
                return m_lookAtRoot;
            }
            set {
                m_lookAtRoot = value;
            }
        }

        public int parameterHash {
            get {
                return m_parameterHash;
            }
            set {
                m_parameterHash = value;
            }
        }

        public bool lockNewIntepolation {
            get {
                return m_lockNewInterpolation;
            }
            set {
                m_lockNewInterpolation = value;
            }
        }

        void Start() {
            m_animator = GetComponent<Animator>();
        }

        void OnAnimatorIK() {
            if (m_animator != null) {
                // m_parameterHash is used as the animator parameter ID, so the animator's
                // parameter follows the IK weight.
                m_animator.SetFloat(m_parameterHash, m_weight);
                m_animator.SetLookAtWeight(m_weight);
                // The target position is skipped when the weight is zero or no target is assigned.
                if (m_weight != 0f && m_lookAtRoot != null) {
                    m_animator.SetLookAtPosition(m_lookAtRoot.position);
                }
            }
        }

        public void LerpWeight(float target, float time) {
            // Each unlocked call starts its own coroutine, and coroutines that are already running
            // are not stopped by this call or by the lock.
            if (m_lockNewInterpolation == false) {
                StartCoroutine(LerpWeightRoutine(target, time));
            }
        }

        private IEnumerator LerpWeightRoutine(float target, float time) {
            float t = 0f;
            float orig = m_weight;

            // A time of zero or less skips the loop. Otherwise the weight moves from orig toward
            // target by elapsed time, e.g. orig 0, target 1, time 0.5 and frames of 0.1s give 0,
            // 0.2, 0.4 and so on.
            while (t < time) {
                m_weight = Mathf.Lerp(orig, target, t / time);
                yield return null;
                t += Time.deltaTime;
            }

            // The loop exits before writing its last step, so this sets the exact target.
            m_weight = target;
        }
    }
}
