/*
 * Emits a particle system's bursts by hand so each particle gets a color picked at random from
 * m_colors. OnEnable turns off the emission module and copies its bursts. LateUpdate fires each
 * burst once, when system time reaches that burst's time. All bursts are re-armed when a looping
 * system wraps around or time passes the duration.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleBurstRandomColor : MonoBehaviour{
    [SerializeField]
    private Color[] m_colors = { Color.white };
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
    private ParticleSystem.Burst[] m_bursts;
    private bool[] m_burstUsed;
    private float m_lastTime;

    private void OnEnable(){
        ParticleSystem.EmissionModule emission = particleSystem.emission;
        emission.enabled = false;
        m_bursts = new ParticleSystem.Burst[emission.burstCount];
        emission.GetBursts(m_bursts);
        m_burstUsed = new bool[m_bursts.Length];
        for (int i = 0; i < m_burstUsed.Length; ++i){
            m_burstUsed[i] = false;
        }
        m_lastTime = particleSystem.time;
    }

    private void LateUpdate(){
        // On a looping system, time moving backwards means a new cycle has started.
        if ((particleSystem.loop && particleSystem.time < m_lastTime) || particleSystem.time > particleSystem.duration){
            for (int i = 0; i < m_burstUsed.Length; ++i){
                m_burstUsed[i] = false;
            }
        }
        for (int i = 0; i < m_bursts.Length; ++i){
            if (!m_burstUsed[i] && particleSystem.time >= m_bursts[i].time){
                // The particle count is drawn between the burst's min and max counts.
                int count = (int) Random.Range(m_bursts[i].minCount, m_bursts[i].maxCount);
                for (int j = 0; j < count; ++j){
                    // The start color is set before every single-particle emit, so each particle
                    // can get a different color.
                    particleSystem.startColor = m_colors[Random.Range(0, m_colors.Length)];
                    particleSystem.Emit(1);
                }
                m_burstUsed[i] = true;
            }
        }
        m_lastTime = particleSystem.time;
    }
}
