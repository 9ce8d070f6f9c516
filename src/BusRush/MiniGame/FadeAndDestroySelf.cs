/*
 * Fades a particle effect and then a sprite, driven by a coroutine that wakes every 0.1 seconds.
 * In the first phase the emission rate falls linearly from its start value to zero over fadeTime.
 * Then the phase flips, the root object is optionally scheduled for destruction after destroyTime,
 * and the sprite's alpha falls to zero over that same time. Update advances elapsedTime, which the
 * coroutine reads and resets at the phase change. Disabling stops the coroutine, and enabling
 * restarts it from zero.
 */
using System.Collections;
using UnityEngine;

namespace BusRush.MiniGame
{
    public class FadeAndDestroySelf : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteToFade;
        [SerializeField] private float fadeTime = 5;
        [SerializeField] private float destroyTime = 3;
        [SerializeField] private bool destroy = true;

        float elapsedTime = 0;

        float startEmissionRate;

        bool destroying;

        ParticleSystem particleSystem;
        // Use this for initialization
        void Awake()
        {
            particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                // The start rate is read once in Awake, so a re-enable after a full fade ramps
                // down again from the original rate, not from zero.
                startEmissionRate = particleSystem.emissionRate;
            }
        }

        private void OnEnable()
        {
            elapsedTime = 0;
            StartCoroutine(FadeRoutine());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator FadeRoutine()
        {
            float percent = 0;
            // Clearing destroying here lets a re-enabled object begin again in the emission phase.
            destroying = false;

            float startAlpha = 1f;
            Color newColor = Color.white;

            if (spriteToFade)
            {
                // Starting alpha and color are sampled when the coroutine starts. With no sprite
                // assigned, the defaults are never used.
                startAlpha = spriteToFade.color.a;
                newColor = spriteToFade.color;
            }

            while (true)
            {
                if (!destroying)
                {
                    // For example, with fadeTime 5 and 2.5 seconds elapsed, percent is 0.5 and the
                    // emission rate is half its start value.
                    percent = Mathf.Clamp01(elapsedTime / fadeTime);
                    if (percent < 1)
                    {
                        if (particleSystem != null)
                        {
                            particleSystem.emissionRate = Mathf.Lerp(startEmissionRate, 0, percent);
                        }
                    }
                    else
                    {
                        if (particleSystem != null)
                        {
                            particleSystem.emissionRate = 0;
                        }
                        destroying = true;
                        // Resetting elapsedTime makes the sprite fade measure destroyTime from the
                        // phase change.
                        elapsedTime = 0;
                        // Destroys transform.root, the topmost ancestor, not just this object. The
                        // alpha fade runs over the same destroyTime, so it nears zero as
                        // destruction happens.
                        if (destroy)
                            Destroy(transform.root.gameObject, destroyTime);
                    }
                }
                else
                {
                    percent = Mathf.Clamp01(elapsedTime / destroyTime);
                    if (spriteToFade)
                    {
                        newColor.a = Mathf.Lerp(startAlpha, 0, percent);
                        spriteToFade.color = newColor;
                    }
                }

                // The loop never exits by itself; it ends only when the object is disabled or
                // destroyed. Values therefore step at most every 0.1 seconds.
                yield return new WaitForSeconds(0.1f);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Time accrues every frame, apart from the coroutine's 0.1-second ticks, so percent
            // reflects real elapsed time.
            elapsedTime += Time.deltaTime;
        }
    }
}
