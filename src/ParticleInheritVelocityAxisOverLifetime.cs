/*
 * Moves particles along with the parent Rigidbody, scaled per axis by curves evaluated over each
 * particle's age, and steps the system by hand while it is paused. FixedUpdate accumulates the
 * body's movement and the elapsed time, but only while the system is paused. LateUpdate then
 * applies that offset to every particle and advances the simulation by the same time. While the
 * system plays on its own, the accumulators are cleared and the curves are not applied.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleInheritVelocityAxisOverLifetime : MonoBehaviour{
    [SerializeField]
    private AnimationCurve m_x;
    [SerializeField]
    private AnimationCurve m_y;
    [SerializeField]
    private AnimationCurve m_z;
    private ParticleSystem m_particleSystem;
    public  ParticleSystem particleSystem{
        get{
            if(m_particleSystem == null){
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
    private ParticleSystem.Particle[] m_particles;

    private void Awake(){
        m_particles = new ParticleSystem.Particle[particleSystem.main.maxParticles];
        accumOffset = Vector3.zero;
        accumDeltaTime = 0f;
        // Simulate leaves the system paused, which puts it on the hand-stepped path in LateUpdate.
        particleSystem.Simulate(0f, false, false);
    }

    private float accumDeltaTime;
    private Vector3 accumOffset = Vector3.zero;
    private void LateUpdate(){
        if (particleSystem.isPlaying){
            accumOffset = Vector3.zero;
            accumDeltaTime = 0f;
            particleSystem.Simulate(Time.deltaTime, false, true);
        } else{
            int particleCount = particleSystem.GetParticles(m_particles);
            if(particleCount == 0 && particleSystem.isPaused){
                // A paused, empty system past its duration has finished, so it is stopped and the
                // accumulators are cleared.
                if (particleSystem.time >= particleSystem.main.duration){
                    accumOffset = Vector3.zero;
                    accumDeltaTime = 0f;
                    particleSystem.Stop();
                    return;
                }
            } 
            if(particleSystem.isPaused) { 
                if (accumOffset.sqrMagnitude != 0f){
                    // The offset is taken into the body's local space so each curve scales its own
                    // axis, then converted back to world space.
                    Vector3 accumOffsetScaled = rigidbody.transform.InverseTransformVector(accumOffset);
                    for (int i = 0; i < particleCount; ++i){
                        Vector3 scale;
                        // Normalized age runs from 0 at birth to 1 at death: startLifetime 2 with
                        // 0.5 remaining gives 0.75, and the curves are sampled there.
                        float normalizedTime = (m_particles[i].startLifetime >= 0f) ? (1f - (m_particles[i].remainingLifetime / m_particles[i].startLifetime)) : -1f;
                        if(normalizedTime >= 0f){
                            scale.x = m_x.Evaluate(normalizedTime);
                            scale.y = m_y.Evaluate(normalizedTime);
                            scale.z = m_z.Evaluate(normalizedTime);
                            Vector3 scaledOffset = Vector3.Scale(accumOffsetScaled, scale);
                            Vector3 offset = rigidbody.transform.TransformVector(scaledOffset);
                            m_particles[i].position += rigidbody.transform.TransformVector(scaledOffset);
                        }
                    }
                    particleSystem.SetParticles(m_particles, particleCount);
                    accumOffset = Vector3.zero;
                    // Advances the particles by exactly the physics time whose movement was just
                    // applied.
                    particleSystem.Simulate(accumDeltaTime, false, false);
                    accumDeltaTime = 0f;
                } else{
                    particleSystem.Simulate(Time.deltaTime, false, false);
                    accumDeltaTime = 0f;
                }
            }
        }
    }

    private void FixedUpdate(){
        if (!rigidbody || !particleSystem.isPaused){
            return;
        }
        accumOffset += rigidbody.velocity*Time.fixedDeltaTime;
        accumDeltaTime += Time.fixedDeltaTime;
    }
}
