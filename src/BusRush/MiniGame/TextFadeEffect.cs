/*
 * Shows a string on several text meshes after a delay, then over the given duration slides the
 * text transform from zero to offset while fading every mesh's alpha from 1 to 0, and destroys the
 * whole GameObject when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BusRush.MiniGame
{
    public class TextFadeEffect : MonoBehaviour
    {
        [SerializeField] private TextMesh[] textMeshes;
        [SerializeField] private Transform textTransform;

        public void ShowText(string text, float delay, float duration, Vector3 offset, bool overAll)
        {
            if (overAll)
            {
                gameObject.AddComponent<SetRenderQueue>().queue = 3025;
            }
            StartCoroutine(AnimateTextCoroutine(text, delay, duration, offset));
        }

        private IEnumerator AnimateTextCoroutine(string text, float delay, float duration, Vector3 offset)
        {
            float elapsed = 0f;
            float percent = 0f;
            while (elapsed < delay)
            {
                yield return null;
                // The delay counts unscaled time but the fade uses scaled time, so with a time
                // scale of 0 the delay still passes while the fade does not advance.
                elapsed += Time.unscaledDeltaTime;
            }
            Color[] colors = new Color[textMeshes.Length];
            for (int i = 0; i < textMeshes.Length; i++)
            {
                textMeshes[i].text = text;
                // Each mesh's own color is saved so that only its alpha changes during the fade.
                colors[i] = textMeshes[i].color;
            }
            elapsed = 0f;
            // The loop runs one frame past percent 1; both Lerp calls clamp, so that last frame
            // stays at the offset with alpha 0.
            while (percent <= 1f)
            {
                yield return null;
                elapsed += Time.deltaTime;
                percent = elapsed / duration;
                textTransform.localPosition = Vector3.Lerp(Vector3.zero, offset, percent);
                for(int i = 0; i < textMeshes.Length; i++)
                {
                    colors[i].a = Mathf.Lerp(1f, 0f, percent);
                    textMeshes[i].color = colors[i];
                }
            }
            Destroy(gameObject);
        }
    }
}
