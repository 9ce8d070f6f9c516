/*
 * Emits particles in proportion to how far a reference transform moves along each of its local
 * axes. The reference is the nearest parent Rigidbody's transform, or this transform when
 * m_useRigidbody is off. Movement is accumulated per axis, whole particles are emitted, and the
 * fractional remainder carries over to later frames.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleEmitDistanceAxis : MonoBehaviour{
    [SerializeField]
    private bool m_useRigidbody = true;
    //The amount of particles to emit per distance per axis
    [SerializeField]
    private Vector3 m_particlesPerDistance;

    private ParticleSystem m_particleSystem;
    public ParticleSystem particleSystem{
        get{
            if (m_particleSystem == null){
                m_particleSystem = GetComponent<ParticleSystem>();
            }
            return m_particleSystem;
        }
        set { m_particleSystem = value; }
    }

    private Transform m_refTransform;
    public Transform refTransform{
        get{
            if (m_refTransform == null){
                if (m_useRigidbody){
                    Rigidbody rb = GetComponentInParent<Rigidbody>();
                    if (rb){
                        m_refTransform = rb.transform;
                    }
                } else{
                    m_refTransform = transform;
                }
            }
            return m_refTransform;
        }
        set { m_refTransform = value; }
    }

    private Vector3 m_lastPosition;
    private Vector3 m_distance;

    private void Start(){
        m_lastPosition = refTransform.position;
    }

    private void LateUpdate(){
        if (!refTransform){
            return;
        }
        int particleCount = 0;
        // The last position expressed in the current local frame is this frame's movement
        // reversed; only its absolute size per axis is used.
        Vector3 deltaPos = refTransform.InverseTransformPoint(m_lastPosition);
        for (int i = 0; i < 3; ++i){
            m_distance[i] += Mathf.Abs(deltaPos[i]);
            //Check if particles per distance is more than 0
            if (m_particlesPerDistance[i] > 0 && m_distance[i] > 0){
                // Example: at 2 particles per unit with 1.3 units accumulated, 2 particles are
                // emitted and 1 unit is removed, leaving 0.3.
                int count = Mathf.Abs(Mathf.FloorToInt(m_distance[i] * m_particlesPerDistance[i]));
                m_distance[i] -= count / m_particlesPerDistance[i];
                particleCount += count;
            }
        }
        particleSystem.Emit(particleCount);
        m_lastPosition = refTransform.position;
    }
}
