/*
 * A one-button info popup. Start fills the title and description from the extras passed when it
 * was opened, preferring localization ids over literal text, and stores an optional callback.
 * Accepting or cancelling plays a click, runs that callback and then closes the popup unless the
 * extras turned closing off.
 */
using Language.Components;
using System;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIAcceptInfo : GUIBase
    {
        private Action m_callback;
        [SerializeField]
        private StringTMSettings m_titleText;
        [SerializeField]
        private StringTMSettings m_descriptionText;
        private bool m_isClosePressAccept = true;

        protected override void Start()
        {
            base.Start();
            // The title field may be left unassigned in the inspector; in that case every title
            // extra is ignored.
            if (m_titleText != null)
            {
                if (datasExtra.ContainsKey("titleId"))
                {
                    m_titleText.SetIdString(GetStringExtra("titleId", string.Empty));
                }
                else
                {
                    m_titleText.SetText(GetStringExtra("title", string.Empty));
                }
            }
            if (datasExtra.ContainsKey("descriptionId"))
            {
                // With descriptionId, a params object array is passed along as format arguments
                // for the localized string.
                if (datasExtra.ContainsKey("params"))
                {
                    object[] multidescriptionParams = GetObjectExtra<object[]>("params", null);
                    m_descriptionText.SetIdString(GetStringExtra("descriptionId", string.Empty), multidescriptionParams);
                }
                else
                {
                    m_descriptionText.SetIdString(GetStringExtra("descriptionId", string.Empty));
                }
            }
            else
            {
                m_descriptionText.SetText(GetStringExtra("description", string.Empty));
            }

            // Only an explicit closePressAccept extra overrides the default of closing on accept.
            if (datasExtra.ContainsKey("closePressAccept"))
            {
                m_isClosePressAccept = GetBoolExtra("closePressAccept", m_isClosePressAccept);
            }

            m_callback = GetObjectExtra<Action>("callback", null);
        }

        public void AcceptButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            if (m_callback != null)
            {
                m_callback();
            }
            if (m_isClosePressAccept)
            {
                GUIManager.instance.BackUI();
            }
        }

        public override void OnCancel()
        {
            base.OnCancel();
            // Cancel is treated as pressing accept, so the callback runs on back as well.
            this.AcceptButtonOnClick();
        }
    }
}
