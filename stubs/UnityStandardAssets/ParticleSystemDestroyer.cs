// Stand-in for Standard Assets' ParticleSystemDestroyer (UnityStandardAssets.Utility): after the delay it stops the
// object's particle systems, then destroys the object after the given time, on game time.
using System.Collections;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class ParticleSystemDestroyer : MonoBehaviour
    {
        public void StopAndDestroy(float delay, float time)
        {
            StartCoroutine(StopAndDestroyRoutine(delay, time));
        }

        IEnumerator StopAndDestroyRoutine(float delay, float time)
        {
            if (delay > 0f) yield return new WaitForSeconds(delay);
            foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
                particle.Stop();
            Destroy(gameObject, time);
        }
    }
}
