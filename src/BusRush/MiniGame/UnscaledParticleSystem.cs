/*
 * Advances the particle system and its children by unscaled time each frame, so particles keep
 * moving while the time scale is 0.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class UnscaledParticleSystem : MonoBehaviour
    {
        private ParticleSystem particleSystem;

        void Start()
        {
            particleSystem = GetComponent<ParticleSystem>();
        }

        void Update()
        {
            particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
