/*
 * Starts a particle system at a random point in its cycle: with a 4 s duration and a random value
 * of 0.25, it begins at 1 s.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleRandomizeStartTime : MonoBehaviour{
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

    private void Awake(){
        particleSystem.time = particleSystem.duration * Random.value;
    }
}
