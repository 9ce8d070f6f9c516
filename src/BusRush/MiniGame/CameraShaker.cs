/*
 * Shakes this object with Perlin-noise offsets along its own right and up axes, around the local
 * position captured in Awake, with the amplitude falling linearly to zero over the duration.
 * ShakeCamera restarts the routine, which computes an offset each frame for LateUpdate to apply
 * and finally restores the captured position.
 */
namespace BusRush.MiniGame {
    using UnityEngine;
    using System.Collections;

    public class CameraShaker : MonoBehaviour {
        Vector3 _originalPosition;
        Vector3 _shakeOffset;
        Coroutine _shakeRoutine;
        bool _isShaking;

        public bool enabled = true;

        private void Awake() {
            _originalPosition = transform.localPosition;
        }

        private void LateUpdate() {
            if(!enabled)
                return;
            // A zero offset leaves the position alone, so nothing is overwritten between shakes.
            if (_shakeOffset.sqrMagnitude != 0) {
                transform.localPosition = _originalPosition + _shakeOffset.x * transform.right + _shakeOffset.y * transform.up;
            }
        }

        public void ShakeCamera(float duration, float magnitude, float speed) {
            if (!enabled)
                return;

            if (_shakeRoutine != null)
            {
                StopCoroutine(_shakeRoutine);
            }

            _shakeRoutine = StartCoroutine(ShakeCameraRoutine(duration, magnitude, speed));
        }

        public IEnumerator ShakeCameraRoutine(float duration, float magnitude, float speed) {
            _isShaking = true;

            float elapsed = 0;
            float randomStart = Random.Range(-1000f, 1000f);
            _shakeOffset = Vector3.zero;

            float randX = Random.Range(-320 * 100f, 320 * 100f);
            float randY = Random.Range(-320 * 100f, 320 * 100f);

            while (elapsed < duration) {
                elapsed += Time.deltaTime;

                float percentComplete = elapsed / duration;
                float damper = 1.0f - percentComplete;

                // speed is how far along the noise the sample travels over the whole shake,
                // starting from a random point.
                float alpha = randomStart + speed * percentComplete;

                _shakeOffset.x = Mathf.PerlinNoise(randX, alpha) * 2 - 1;
                _shakeOffset.y = Mathf.PerlinNoise(randY, alpha) * 2 - 1;

                // The noise, near 0..1, was mapped to -1..1 above, so the peak offset is about
                // magnitude/2 at the start and shrinks to 0 at the end.
                _shakeOffset.x *= magnitude * damper*0.5f;
                _shakeOffset.y *= magnitude * damper * 0.5f;

                yield return null;
            }

            _shakeOffset = Vector3.zero;
            transform.localPosition = _originalPosition;
            _isShaking = false;
        }
    }
}
