/*
 * Fades the alpha of the "_TintColor" property on the renderer's material to zero over fadeTime,
 * updating every 0.1 seconds. Each enable first restores the alpha recorded in Awake, then starts
 * the fade again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BusRush.MiniGame
{
    public class LightningFadeOut : MonoBehaviour
    {
        [SerializeField]private float fadeTime = 0.5f;
        private Renderer lineRenderer;
        private float elapsedTime;
        private float initialAlpha;

        private void Awake()
        {
            lineRenderer = GetComponent<Renderer>();

            // Renderer.material gives this renderer its own material instance, so the fade touches
            // only this object. The initial alpha is captured once.
            initialAlpha = lineRenderer.material.GetColor("_TintColor").a;
        }

        private void OnEnable()
        {
            elapsedTime = 0;
            Color newColor = lineRenderer.material.GetColor("_TintColor");
            newColor.a = initialAlpha;
            lineRenderer.material.SetColor("_TintColor", newColor);
            StartCoroutine(FadeOut());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator FadeOut()
        {
            elapsedTime = 0;

            // percent starts at 0, so the loop body runs at least once.
            float percent = elapsedTime / fadeTime;
            while (percent < 1)
            {
                yield return new WaitForSeconds(0.1f);
                percent = Mathf.Clamp01(elapsedTime / fadeTime);
                Color newColor = lineRenderer.material.GetColor("_TintColor");
                // Alpha is 1 minus percent. For example, 0.25 seconds into a 0.5-second fade gives
                // 0.5. The loop stops when percent reaches 1, leaving alpha at 0.
                newColor.a = 1f - percent;
                lineRenderer.material.SetColor("_TintColor", newColor);
            }
        }

        // Update is called once per frame
        void Update()
        {
            elapsedTime += Time.deltaTime;
        }
    }

}
