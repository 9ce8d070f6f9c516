/*
 * Classifies the first touch as a tap or as up to two swipes, at most one horizontal and one
 * vertical, and raises the static Swipe and Touch events. Holding for maxSwipeTime without
 * swiping, or releasing without a swipe, raycasts from the main camera against this object's layer
 * and reports the hit point through Touch. Swipe distance is measured in centimetres of screen
 * travel, and the Game's currentDirection suppresses a first swipe that repeats the current
 * heading. Game and camera are fetched in OnEnable and cleared in OnDisable.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class SwipeTouchController : MonoBehaviour
    {
        public static event System.Action<Direction> Swipe;
        public static event System.Action<Vector3> Touch;

        /// <summary>
        /// deltaAngle shifts each direction sector's boundaries by 25 degrees.
        /// </summary>
        private float deltaAngle = 25;

        private bool swiping = false;
        private bool sentVertical;
        private bool sentHorizontal;
        private Vector2 lastPosition;
        private Vector2 startPosition;
        private Vector2 startMousePosition;

        /// <summary>
        /// After the first swipe, a second one is accepted only until 0.75 seconds of held time has
        /// passed.
        /// </summary>
        private float doubleSwipeTime = 0.75f;
        private float doubleSwipeElapsedTime;
        private float maxSwipeTime = 0.3f;
        private float elapsedTime;

        /// <summary>
        /// Minimum travel, in centimetres, before a movement counts as a swipe.
        /// </summary>
        private float minSwipeMagnitude = 0.15f;
        /// <summary>
        /// A second swipe's angle must differ from the first one's by at least 18 degrees.
        /// </summary>
        private float minDoubleSwipeAngleDifference = 18f;

        private Vector2 swipeStartPosition;
        private bool swipeStarted;
        private bool touchStarted;
        private bool swipeEnd;
        private float lastAngle;

        private Game _game;

        private Camera mainCamera;

        private void OnEnable()
        {
            _game = FindObjectOfType<Game>();
            mainCamera = Camera.main;
        }

        private void OnDisable()
        {
            _game = null;
            mainCamera = null;
        }

        void Update()
        {
            ReadTouch();
        }

        private void ReadTouch()
        {
            // Both events are invoked without null checks, so input is read only while each has a
            // subscriber.
            if (Swipe != null && Touch != null && Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);

                // A new touch resets all per-gesture state, but only when no gesture is still
                // marked as started.
                if (!swipeStarted && touch.phase == TouchPhase.Began)
                {
                    swipeStartPosition = touch.position;
                    sentVertical = false;
                    sentHorizontal = false;
                    swipeStarted = true;
                    touchStarted = true;
                    swipeEnd = false;
                    doubleSwipeElapsedTime = 0.0f;
                    elapsedTime = 0.0f;
                }
                else if ((touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) && !swipeEnd)
                {
                    // Held time counts only frames in the Moved or Stationary phase.
                    elapsedTime += Time.deltaTime;

                    if (sentVertical || sentHorizontal)
                    {
                        // Once a swipe has been sent, the rest of the gesture is ignored after
                        // doubleSwipeTime of further holding.
                        if (doubleSwipeElapsedTime >= doubleSwipeTime)
                            return;
                        doubleSwipeElapsedTime += Time.deltaTime;
                    }
                    else if(elapsedTime >= maxSwipeTime)
                    {
                        // A 0.3-second hold with no swipe becomes a tap. Setting swipeEnd stops
                        // later frames, and clearing touchStarted stops a second Touch on release.
                        // The swipe check below still runs in this same frame.
                        swipeEnd = true;
                        touchStarted = false;

                        // Construct a ray from the current touch coordinates
                        Ray ray = mainCamera.ScreenPointToRay(touch.position);
                        RaycastHit hitInfo;
                        // Only hits within 200 units on this object's layer raise Touch.
                        if (Physics.Raycast(ray, out hitInfo, 200f, 1 << gameObject.layer))
                        {
                            Touch(hitInfo.point);
                        }
                    }

                    var deltaStart = touch.position - swipeStartPosition;

                    // Pixels divided by dpi gives inches, and times 2.54 gives centimetres. For
                    // example, 60 pixels at 320 dpi is about 0.48 cm, which passes the 0.15
                    // threshold.
                    if ((deltaStart.magnitude / Screen.dpi * 2.54f) > minSwipeMagnitude)
                    {
                        // Vector2.Angle is unsigned, from 0 to 180 degrees.
                        float angle = Vector2.Angle(Vector2.right, deltaStart);

                        // A negative cross-product z means the drag points below the x axis, so
                        // the angle is mirrored into the 180 to 360 range. A straight-down drag
                        // gives 90, then 270.
                        if (Vector3.Cross(Vector3.right, deltaStart).z < 0)
                            angle = 360f - angle;

                        if (sentHorizontal || sentVertical)
                        {
                            // A second swipe too close in angle to the first is dropped for this
                            // frame, and the gesture keeps running.
                            if (Mathf.Abs(angle - lastAngle) < minDoubleSwipeAngleDifference)
                                return;
                        }

                        // With deltaAngle 25 the sectors are Down 245–335, Right above 335 or
                        // below 65, Up 65–155 and Left 155–245. An angle exactly on a boundary
                        // matches none of them.
                        if (angle > 270f - deltaAngle && angle < 360f - deltaAngle)
                        {
                            if (sentVertical == false)
                            {
                                // A first swipe matching the game's current direction is skipped.
                                // Once a horizontal swipe has been sent, Down is allowed
                                // regardless.
                                if (_game.currentDirection != Direction.Down || sentHorizontal)
                                {
                                    lastAngle = angle;
                                    Swipe(Direction.Down);
                                    // Moving the start point makes the second swipe measure its
                                    // travel from here.
                                    swipeStartPosition = touch.position;
                                    sentVertical = true;
                                    // With both axes sent, the gesture is finished.
                                    if (sentHorizontal)
                                        swipeEnd = true;
                                }
                            }
                        }
                        else if (angle > (360f - deltaAngle) || angle < (90f - deltaAngle))
                        {
                            // Same pattern for Right: one horizontal swipe per gesture, and the
                            // current-direction check is waived after a vertical swipe.
                            if (sentHorizontal == false)
                            {
                                if (_game.currentDirection != Direction.Right || sentVertical)
                                {
                                    lastAngle = angle;
                                    Swipe(Direction.Right);
                                    swipeStartPosition = touch.position;
                                    sentHorizontal = true;
                                    if (sentVertical)
                                        swipeEnd = true;
                                }
                            }
                        }
                        else if ((angle > (90f - deltaAngle)) && (angle < (180f - deltaAngle)))
                        {
                            // Up mirrors Down, sharing the one-vertical-swipe limit.
                            if (sentVertical == false)
                            {
                                if (_game.currentDirection != Direction.Up || sentHorizontal)
                                {
                                    lastAngle = angle;
                                    Swipe(Direction.Up);
                                    swipeStartPosition = touch.position;
                                    sentVertical = true;
                                    if (sentHorizontal)
                                        swipeEnd = true;
                                }
                            }
                        }
                        else if ((angle > (180f - deltaAngle)) && (angle < (270f - deltaAngle)))
                        {
                            // Left mirrors Right, sharing the one-horizontal-swipe limit.
                            if (sentHorizontal == false)
                            {
                                if (_game.currentDirection != Direction.Left || sentVertical)
                                {
                                    lastAngle = angle;
                                    Swipe(Direction.Left);
                                    swipeStartPosition = touch.position;
                                    sentHorizontal = true;
                                    if (sentVertical)
                                        swipeEnd = true;
                                }
                            }
                        }
                    }
                }
                else if(swipeStarted || touchStarted)
                {
                    // Reached on Ended or Canceled, and also while the finger is still down once
                    // swipeEnd is set. Touch fires only if the hold timeout has not already
                    // reported it and no swipe was sent.
                    if (touchStarted && !sentVertical && !sentHorizontal)
                    {
                        // Construct a ray from the current touch coordinates
                        Ray ray = mainCamera.ScreenPointToRay(touch.position);
                        RaycastHit hitInfo;
                        if (Physics.Raycast(ray, out hitInfo, 200f, 1 << gameObject.layer))
                        {
                            Touch(hitInfo.point);
                        }
                    }

                    // Clearing both flags means the next gesture needs a fresh Began phase.
                    swipeEnd = true;
                    swipeStarted = false;
                    touchStarted = false;
                }
            }
        }

    }
}
