/*
 * Two components move objects by script instead of physics: FallToGroundLevel drops its object to
 * y = 0 with growing speed and then removes itself, while Follower drives a hopping walk. Follower
 * keeps each running coroutine in a field so that starting it again stops the previous run first.
 * Its coroutines are a bounce loop that changes only height and tilts child 0 at each landing, an
 * ease of that child back to rest on stop, and a timed move that sets position and facing. The
 * public pause flag ends every loop on its next frame rather than suspending it.
 */
using UnityEngine;
using System.Collections;

namespace BusRush.MiniGame {
    public class FallToGroundLevel : MonoBehaviour
    {
        /// <summary>
        /// When set, Awake snaps y to 0 at once and removes this component without animating the
        /// fall.
        /// </summary>
        public bool instantly;
        private float elapsed;
        private float speed;
        /// <summary>
        /// Seconds of falling allowed before the component removes itself, even if the object is
        /// still above ground.
        /// </summary>
        private float timeOut = 30f;

        private void Awake() {
            if (instantly) {
                Vector3 position = transform.position;
                position.y = 0;
                transform.position = position;
                Destroy(this);
            }
        }

        private void Update() {
            if (transform.position.y > 0 && elapsed <= timeOut) {
                elapsed += Time.deltaTime;
                // Speed gains 9.81 per second, so after one second of falling the object drops
                // about 9.81 units per second. The clamp keeps y between 0 and 100, so the drop
                // stops exactly at 0 and the next frame takes the else branch.
                speed += 9.81f * Time.deltaTime;
                Vector3 position = transform.position;
                position.y = Mathf.Clamp(position.y - (speed*Time.deltaTime), 0, 100);
                transform.position = position;
            } else {
                // Only this component is destroyed; the GameObject stays where it landed.
                Destroy(this);
            }
        }
    }
    public class Follower : MonoBehaviour {
        public Vector3 targetPosition {
            get { return _targetPosition; }
            set { _targetPosition = value; }
        }

        /// <summary>
        /// Handles of running coroutines; each is stopped before it is replaced, so two copies of
        /// the same animation do not run at once.
        /// </summary>
        private Coroutine _bounceCoroutine, _rotateCoroutine, _fixRotateCoroutine, _moveCoroutine;
        private Vector3 _targetPosition = Vector3.zero;

        public bool _debug;
        public AnimationCurve _animationCurve;
        public float yOffset;
        /// <summary>
        /// When true, every coroutine here leaves its loop on the next frame and ends; clearing the
        /// flag later does not resume them.
        /// </summary>
        public bool pause;

        void Start() {
            _targetPosition = transform.position;
        }

        /// <summary>
        /// Picks a new heading for child 0: x tilted to -90, yaw turned 30 to 90 degrees left or
        /// right, and the child offset 0.45 units along that yaw, then eases there over 0.3 s.
        /// </summary>
        private void ChangeDirection()
        {
            Transform pivot = transform.GetChild(0);
            Vector3 yImp = pivot.localRotation.eulerAngles;

            Vector3 positionOffset = Vector3.zero;
            float angle = Random.Range(30f, 90f);
            yImp.x = -90f;
            // Integer Random.Range(-1, 1) returns -1 or 0, and Mathf.Sign(0) is 1, so the turn is
            // negative or positive with even odds.
            yImp.y += (angle * Mathf.Sign(Random.Range(-1, 1)));
            // The constant converts degrees to radians; for a yaw of 90 the offset is (0.45, 0,
            // about 0).
            positionOffset.x = 0.45f * Mathf.Sin(0.0174532924f * yImp.y);
            positionOffset.z = 0.45f * Mathf.Cos(0.0174532924f * yImp.y);

            if (_rotateCoroutine != null)
            {
                StopCoroutine(_rotateCoroutine);
            }
            _rotateCoroutine = StartCoroutine(RotateCoroutine(transform.GetChild(0), yImp, positionOffset, 0.3f));
        }

        /// <summary>
        /// Cancels any tilt or rest animation in progress and restarts the hop loop from the
        /// current position; needs a child at index 0 because the loop calls ChangeDirection.
        /// </summary>
        public void StartBounce() {
            if (_bounceCoroutine != null) {
                StopCoroutine(_bounceCoroutine);
            }
            if (_rotateCoroutine != null)
            {
                StopCoroutine(_rotateCoroutine);
            }
            if (_fixRotateCoroutine != null) { 
                StopCoroutine(_fixRotateCoroutine); 
            }
            _bounceCoroutine = StartCoroutine(BounceRoutine());
        }

        public void StopBounce() {
            if (_bounceCoroutine != null) {
                StopCoroutine(_bounceCoroutine);
            }
            if (_rotateCoroutine != null)
            {
                StopCoroutine(_rotateCoroutine);
            }
            if (_fixRotateCoroutine != null) { 
                StopCoroutine(_fixRotateCoroutine); 
            }
            // Eases child 0 back to identity rotation and zero local offset in 0.3 s; the
            // controller call runs once that ease ends.
            _fixRotateCoroutine = StartCoroutine(FixRotateCoroutine(transform.GetChild(0), Quaternion.identity, Vector3.zero, 0.3f));
        }

        IEnumerator FixRotateCoroutine(Transform pivot, Quaternion targetRotation, Vector3 targetPosition, float duration)
        {
            float percent = 0;
            float elapsed = 0;
            Quaternion startRotation = pivot.transform.localRotation;
            Vector3 startPosition = pivot.transform.localPosition;
            while (percent < 1 && !pause)
            {
                pivot.transform.localRotation = Quaternion.Lerp(startRotation, targetRotation, percent);
                pivot.transform.localPosition = Vector3.Lerp(startPosition, targetPosition, percent);
                elapsed += Time.deltaTime;
                percent = elapsed / duration;
                yield return null;
            }
            // Runs even when pause cut the loop short, so the controller gets this call whether or
            // not the pivot reached rest.
            GetComponent<CharacterController>().PlayMove(-1);
        }

        IEnumerator RotateCoroutine(Transform pivot, Vector3 targetRotation, Vector3 targetPosition, float duration)
        {
            float percent = 0;
            float elapsed = 0;
            Quaternion startRotation = pivot.transform.localRotation;
            Vector3 startPosition = pivot.transform.localPosition;
            while (percent < 1 && !pause)
            {
                pivot.transform.localRotation = Quaternion.Lerp(startRotation, Quaternion.Euler(targetRotation), percent);
                pivot.transform.localPosition = Vector3.Lerp(startPosition, targetPosition, percent);
                elapsed += Time.deltaTime;
                percent = elapsed / duration;
                yield return null;
            }
        }

        /// <summary>
        /// Hops without end: the rise eases from the last landing height to maxHeight over 0.23 s
        /// through the curve, then the fall heads toward 0 until it meets the highest surface found
        /// below.
        /// </summary>
        IEnumerator BounceRoutine() {
            bool up = true;
            float percent = 0,
                  elapsed = 0,
                  duration = 0.23f,
                  maxHeight = 3.0f;
            ChangeDirection();
            Vector3 startPosition = transform.position;
            while (!pause) {
                Vector3 newPosition = transform.position;
                if (up) {
                    newPosition.y = Mathf.Lerp(startPosition.y, maxHeight, _animationCurve.Evaluate(percent));
                    if (percent >= 1) {
                        up = !up;
                        elapsed = 0;
                        percent = 0;
                        startPosition = transform.position;
                    }
                } else {
                    // Casts a 0.25-radius sphere down from 100 units above, only against this
                    // object's own layer; hits inside this object's own hierarchy are skipped, and
                    // ground level 0 is the floor when nothing else is higher.
                    RaycastHit[] hits = Physics.SphereCastAll(newPosition + (Vector3.up * 100), 0.25f, Vector3.down, Mathf.Infinity, 1 << gameObject.layer);
                    float maxPointY = 0;
                    if (hits.Length > 0) {
                        for (int i = 0; i < hits.Length; i++) {
                            if (!hits[i].collider.transform.root.gameObject.Equals(gameObject)) {
                                if (hits[i].point.y > maxPointY) {
                                    maxPointY = hits[i].point.y;
                                }
                            }
                        }
                    }
                    // Mirrors the rise curve, so with a curve running from 0 to 1 the height
                    // starts at startPosition.y when percent is 0 and reaches 0 when percent is 1.
                    newPosition.y = Mathf.Lerp(startPosition.y, 0, 1 - _animationCurve.Evaluate(1 - percent));
                    if (newPosition.y <= maxPointY) {
                        ChangeDirection();
                        up = !up;
                        elapsed = 0;
                        percent = 0;
                        // Landing resets the arc: on a surface topping out at 1.2 the next rise
                        // starts at 1.2 and peaks at 1.8, so hops on top of others stay low
                        // instead of climbing back to 3.
                        maxHeight = maxPointY + 0.6f;                        
                        startPosition = transform.position;
                        startPosition.y = maxPointY;                        
                    }
                }
                // Only y was changed, so horizontal movement already applied to the transform this
                // frame is kept.
                transform.position = newPosition;
                elapsed += Time.deltaTime;
                percent = elapsed / duration;
                yield return null;
            }
        }

        public void Move(Vector3 newPosition, Quaternion newRotation, float moveTime) {
            if (_moveCoroutine != null) { 
                StopCoroutine(_moveCoroutine); 
            }
            _moveCoroutine = StartCoroutine(MovementRoutine(transform, newPosition, newRotation, moveTime));
        }

        public void Move(Vector3 newPosition, float moveTime) {
            // Height is ignored for facing; when the target is straight above, straight below or
            // at the current spot, the flattened direction is zero and the current rotation is
            // kept.
            Vector3 direction = (newPosition - transform.position).normalized;
            direction.y = 0;
            Quaternion rotation;
            if (direction.magnitude > 0) {
                rotation = Quaternion.LookRotation(direction);
            } else {
                rotation = transform.rotation;
            }
            
            Move(newPosition, rotation, moveTime);
        }

        /// <summary>
        /// Percent is clamped to 0..1, so a moveTime of 0 finishes on the first frame that has a
        /// nonzero delta time.
        /// </summary>
        public IEnumerator MovementRoutine(Transform theTransform, Vector3 newPosition, Quaternion targetRotation, float moveTime) {
            Quaternion startRotation = theTransform.rotation;
            Vector3 startPosition = theTransform.position;
            float movingTime = 0.0f, percent = 0;
            while (percent < 1 && !pause) {
                movingTime += Time.deltaTime;
                percent = Mathf.Clamp01(movingTime / moveTime);
                // Quaternion.Lerp clamps its t, so the turn completes after the first third of
                // moveTime while the move runs the full time.
                theTransform.rotation = Quaternion.Lerp(startRotation, targetRotation, percent * 3);        // Faster rotation
                theTransform.position = Vector3.Lerp(startPosition, newPosition, percent);
                yield return null;
            }
        }
    }
}
