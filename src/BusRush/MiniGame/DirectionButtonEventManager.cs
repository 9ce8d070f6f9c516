/*
 * Each frame, raycasts the first touch from a GUI camera against colliders on this object's layer
 * and reads the hit collider's name as a direction button. For a button whose static flag is
 * enabled, it swaps in the vertical or horizontal arrow sprite, rotates that sprite to point the
 * right way, and raises the static ButtonDown event. With no touch, or a touch that is ending,
 * only the inactive sprite shows. Nothing runs until ButtonDown has a subscriber.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class DirectionButtonEventManager : MonoBehaviour
    {
        public static bool rightEnabled = true;
        public static bool leftEnabled = true;
        public static bool upEnabled = true;
        public static bool downEnabled = true;

        public static event System.Action<Direction> ButtonDown;

        private void Awake()
        {
            _lastRotation = new Vector3(0, 180, 0);
        }
        [SerializeField] private Camera GUICamera;
        [SerializeField] private SpriteRenderer _inactiveSprite;
        [SerializeField] private SpriteRenderer _horizontalSprite;
        [SerializeField] private SpriteRenderer _verticalSprite;
        private Vector3 _lastRotation;

        private float _adjustElapsed;

        /// <summary>
        /// The match is on the hit collider's GameObject name. A disabled direction leaves the
        /// sprites and the event untouched.
        /// </summary>
        void ButtonAction(string buttonName, Vector2 position)
        {
            switch (buttonName)
            {
                case "UpButton":
                    if(upEnabled)
                    {
                        _inactiveSprite.enabled = false;
                        _verticalSprite.enabled = true;
                        _horizontalSprite.enabled = false;
                        // Up and Down share the vertical sprite: Up turns it 180 degrees about z
                        // and Down resets it to 0. Left and Right share the horizontal sprite in
                        // the same way, with Right at 180.
                        _verticalSprite.transform.localRotation = Quaternion.Euler(Vector3.forward * 180);
                        // ButtonDown is invoked without a null check; Update only calls
                        // ButtonAction after confirming ButtonDown has a subscriber.
                        ButtonDown(Direction.Up);
                    }
                    break;
                case "DownButton":
                    if (downEnabled)
                    {
                        _inactiveSprite.enabled = false;
                        _verticalSprite.enabled = true;
                        _horizontalSprite.enabled = false;
                        _verticalSprite.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        ButtonDown(Direction.Down);
                    }
                    break;
                case "LeftButton":
                    if (leftEnabled)
                    {
                        _inactiveSprite.enabled = false;
                        _verticalSprite.enabled = false;
                        _horizontalSprite.enabled = true;
                        _horizontalSprite.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        ButtonDown(Direction.Left);
                    }
                    break;
                case "RightButton":
                    if (rightEnabled)
                    {
                        _inactiveSprite.enabled = false;
                        _verticalSprite.enabled = false;
                        _horizontalSprite.enabled = true;
                        _horizontalSprite.transform.localRotation = Quaternion.Euler(Vector3.forward * 180);
                        ButtonDown(Direction.Right);
                    }
                    break;
            }
        }

        void Update()
        {
            // With no subscriber, the whole update is skipped and the sprites keep whatever state
            // they last had.
            if(ButtonDown != null)
            {
                if (Input.touchCount > 0)
                {
                    // Began, Moved and Stationary all count as held, so ButtonDown fires again on
                    // every frame the finger rests on a button.
                    if (Input.GetTouch(0).phase == TouchPhase.Began ||
                        Input.GetTouch(0).phase == TouchPhase.Moved ||
                        Input.GetTouch(0).phase == TouchPhase.Stationary)
                    {
                        // Construct a ray from the current touch coordinates
                        Ray ray = GUICamera.ScreenPointToRay(Input.GetTouch(0).position);
                        RaycastHit hitInfo;
                        // The mask keeps only this object's layer. For example, layer 5 gives 1 <<
                        // 5 = 32.
                        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, 1 << gameObject.layer))
                        {
                            ButtonAction(hitInfo.collider.name, hitInfo.point);
                        }
                    }
                    else
                    {
                        // An ending or canceled touch restores the idle sprite.
                        _inactiveSprite.enabled = true;
                        _verticalSprite.enabled = false;
                        _horizontalSprite.enabled = false;
                    }
                }
                else
                {
                    // No touches at all also restores the idle sprite.
                    _inactiveSprite.enabled = true;
                    _verticalSprite.enabled = false;
                    _horizontalSprite.enabled = false;
                }
            }
        }
    }
}
