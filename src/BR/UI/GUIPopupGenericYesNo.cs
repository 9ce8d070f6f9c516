/*
 * A two-button confirmation popup. Start fills the title and description from the opening extras,
 * preferring localization ids and applying descriptionExtra as format arguments. It also reads
 * whether each answer should close the popup, and an optional callback. Yes and No each play a
 * click, pass true or false to that callback, then close unless disabled; cancel counts as No.
 */
using Language.Components;
using System;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIPopupGenericYesNo : GUIBase
    {
        private Action<bool> m_callback;
        [SerializeField]
        private StringTMSettings m_titleText;
        [SerializeField]
        private StringTMSettings m_descriptionText;
        /// <summary>
        /// Both default to true. The closePressYes and closePressNo extras override them
        /// separately; for example, closePressNo set to false keeps the popup open after No.
        /// </summary>
        private bool m_isCloseYes = true;
        private bool m_isCloseNo = true;

        protected override void Start()
        {
            base.Start();
            if (m_titleText != null)
            {
                if (datasExtra.ContainsKey("titleId"))
                {
                    m_titleText.SetIdString(GetStringExtra("titleId", string.Empty));
                }
                else
                {
                    // The literal title key here is titleText, unlike title in the accept popup.
                    m_titleText.SetText(GetStringExtra("titleText", string.Empty));
                }
            }
            if (datasExtra.ContainsKey("descriptionId"))
            {
                // descriptionExtra, when present, is passed as format arguments to the localized
                // string.
                if (!datasExtra.ContainsKey("descriptionExtra"))
                {
                    m_descriptionText.SetIdString(GetStringExtra("descriptionId", string.Empty));
                }
                else
                {
                    m_descriptionText.SetIdString(GetStringExtra("descriptionId", string.Empty), GetObjectExtra<object[]>("descriptionExtra", null));
                }

            }
            else
            {
                if (!datasExtra.ContainsKey("descriptionExtra"))
                {
                    m_descriptionText.SetText(GetStringExtra("descriptionText", string.Empty));
                }
                else
                {
                    // In this branch, descriptionText is the text and descriptionExtra the
                    // argument array.
                    m_descriptionText.SetText(GetStringExtra("descriptionText", string.Empty), GetObjectExtra<object[]>("descriptionExtra", null));
                }
            }

            if (datasExtra.ContainsKey("closePressYes"))
            {
                m_isCloseYes = GetBoolExtra("closePressYes", m_isCloseYes);
            }

            if (datasExtra.ContainsKey("closePressNo"))
            {
                m_isCloseNo = GetBoolExtra("closePressNo", m_isCloseNo);
            }

            m_callback = GetObjectExtra<Action<bool>>("callback", null);
        }

        public void YesButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            if (m_callback != null)
            {
                // The callback runs before BackUI is called, whatever the close setting.
                m_callback(true);
            }
            if (m_isCloseYes)
            {
                GUIManager.instance.BackUI();
            }
        }

        public void NoButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            if (m_callback != null)
            {
                m_callback(false);
            }
            if (m_isCloseNo)
            {
                GUIManager.instance.BackUI();
            }
        }

        public override void OnCancel()
        {
            base.OnCancel();
            // Back is treated as No, so the callback receives false.
            this.NoButtonOnClick();
        }
    }
}
