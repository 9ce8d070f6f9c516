/*
 * Reads the first touch and converts its travel since the swipe start into a Direction through
 * CheckAngle, passing it to the Game's TrySwipe. Only swipes the Game accepts advance the gesture.
 * With _double set, a touch can land two accepted swipes, the second measured from a new start
 * point; otherwise one ends it. On release, any remaining long-enough movement is tried once more,
 * and a short one sends Direction.None.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class SwipeV2Controller : MonoBehaviour
    {
        private float deltaAngle = 25;
        private Vector2 swipeStartPosition;
        private bool swipeStarted;
        private bool swipeEnd;
        private float minSwipeMagnitude = 0.2f;

        [SerializeField] private bool _double = true;

        public static event System.Action<Direction> Swipe;

        private Game _game;

        private Game game => _game == null ? _game = FindObjectOfType<Game>() : _game;
        private bool _swipedOnce;

        private void OnEnable()
        {
            _swipedOnce = false;
            swipeStarted = false;
        }

        private void OnDisable()
        {
            _game = null;
        }

        void Update()
        {
            ReadTouch();
        }

        /// <summary>
        /// Uses the same 0–360 angle and the same four sectors as SwipeTouchController. It returns
        /// false on an exact boundary angle or when the Game rejects the swipe.
        /// </summary>
        bool CheckAngle(Vector2 deltaStart)
        {
            bool inputWasSuccess = false;
            float angle = Vector2.Angle(Vector2.right, deltaStart);

            if (Vector3.Cross(Vector3.right, deltaStart).z < 0)
                angle = 360f - angle;

            if (angle > 270f - deltaAngle && angle < 360f - deltaAngle)
            {
                inputWasSuccess = game.TrySwipe(Direction.Down);
            }
            else if (angle > (360f - deltaAngle) || angle < (90f - deltaAngle))
            {
                inputWasSuccess = game.TrySwipe(Direction.Right);
            }
            else if ((angle > (90f - deltaAngle)) && (angle < (180f - deltaAngle)))
            {
                inputWasSuccess = game.TrySwipe(Direction.Up);
            }
            else if ((angle > (180f - deltaAngle)) && (angle < (270f - deltaAngle)))
            {
                inputWasSuccess = game.TrySwipe(Direction.Left);
            }

            return inputWasSuccess;
        }

        private void ReadTouch()
        {
            // Unity's bool conversion treats a missing or destroyed Game as false. This line also
            // fills _game through the property.
            if (!game)
                return;

            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);

                // Beginning a new touch clears _swipedOnce, so each touch can earn its own pair of
                // swipes.
                if (!swipeStarted && touch.phase == TouchPhase.Began)
                {
                    swipeStartPosition = touch.position;
                    swipeStarted = true;
                    swipeEnd = false;
                    _swipedOnce = false;
                }
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    if (!swipeEnd)
                    {
                        var deltaStart = touch.position - swipeStartPosition;
                        // Short-circuiting means CheckAngle, and with it TrySwipe, runs only after
                        // the 0.2 cm threshold is passed. Each frame the threshold holds, it tries
                        // again until a swipe is accepted.
                        if ((deltaStart.magnitude / Screen.dpi * 2.54f) > minSwipeMagnitude && CheckAngle(deltaStart))
                        {
                            if (!_double)
                            {
                                swipeEnd = true;
                                swipeStarted = false;
                            }
                            else
                            {
                                // The next swipe is measured from Input.mousePosition as read at
                                // this moment.
                                swipeStartPosition = Input.mousePosition;

                                if (!_swipedOnce)
                                {
                                    _swipedOnce = true;
                                }
                                else
                                {
                                    // The second accepted swipe ends the gesture.
                                    swipeEnd = true;
                                    swipeStarted = false;
                                }
                            }
                        }
                    }
                }
                else if (swipeStarted)
                {
                    // Reached on Ended or Canceled, or on a Began phase while a swipe is still
                    // marked as started.
                    if (!swipeEnd)
                    {
                        var deltaStart = touch.position - swipeStartPosition;
                        if ((deltaStart.magnitude / Screen.dpi * 2.54f) > minSwipeMagnitude)
                        {
                            // A last swipe attempt on release; whether the Game accepts it does
                            // not change the reset below.
                            CheckAngle(deltaStart);
                        }
                        else
                        {
                            // A short release reports Direction.None. _game is already set because
                            // the game property was read at the top of ReadTouch.
                            _game.TrySwipe(Direction.None);
                        }
                        // Whatever was sent, the gesture ends, and the next one needs a new Began
                        // phase.
                        swipeEnd = true;
                        swipeStarted = false;
                    }
                }
            }
        }
    }
}
