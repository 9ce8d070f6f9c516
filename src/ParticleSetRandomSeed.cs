/*
 * On Awake, stops the particle system, which lets its seed be changed. It then sets either the
 * fixed m_seed or a seed derived from Unity's random value. Finally it re-simulates the system and
 * its children from time zero and plays it.
 */
using UnityEngine;

public class ParticleSetRandomSeed : MonoBehaviour{
    [SerializeField]
    private bool useRandom;
    [SerializeField]
    private uint m_seed;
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
        if (!useRandom){        
            particleSystem.Stop();
            particleSystem.randomSeed = m_seed;
        }else{
            particleSystem.Stop();
            particleSystem.randomSeed = (uint)(Random.value*487622300.0f);
        }
        particleSystem.Simulate(0.0f, true, true);
        particleSystem.Play();
    }
}
