/*
 * Animates this orthographic camera's position, rotation and zoom, eased by
 * Interpolate.EaseInOutSine and driven by unscaled time, so moves still play while the game is
 * paused. Each timed public method stops all running coroutines before starting its own, so a new
 * request cancels the previous one and that one's callback never runs. Compound moves start
 * separate rotate, zoom and move coroutines and call back only after each has finished. Zoom is
 * given as a virtual size, which FitViewport converts to the real orthographicSize for the
 * screen's aspect according to scaleMode, with a fog transform scaled alongside.
 */
using UnityEngine;
using System.Collections;

namespace BusRush.MiniGame {
    [RequireComponent(typeof(Camera))]
    public class CameraAnimator : MonoBehaviour {
        [SerializeField]
        private Camera camera;
        [SerializeField]
        private float virtualAspectRatio;
        [SerializeField]
        private ScaleMode scaleMode;

        /// <summary>
        /// These hold the home pose and size. They keep default values until InitGamera stores
        /// them, and the reset and game-camera moves head back to them.
        /// </summary>
        Vector3 initialPosition;
        Quaternion initialRotation;
        float initialSize;

        [SerializeField]
        private Transform fogTransform;

        public void MoveCamera(Vector3 position, float time, System.Action callback)
        {
            StopAllCoroutines();
            StartCoroutine(MoveCoroutine(position, time, callback));
        }

        IEnumerator MoveCoroutine(Vector3 targetPosition, float time, System.Action callback)
        {
            Vector3 startPosition = transform.position;
            float elapsed = 0;
            float percent = 0;

            // The loop runs until the eased value is 1 or more. The value is taken before elapsed
            // grows, so the first frame uses elapsed 0.
            while (percent < 1)
            {
                percent = Interpolate.EaseInOutSine(0, 1, elapsed, time);
                transform.position = Vector3.Lerp(startPosition, targetPosition, percent);
                yield return null;
                // Unscaled time keeps the move going while Time.timeScale is 0.
                elapsed += Time.unscaledDeltaTime;
            }

            if(callback != null)
                callback();
        }

        /// <summary>
        /// Focus the target.
        /// </summary>
        /// <param name="position">Target position.</param>
        /// <param name="size">Size.</param>
        /// <param name="time">Time.</param>
        /// <param name="callback">Callback.</param>
        public void FocusTarget(Vector3 position, float size, float time, System.Action callback)
        {
            // The camera only rotates toward the point from where it stands; its position does not
            // change.
            Quaternion targetRotation = Quaternion.LookRotation(position - transform.position);
            StopAllCoroutines();
            StartCoroutine(FocusCoroutine(targetRotation, size, time, callback));
        }

        public void FocusTarget(Transform target, float size, float time, System.Action callback)
        {
            Quaternion targetRotation = Quaternion.LookRotation(target.position - transform.position);
            StopAllCoroutines();
            StartCoroutine(FocusCoroutine(targetRotation, size, time, callback));
        }


        IEnumerator FocusCoroutine(Quaternion targetRotation, float size, float time, System.Action callback)
        {
            bool lookFinished = false;
            bool zoomFinished = false;

            // Rotation and zoom run side by side as separate coroutines; their callbacks set
            // flags, and this routine polls both flags each frame.
            StartCoroutine(RotateCoroutine(targetRotation, time, delegate ()
            {
                lookFinished = true;
            }));

            StartCoroutine(ZoomSizeCoroutine(size, time, delegate ()
            {
                zoomFinished = true;
            }));

            while (!lookFinished || !zoomFinished)
                yield return null;

            if (callback != null)
                callback();
        }

        public void LookAt(Transform target, float time, System.Action callback)
        {
            Quaternion targetRotation = Quaternion.LookRotation(target.position - transform.position);
            StopAllCoroutines();
            StartCoroutine(RotateCoroutine(targetRotation, time, callback));
        }

        IEnumerator RotateCoroutine(Quaternion targetRotation, float time, System.Action callback)
        {
            Quaternion startRotation = transform.rotation;
            float elapsed = 0;
            float percent = 0;

            while (percent < 1)
            {
                percent = Interpolate.EaseInOutSine(0, 1, elapsed, time);
                transform.rotation = Quaternion.Lerp(startRotation, targetRotation, percent);
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }

            if (callback != null)
                callback();
        }

        public void ZoomSize(float size, float time, System.Action callback = null)
        {
            StopAllCoroutines();
            StartCoroutine(ZoomSizeCoroutine(size, time, callback));
        }

        IEnumerator ZoomSizeCoroutine(float targetSize, float time, System.Action callback)
        {
            // The start size is read back through GetVirtualSize, so the interpolation runs in the
            // same virtual units that FitViewport takes.
            float startSize = GetVirtualSize();
            float elapsed = 0;
            float percent = 0;

            float startFogScale = fogTransform.localScale.x;
            // Fog scale is linear in the target size: 1.6 at size 0, 1.3 at 5.5 and 1.0 at 11.
            float targetFogScale = -0.054545455f * targetSize + 1.6f;

            // A CloudController, if one exists, gets the same target and duration and animates on
            // its own.
            CloudController cc = FindObjectOfType<CloudController>();

            if (cc != null)
                cc.Zoom(targetFogScale, time);

            while (percent < 1)
            {
                percent = Interpolate.EaseInOutSine(0, 1, elapsed, time);
                FitViewport(Mathf.Lerp(startSize, targetSize, percent));
                fogTransform.localScale = Vector3.one * Mathf.Lerp(startFogScale, targetFogScale, percent);
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }

            if (callback != null)
                callback();
        }

        public void ResetCamera(float time, System.Action callback)
        {
            StopAllCoroutines();
            StartCoroutine(ResetCameraCoroutine(time, callback));
        }

        IEnumerator ResetCameraCoroutine(float time, System.Action callback)
        {
            bool lookFinished = false;
            bool zoomFinished = false;
            bool moveFinished = false;

            StartCoroutine(RotateCoroutine(initialRotation, time, delegate ()
            {
                lookFinished = true;
            }));

            StartCoroutine(ZoomSizeCoroutine(initialSize, time, delegate ()
            {
                zoomFinished = true;
            }));

            StartCoroutine(MoveCoroutine(initialPosition, time, delegate ()
            {
                moveFinished = true;
            }));

            while (!lookFinished || !zoomFinished || !moveFinished)
                yield return null;

            if (callback != null)
                callback();
        }

        IEnumerator SetGameCameraCoroutine(float time, System.Action callback)
        {
            bool lookFinished = false;
            bool zoomFinished = false;
            bool moveFinished = false;

            StartCoroutine(RotateCoroutine(initialRotation, time, delegate ()
            {
                lookFinished = true;
            }));

            // This is the same as the timed reset, except that zoom goes to a fixed virtual size
            // of 5.5 rather than to initialSize.
            StartCoroutine(ZoomSizeCoroutine(5.5f, time, delegate ()
            {
                zoomFinished = true;
            }));

            StartCoroutine(MoveCoroutine(initialPosition, time, delegate ()
            {
                moveFinished = true;
            }));

            while (!lookFinished || !zoomFinished || !moveFinished)
                yield return null;

            if (callback != null)
                callback();
        }

        public void SetGameCamera(float time, System.Action callback = null)
        {
            StopAllCoroutines();
            StartCoroutine(SetGameCameraCoroutine(time, callback));
        }

        /// <summary>
        /// Snaps to the stored pose at once; unlike the timed overload, it stops no coroutines.
        /// </summary>
        public void ResetCamera()
        {
            transform.position = initialPosition;
            transform.rotation = initialRotation;
            FitViewport(initialSize);
        }

        /// <summary>
        /// This must run before the other calls. It fills the camera reference when the field is
        /// unset and records the pose and orthographic size used by the reset moves.
        /// </summary>
        public void InitGamera()
        {
            if (camera == null)
                camera = GetComponent<Camera>();

            initialPosition = transform.position;
            initialRotation = transform.rotation;
            initialSize = camera.orthographicSize;

            FitViewport(initialSize);
        }

        public void Start()
        {
        }

        /// <summary>
        /// Reverses FitViewport: it turns the camera's real orthographicSize back into a virtual
        /// size for the current screen, and for a perspective camera it returns 0.
        /// </summary>
        public float GetVirtualSize()
        {
            float virtualOrthographicSize = 0;
            float aspectRatio = (float)Screen.width / (float)Screen.height;

            if (camera.orthographic)
            {
                switch (scaleMode)
                {
                    case ScaleMode.ScaleAndCrop: // 가로,세로중 짧은 방향을 높이에 적용
                        // With a virtual aspect of 0.5625 and a 0.75 screen, a real size of 7.5
                        // reads back as 10.
                        virtualOrthographicSize = camera.orthographicSize * aspectRatio / virtualAspectRatio;
                        break;
                    case ScaleMode.ScaleToFit: // 가로,세로중 긴 방향을 높이에 적용
                        if (virtualAspectRatio <= aspectRatio)
                        {
                            virtualOrthographicSize = camera.orthographicSize;
                        }
                        else
                        {
                            virtualOrthographicSize = camera.orthographicSize * aspectRatio / virtualAspectRatio;
                        }
                        break;
                    case ScaleMode.StretchToFill: //디바이스 적용없이 설정 값 고정
                        virtualOrthographicSize = camera.orthographicSize;
                        break;
                }
            }
            return virtualOrthographicSize;
        }

        /// <summary>
        /// Converts a virtual size to the real orthographicSize for the screen's current aspect; a
        /// perspective camera is left unchanged.
        /// </summary>
        public void FitViewport(float virtualOrthographicSize)
        {
            float aspectRatio = (float)Screen.width / (float)Screen.height;

            if (camera.orthographic)
            {
                switch (scaleMode)
                {
                    case ScaleMode.ScaleAndCrop: // 가로,세로중 짧은 방향을 높이에 적용
                        // Virtual size 10, virtual aspect 0.5625 and screen aspect 0.75 give 10 ×
                        // 0.5625 / 0.75 = 7.5.
                        camera.orthographicSize = virtualOrthographicSize * virtualAspectRatio / aspectRatio;
                        break;
                    case ScaleMode.ScaleToFit: // 가로,세로중 긴 방향을 높이에 적용
                        // A screen at least as wide as the virtual aspect keeps the size; a
                        // narrower one enlarges it by the same ratio as ScaleAndCrop.
                        if (virtualAspectRatio <= aspectRatio)
                        {
                            camera.orthographicSize = virtualOrthographicSize;
                        }
                        else
                        {
                            camera.orthographicSize = virtualOrthographicSize * virtualAspectRatio / aspectRatio;
                        }
                        break;
                    case ScaleMode.StretchToFill: //디바이스 적용없이 설정 값 고정
                        camera.orthographicSize = virtualOrthographicSize;
                        // This mode also forces the camera's aspect to the virtual one, so the
                        // picture is stretched to the screen.
                        camera.aspect = virtualAspectRatio;
                        break;
                }
            }
        }
    }

}
