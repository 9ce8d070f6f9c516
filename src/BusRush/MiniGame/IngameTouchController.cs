/*
 * Turns the first finger's new touch into a world point. A touch counts only if a ray from the GUI
 * camera hits the collider named TouchUICollider, and then a ray from the main camera hits
 * something on this object's layer. That hit point is sent to OnInGameTouch subscribers.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class IngameTouchController : MonoBehaviour
    {
        public static event System.Action<Vector3> OnInGameTouch;

        private Camera _mainCamera;
        /// <summary>
        /// Both cameras are looked up on first use and cached, and a lookup runs again if the
        /// cached camera becomes null.
        /// </summary>
        private Camera mainCamera
        {
            get
            {
                if (_mainCamera == null)
                {
                    _mainCamera = Camera.main;
                }
                return _mainCamera;
            }
        }

        private Camera _GUICamera;
        private Camera GUICamera
        {
            get
            {
                if (_GUICamera == null)
                {
                    _GUICamera = GameObject.Find("GUI Camera").GetComponent<Camera>();
                }
                return _GUICamera;
            }
        }

        void OnEnable()
        {
            if (GUICamera.enabled)
            {
            }

        }

        void Update()
        {
            if (OnInGameTouch != null)
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Began)
                    {
                        Ray GUIray = GUICamera.ScreenPointToRay(touch.position);
                        RaycastHit guiHit;
                        // The GUI ray reaches 22 units, and the mask 1 << 5 tests only layer 5.
                        if (Physics.Raycast(GUIray, out guiHit, 22f, (1 << 5)))
                        {
                            if (guiHit.collider.name == "TouchUICollider")
                            {
                                Ray gameray = mainCamera.ScreenPointToRay(touch.position);
                                RaycastHit gameHit;
                                // The world ray reaches 200 units. A touch on the UI collider that
                                // hits nothing here raises no event.
                                if (Physics.Raycast(gameray, out gameHit, 200f, (1 << this.gameObject.layer)))
                                {
                                    OnInGameTouch(gameHit.point);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
