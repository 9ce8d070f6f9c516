/*
 * Drives the settings screen: sound toggles, the language picker, and sign-in to Google Play Games
 * (through SocialManager), Facebook and Game Center. It also handles cloud save and load with
 * confirmation popups, and revoking consent. Cloud results arrive as Messenger events, subscribed
 * in Awake and removed in OnDestroy, and each shows a message sub-GUI on the current GUI.
 * Asynchronous actions clear inputActive while they run, so repeated taps are ignored.
 * CheckAuthenticated is the shared entry point that signs in when needed before any cloud action.
 */
using System;
using System.Collections.Generic;
using BR.Facebook;
using BR.GPGS;
using AlbeTix;
using Facebook;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Language;
using Language.Components;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using SystemLanguage = Language.SystemLanguage;

namespace BR.UI
{
    public class GUIConfig : global::UI.GUIBase
    {
        [SerializeField]
        private Toggle m_sfx;

        [SerializeField]
        private Toggle m_music;

        [SerializeField]
        private StringTMSettings m_LanguageName;

        [Header("Panel Selection Platform")]
        [SerializeField]
        private GameObject m_panelIOS;
        [SerializeField]
        private GameObject m_panelAndroid;

        [Header("Google Login Button")]
        [SerializeField]
        private Image m_bgButton;
        [SerializeField]
        private Sprite m_bglogin, m_bgSignout;
        [SerializeField]
        private StringTMSettings m_lastSavedText;

        [Header("Facebook Login Button")]
        [SerializeField]
        private GameObject m_facebookButton;
        [SerializeField]
        private TextMeshProUGUI m_connectText, m_disconnectText;

        [Header("GameCenter Login Button")]
        [SerializeField]
        private Image btn_gamecenter;

        [Header("GDPR Consent Button")]
        [SerializeField]
        private GameObject btn_consent;

        /// <summary>
        /// Date text of the last cloud save, filled by DownloadLastDataSaved. Empty means no date
        /// is shown, and sign-out resets it to empty.
        /// </summary>
        private string m_lastDataCloud = string.Empty;

        private SystemLanguage[] m_languageSupported;
        /// <summary>
        /// Index of the active language within m_languageSupported. It stays -1 if the active
        /// language is not in that list.
        /// </summary>
        private int currentLanguage = -1;

        protected override void Awake()
        {
            base.Awake();
            // Subscribed here and removed in OnDestroy, so the three cloud callbacks stay
            // registered for the object's whole lifetime.
            AddListeners();
        }

        protected override void Start()
        {
            base.Start();
            
            btn_consent.SetActive(BxAds.instance.isConsentAccepted());
            
            // The Android panel is shown and the iOS panel hidden on every platform.
            m_panelAndroid.SetActive(true);
            m_panelIOS.SetActive(false);

            // Without a SoundManager, each toggle keeps the value set on it in the scene.
            m_sfx.isOn = SoundManager.Instance != null ? SoundManager.Instance.sfxEnabled : m_sfx.isOn;
            m_music.isOn = SoundManager.Instance != null ? SoundManager.Instance.musicEnabled : m_music.isOn;

            // Listeners are attached only after isOn is set, so setting the initial values does
            // not call OnToggleSFX or OnToggleMusic or play a click.
            m_sfx.onValueChanged.AddListener(this.OnToggleSFX);
            m_music.onValueChanged.AddListener(this.OnToggleMusic);

            m_languageSupported = LanguageSettings.GetLanguagesSupported();
            // No break, so a list with repeated entries leaves the last matching index.
            for (int i = 0; i < m_languageSupported.Length; i++)
            {
                if (m_languageSupported[i] == LanguageSettings.currentLanguage)
                {
                    currentLanguage = i;
                }
            }

            UpdateLanguageText();

            var isIniciate = SocialManager.Instance.authenticated;
            UpdateSpriteButton(isIniciate);
            UpdateLastDataText();
            // When the player is not signed in this makes no request, and the last-saved label
            // stays blank.
            DownloadLastDataSaved(isIniciate);

            m_facebookButton.SetActive(BusFacebookManager.isFacebookActive);
            if(BusFacebookManager.isFacebookActive)
            {
                SetFacebookButtonText();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        /// <summary>
        /// Adds the listeners.
        /// </summary>
        void AddListeners()
        {
            Messenger.AddListener<bool>((uint)BusEvent.CloudEvents.SaveOnCloud, SaveOnCloudCallback);
            Messenger.AddListener<bool>((uint)BusEvent.CloudEvents.LoadFromCloud, LoadFromCloudCallback);
            Messenger.AddListener<bool>((uint)BusEvent.CloudEvents.DeleteSavedCloud, DeleteSavedCloudCallback);
        }

        /// <summary>
        /// Removes the listeners.
        /// </summary>
        void RemoveListeners()
        {
            Messenger.RemoveListener<bool>((uint)BusEvent.CloudEvents.SaveOnCloud, SaveOnCloudCallback);
            Messenger.RemoveListener<bool>((uint)BusEvent.CloudEvents.LoadFromCloud, LoadFromCloudCallback);
            Messenger.RemoveListener<bool>((uint)BusEvent.CloudEvents.DeleteSavedCloud, DeleteSavedCloudCallback);
        }

        /// <summary>
        /// On success it shows a message and then fetches the new last-saved date. On failure it
        /// only shows a message. Both paths cast currentGUI to GUISubGUIBase, so the current GUI
        /// must be of that type.
        /// </summary>
        void SaveOnCloudCallback(bool success)
        {
            if (success)
            {
                Dictionary<object, object> extras = new Dictionary<object, object>();
                extras.Add("descriptionId", "global_savedSuccess_lbl");
                ((GUISubGUIBase)GUIManager.instance.currentGUI).ShowSubGui(0, extras);
                DownloadLastDataSaved(success);
            }
            else
            {
                Dictionary<object, object> extras = new Dictionary<object, object>();
                extras.Add("descriptionId", "global_savedfailed_lbl");
                ((GUISubGUIBase)GUIManager.instance.currentGUI).ShowSubGui(0, extras);
            }
        }

        void LoadFromCloudCallback(bool success)
        {
            if (success)
            {
                Dictionary<object, object> extras = new Dictionary<object, object>();
                extras.Add("descriptionId", "global_downloadSaveSuccess_lbl");
                ((GUISubGUIBase)GUIManager.instance.currentGUI).ShowSubGui(0, extras);
            }
            else
            {
                Dictionary<object, object> extras = new Dictionary<object, object>();
                extras.Add("descriptionId", "global_downloadSaveFailed_lbl");
                ((GUISubGUIBase)GUIManager.instance.currentGUI).ShowSubGui(0, extras);
            }
        }

        /// <summary>
        /// The result is ignored. Passing false makes DownloadLastDataSaved do nothing, so the
        /// displayed date stays as it was.
        /// </summary>
        void DeleteSavedCloudCallback(bool success)
        {
            DownloadLastDataSaved(false);
        }

        public void CloseButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(null, false);
        }

        public void PricacyPolicyButtonOnClick()
        {
            Application.OpenURL(PrivacyPolicyUtil.GetGameUrl());
        }

        public void LanguageButtonOnClick()
        {
            // The close_callback refreshes the language label after popup 46 closes, so a language
            // picked there shows up on this screen.
            GUIManager.instance.ShowPopup(46, "close_callback",
                 new Action(() =>
                 {
                     UpdateLanguageText();
                 }));
        }

        public void RateButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // Uses the market_url remote config value, falling back to the built-in store link
            // when it is not set.
            Application.OpenURL(BxRemoteConfig.instance.GetStringProperty("market_url", "https://play.google.com/store/apps/details?id=com.example.app"));
        }


        public void ShareButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // Sends the localized shared_message followed by the store link on a new line.
            NativeShare.Share(LanguageSettings.GetString("shared_message") + "\n" + "https://play.google.com/store/apps/details?id=com.example.app", null, null, string.Empty, "text/html", false, "Select sharing app");
        }


        public void AchivementButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            SocialManager.Instance.ShowAchievementsUI();
        }

        public void LeaderBoardButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            SocialManager.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
        }

        public void OnToggleMusic(bool value)
        {
            SoundManager.Instance.PlayButtonGeneric();

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.musicEnabled = value;
            }
        }

        public void OnToggleSFX(bool value)
        {
            SoundManager.Instance.PlayButtonGeneric();

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.sfxEnabled = value;
            }
        }

        /// <summary>
        /// Call to signin and signout Facebook
        /// </summary>
        public void FacebookLogin()
        {
            if(inputActive)
            {
                if (Singleton<FacebookManagerBase<BusUserData>>.Instance.isPlayerLogged)
                {
                    Singleton<FacebookManagerBase<BusUserData>>.Instance.Logout();
                    SetFacebookButtonText();
                }
                else
                {
                    inputActive = false;
                    Singleton<FacebookManagerBase<BusUserData>>.Instance.Login((bool success) =>
                    {
                        this.WaitAndCall(() =>
                        {
                            inputActive = true;
                        }, 1, false);

                        SetFacebookButtonText();
                    });
                }
            }
        }

        void SetFacebookButtonText()
        {
            // A non-null localUser counts as connected and shows the disconnect text. Otherwise
            // the connect text is shown.
            if(Singleton<FacebookManagerBase<BusUserData>>.Instance.localUser != null)
            {
                m_connectText.enabled = false;
                m_disconnectText.enabled = true;
            }
            else
            {
                m_disconnectText.enabled = false;
                m_connectText.enabled = true;
            }
        }

        /// <summary>
        /// Call to signin and signout Google Play
        /// </summary>
        public void GoogleLoginButtonOnClick()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();

                if (SocialManager.Instance.authenticated)
                {
                    SocialManager.Instance.Signout();
                    m_lastDataCloud = string.Empty;
                    UpdateLastDataText();
                    UpdateSpriteButton(false);
                }
                else
                {
                    CheckAuthenticated();
                }

                inputActive = true;
            }
        }

        /// <summary>
        /// Not gated by inputActive. When already signed in it opens the achievements UI directly.
        /// Otherwise it signs in first and opens that UI only on success.
        /// </summary>
        public void GameCenterLogin()
        {
            SoundManager.Instance.PlayButtonGeneric();
            if (SocialManager.Instance.authenticated)
            {
                UpdateSpriteButton(true);
                SocialManager.Instance.ShowAchievementsUI();
                m_lastDataCloud = string.Empty;
            }
            else
            {
                SocialManager.Instance.Authenticate((bool success) =>
                {
                    UpdateSpriteButton(success);

                    if(success)
                    {
                        SocialManager.Instance.ShowAchievementsUI();
                    }
                });
            }
        }

        /// <summary>
        /// Signs in if needed, then opens the saved-game picker. A confirmed selection goes through
        /// LoadFromCloud, which checks inputActive. That flag is set back to true only after
        /// ShowSelectSavedGameUI returns, so the confirmation opens only if the picker reports its
        /// result after that.
        /// </summary>
        public void ShowCloud()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();
                CheckAuthenticated((success) =>
                {
                    if (success)
                    {
                        SocialManager.Instance.ShowSelectSavedGameUI((status) =>
                        {
                            if (status == GooglePlayGames.BasicApi.SavedGame.SelectUIStatus.SavedGameSelected)
                            {
                                LoadFromCloud();
                            }
                        });
                    }
                    inputActive = true;
                });
            }
        }

        public void SaveOnCloud()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();
                CheckAuthenticated((success) =>
                {
                    if (success)
                    {
                        // The extras are passed as alternating key/value arguments. PutExtra
                        // writes them to whatever GUI is current, so it must come after ShowPopup
                        // has opened the confirmation.
                        GUIManager.instance.ShowPopup(32, "index", 2);
                        GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "titleId", "guiconfirmsavedcloud_title_lbl",
                            "descriptionId", "guiconfirmsavedcloud_description_lbl",
                            "closePressYes", false,
                                "callback", new Action<bool>((isOk) =>
                                {
                                    // Only a Yes answer shows the uploading message and starts the
                                    // upload. The outcome then arrives later through
                                    // SaveOnCloudCallback.
                                    if (isOk)
                                    {
                                        Dictionary<object, object> extras = new Dictionary<object, object>();
                                        extras.Add("descriptionId", "global_uploading_lbl");
                                        ((GUISubGUIBase)GUIManager.instance.currentGUI).ShowSubGui(3, extras);

                                        SocialManager.Instance.SaveOnCloud();
                                    }
                                }));
                    }

                    inputActive = true;
                });
            }
        }

        public void LoadFromCloud()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();
                CheckAuthenticated((success) =>
                {
                    if (success)
                    {
                        GUIManager.instance.ShowPopup(32, "index", 2);
                        GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "titleId", "guiconfirmdownloadcloud_title_lbl",
                            "descriptionId", "guiconfirmdownloadcloud_description_lbl",
                            "descriptionExtra", new object[] { m_lastDataCloud },
                            "closePressYes", false,
                                "callback", new Action<bool>((isOk) =>
                                {
                                    if (isOk)
                                    {
                                        Dictionary<object, object> extras = new Dictionary<object, object>();
                                        extras.Add("descriptionId", "global_downloading_lbl");
                                        ((GUISubGUIBase)GUIManager.instance.currentGUI).ShowSubGui(3, extras);
                                        SocialManager.Instance.LoadFromCloud();
                                    }
                                }));
                    }

                    inputActive = true;
                });
            }
        }

        public override void OnCancel()
        {
            base.OnCancel();
            CloseButtonOnClick();
        }

        /// <summary>
        /// When already signed in, it reports true at once and leaves the sprite and date
        /// untouched. Otherwise it signs in, updates the sprite, fetches the date when sign-in
        /// succeeded, and then reports the result. The callback is optional.
        /// </summary>
        void CheckAuthenticated(Action<bool> loginCallback = null)
        {
            if (!SocialManager.Instance.authenticated)
            {
                SocialManager.Instance.Authenticate((success) =>
                {
                    UpdateSpriteButton(success);
                    DownloadLastDataSaved(success);

                    if (loginCallback != null)
                    {
                        loginCallback(success);
                    }
                });
            }
            else if (loginCallback != null)
            {
                loginCallback(true);
            }
        }

        void UpdateSpriteButton(bool authenticated)
        {
            m_bgButton.sprite = authenticated ? m_bglogin : m_bgSignout;
        }

        /// <summary>
        /// With false it does nothing. With true the date arrives asynchronously and the label is
        /// refreshed from inside the callback.
        /// </summary>
        void DownloadLastDataSaved(bool authenticated)
        {
            if (authenticated)
            {
                SocialManager.Instance.GetLastDataSaved(lastDate =>
                {
                    m_lastDataCloud = lastDate;
                    UpdateLastDataText();
                });
            }
        }

        void UpdateLastDataText()
        {
            // A date fills the guiconfig_lastsaved_lbl text, with the date as its argument.
            // Otherwise the id is cleared and the text set to a single space.
            if (!string.IsNullOrEmpty(m_lastDataCloud))
            {
                m_lastSavedText.SetIdString("guiconfig_lastsaved_lbl", m_lastDataCloud);
            }
            else
            {
                m_lastSavedText.SetIdString(string.Empty);
                m_lastSavedText.SetText(" ");
            }
        }

        void UpdateLanguageText()
        {
            m_LanguageName.SetIdString(GetLanguageNameId(LanguageSettings.currentLanguage));
        }

        /// <summary>
        /// Any language without a case here returns an empty id. ChineseTraditional maps to
        /// "language_zh".
        /// </summary>
        string GetLanguageNameId(SystemLanguage systemLanguage)
        {
            string idString = string.Empty;
            switch (systemLanguage)
            {
                case SystemLanguage.English:
                    idString = "language_en";
                    break;
                case SystemLanguage.Spanish:
                    idString = "language_es";
                    break;
                case SystemLanguage.German:
                    idString = "language_de";
                    break;
                case SystemLanguage.French:
                    idString = "language_fr";
                    break;
                case SystemLanguage.Italian:
                    idString = "language_it";
                    break;
                case SystemLanguage.Portuguese:
                    idString = "language_pt";
                    break;
                case SystemLanguage.Russian:
                    idString = "language_ru";
                    break;
                case SystemLanguage.ChineseTraditional:
                    idString = "language_zh";
                    break;
                case SystemLanguage.Korean:
                    idString = "language_ko";
                    break;
                case SystemLanguage.Danish:
                    idString = "language_da";
                    break;
                case SystemLanguage.Hindi:
                    idString = "language_hi";
                    break;
                case SystemLanguage.Japanese:
                    idString = "language_ja";
                    break;
                case SystemLanguage.Norwegian:
                    idString = "language_no";
                    break;
                case SystemLanguage.Polish:
                    idString = "language_pl";
                    break;
                case SystemLanguage.Swedish:
                    idString = "language_sv";
                    break;
                case SystemLanguage.Thai:
                    idString = "language_th";
                    break;
                case SystemLanguage.Turkish:
                    idString = "language_tr";
                    break;
                case SystemLanguage.Dutch:
                    idString = "language_nl";
                    break;
            }

            return idString;
        }
        
        /// <summary>
        /// A true result means consent was revoked. It then signs out if signed in, clears the
        /// stored nickname, saves the player prefs, turns off analytics collection and revokes ad
        /// consent. A false result changes nothing.
        /// </summary>
        public void ShowConsentPopup()
        {
            GUIManager.instance.ShowPopup(32, "index", 6);
            GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI,
                "callback", new Action<bool>((RevokedConsent) =>
                {
                    if (RevokedConsent)
                    {
                        if (SocialManager.Instance.authenticated)
                        {
                            SocialManager.Instance.Signout();
                        }

                        Configuration.nicknameUser = string.Empty;
                        FilePlayerPrefs.Save();
                        FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
                        BxAds.instance.RevokeConsent();
                    }
                }));
        }
    }
}
