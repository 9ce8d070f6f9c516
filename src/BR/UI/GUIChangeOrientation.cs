/*
 * Shows a prompt asking the player to rotate the device, and applies the new screen orientation
 * once the physical orientation matches either of two targets. Start reads the targets, a text id
 * and two callbacks from the GUI extras. OpenGUI runs the open callback, then waits half a second
 * before ActiveIndicator shows the icon for the target and plays the animator state. Update polls
 * the device orientation every frame and fires the completion callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Language;
using Language.Components;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUIChangeOrientation : global::UI.GUIBase
    {
        private Action m_rotationCompleteCallback;
        private DeviceOrientation m_deviceOrientationTarget;
        /// <summary>
        /// Alternative accepted orientation. It defaults to Unknown when the extra is missing.
        /// </summary>
        private DeviceOrientation m_2ndDeviceOrientationTarget;

        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private GameObject m_portraitIcon;
        [SerializeField]
        private GameObject m_landscapeLeftIcon;

        /// <summary>
        /// Guards the completion callback so it fires once, even though Update keeps matching on
        /// every following frame.
        /// </summary>
        private bool m_callbackIsCall;

        string idSetText;
        Action m_codeOpenGui;

        private void Update()
        {
            if (Input.deviceOrientation == m_deviceOrientationTarget ||
                Input.deviceOrientation == m_2ndDeviceOrientationTarget)
            {
                m_portraitIcon.SetActive(false);
                m_landscapeLeftIcon.SetActive(false);
                // The screen follows the matched device orientation (the two enums share its values).
                Screen.orientation = (ScreenOrientation)Input.deviceOrientation;
                // After the first match, later frames still hide the icons and reassign
                // Screen.orientation, but they skip the callback.
                if (m_rotationCompleteCallback != null && !m_callbackIsCall)
                {
                    m_rotationCompleteCallback();
                    m_callbackIsCall = true;
                }
            }
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            if(m_codeOpenGui != null)
            {
                m_codeOpenGui();
            }
            StartCoroutine(InvokeCorroutine());
        }

        /// <summary>
        /// Counts down with unscaled time, so the 0.5 second delay still passes while
        /// Time.timeScale is 0.
        /// </summary>
        IEnumerator InvokeCorroutine()
        {
            var timer = 0.5f;
            while (timer > 0)
            {
                timer -= Time.unscaledDeltaTime;
                yield return null;
            }

            ActiveIndicator();
        }

        protected override void Start()
        {
            m_portraitIcon.SetActive(false);
            m_landscapeLeftIcon.SetActive(false);
            base.Start();

            // Both targets default to Unknown, and the callbacks default to null, when the caller
            // supplies no extras.
            m_deviceOrientationTarget = GetObjectExtra<DeviceOrientation>("device_rotation_target", DeviceOrientation.Unknown);
            m_2ndDeviceOrientationTarget = GetObjectExtra<DeviceOrientation>("2nd_device_rotation_target", DeviceOrientation.Unknown);
            idSetText = GetObjectExtra<string>("id_set_text", null);

            m_rotationCompleteCallback = GetObjectExtra<Action>("change_rotation_complete", null);
            m_codeOpenGui = GetObjectExtra<Action>("code_open_gui", null);
        }

        /// <summary>
        /// Only Portrait and LandscapeLeft show an icon and set its text from idSetText. Every
        /// target, including Unknown, still plays the animator state with the enum's name, for
        /// example "Portrait".
        /// </summary>
        public void ActiveIndicator()
        {
            RectTransform rt = (RectTransform) transform;
            switch (m_deviceOrientationTarget)
            {
                case DeviceOrientation.Unknown:
                    break;
                case DeviceOrientation.Portrait:
                    m_portraitIcon.SetActive(true);
                    m_portraitIcon.GetComponentInChildren<StringLanguageSettings>().SetIdString(idSetText); 
                    break;
                case DeviceOrientation.PortraitUpsideDown:
                    break;
                case DeviceOrientation.LandscapeLeft:
                    m_landscapeLeftIcon.SetActive(true);
                    m_landscapeLeftIcon.GetComponentInChildren<StringLanguageSettings>().SetIdString(idSetText); 
                    break;
                case DeviceOrientation.LandscapeRight:
                    break;
                case DeviceOrientation.FaceUp:
                    break;
                case DeviceOrientation.FaceDown:
                    break;
                default:
                    break;
            }

            m_animator.Play(m_deviceOrientationTarget.ToString());
        }
    }
}
