/*
 * On each physics step, shifts every live particle by the parent Rigidbody's velocity scaled per
 * local axis. Particles therefore keep part of the body's motion along chosen axes.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleInheritVelocityAxis : MonoBehaviour{
    [SerializeField]
    private Vector3 m_inheritVelocityScale;
    [SerializeField]
    private float m_minimumSpeed;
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

    private Rigidbody m_rigidbody;
    public Rigidbody rigidbody{
        get{
            if (m_rigidbody == null){
                m_rigidbody = GetComponentInParent<Rigidbody>();
            }
            return m_rigidbody;
        }
        set { m_rigidbody = value; }
    }
    public Vector3 inheritVelocityScale{
        get { return m_inheritVelocityScale; }
        set { m_inheritVelocityScale = value; }
    }
    private ParticleSystem.Particle[] m_particles;

    private void Awake(){
        // Sized once to the system's particle limit so GetParticles can fill it without
        // allocating.
        m_particles = new ParticleSystem.Particle[particleSystem.maxParticles];
    }

    void FixedUpdate() {
        if (!rigidbody){
            return;
        }
        // Velocity is moved into the body's local space for per-axis scaling, then back to world
        // space. Inside FixedUpdate, Time.deltaTime is the fixed step.
        Vector3 v = rigidbody.transform.InverseTransformVector(rigidbody.velocity);
        v.Scale(m_inheritVelocityScale);
        Vector3 offset = rigidbody.transform.TransformVector(v) * Time.deltaTime;
        int particleCount = particleSystem.GetParticles(m_particles);
        //overwrite each active particle so it changes position with velocity
        for (int i = 0; i < particleCount; i++){
            m_particles[i].position += offset;
        }
        particleSystem.SetParticles(m_particles, particleCount);
    }
}
