/*
 * Lets the player choose a multiplayer nickname. Start fills the input with the stored nickname,
 * sets the continue button state, reads an optional callback from the "changeUserNameCallback"
 * extra and loads the XML ban list unless NicknameValidation's static data already exists. Input
 * edits reach SetNickname and NicknameCheck. Continue validates the stored name and either saves
 * it, invokes the callback and goes back, or shows a rejection popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using AlbeTix;
using UnityEngine.UI;
using UnityEngine.Networking.Match;
using System;
using UI;

// Extra dictionary names:
// changeUserNameCallback - call after change user name.

namespace BR.UI
{
    public class GUINickNameMultiplayer : GUIBase
    {
        [SerializeField]
        private Button m_continueButton;

        [SerializeField]
        private Graphic[] m_graphicContinueButton;

        [SerializeField]
        private Color m_disableColor;

        [SerializeField]
        private InputField m_nicknameInput;

        [SerializeField]
        private TextAsset m_xmlDocument;

        [SerializeField]
        private int m_characterMin = 4;

        [SerializeField]
        private string m_nickName = string.Empty;

		System.Action m_changeUserNameCallback;

		NicknameValidation m_validate;

        protected override void Start()
        {
            base.Start();
			m_nickName = Configuration.nicknameUser;
            m_nicknameInput.text = m_nickName;
            NicknameCheck(m_nickName);
			m_changeUserNameCallback = GetObjectExtra<System.Action>("changeUserNameCallback");
			m_validate = new NicknameValidation ();
			// The ban list lives in static data, so it is parsed only by the first instance that
			// finds it empty.
			if (NicknameValidation.data == null) {
				m_validate.LoadXMLBanList (m_xmlDocument);
			}
        }

        public void SetNickname(string nickname)
        {
            m_nickName = nickname;
        }

        /// <summary>
        /// Only the length gates the button: with the default minimum of 4, "abc" disables it and
        /// "abcd" enables it. Banned words are checked later, on Continue.
        /// </summary>
        public void NicknameCheck(string nickname)
        {
            if (nickname.Length >= m_characterMin)
            {
                ActiveContinueButton();
            }
            else
            {
                DisableContinueButton();
            }
        }

        private void ActiveContinueButton()
        {
            m_continueButton.enabled = true;
            foreach (Graphic graphic in m_graphicContinueButton)
            {
                graphic.color = Color.white;
            }
        }

        /// <summary>
        /// Disabling the component blocks clicks, and the tint shows the state on every listed
        /// graphic.
        /// </summary>
        private void DisableContinueButton()
        {
            m_continueButton.enabled = false;

            foreach (Graphic graphic in m_graphicContinueButton)
            {
                graphic.color = m_disableColor;
            }
        }

        public void ContinueButtonOnClick()
        {
			SoundManager.Instance.PlayButtonGeneric ();
            if (IsNicknameOk())
            {
                // The name is persisted only after it passes every check.
                Configuration.nicknameUser = m_nickName;
                NicknameOk();
            }
            else
            {
                NicknameNotOk();
            }
        }

        void NicknameOk()
        {
            if(m_changeUserNameCallback != null)
            {
                m_changeUserNameCallback();
            }

			GUIManager.instance.BackUI ();
        }

        void NicknameNotOk()
        {
            GUIManager.instance.ShowPopup(32, "index", 0);
            // Attaches the description id to whatever currentGUI is once ShowPopup has returned.
            GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "descriptionId", "guinicknamebaned_lbl");
        }

        bool IsNicknameOk()
        {
            // The length must reach m_characterMin before any ban check runs.
            bool isAllowed = (m_nickName != string.Empty) && (m_nickName.Length >= m_characterMin);
            if (isAllowed)
            {
                // The remote list is semicolon separated, and empty pieces, such as one left by a
                // trailing ';', are skipped. Matching is a case-insensitive substring test, so
                // "bad" rejects "XBadX".
                string[] nicknameRestrictions = BxRemoteConfig.instance.GetStringProperty("Multiplayer_nickname_banned", string.Empty).Split(';');
                for (int i = 0; i < nicknameRestrictions.Length; i++)
                {
                    if ((nicknameRestrictions[i] != string.Empty) && (m_nickName.ToLower().Contains(nicknameRestrictions[i].ToLower())))
                    {
                        isAllowed = false;
                        break;
                    }
                }

				//checa ainda palavras que estejam contidas na lista ox
				if (m_validate.ContainingWords (m_nickName)) {
					isAllowed = false;
				}
            }
            return isAllowed;
        }

        public override void OnCancel()
        {
			SoundManager.Instance.PlayButtonGeneric ();
            GUIManager.instance.BackUI();
        }
    }
}
