/*
 * Two-game promotion panel driven by remote config. Start reads "games_in_double_ad" as
 * ';'-separated ids and looks each id up in m_DoubleSettings. The first id's prefab goes into
 * m_Position1 and the second id's into m_Position2. If the value is empty or has an empty entry,
 * the object is deactivated instead. Clicking a game logs an event, opens its URL, reports through
 * CrossPromotionAnalytics, and closes the panel with onClose. The continue path calls onContinue
 * instead, and both paths destroy the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlbeTix.CrossPromotion
{
    public class DoubleView : ACPView
    {
        [Serializable]
        public class DoubleSetting
        {
            public string id;
            public string gameName;
            public string fileName;
            public string url;
            public Button prefab;
        }

        /// <summary>
        /// Settings that were actually instantiated, in slot order. It can hold zero, one or two
        /// entries depending on which ids matched.
        /// </summary>
        List<DoubleSetting> m_DoubleSetting = new List<DoubleSetting>();
        public Action onClose;
        public Action onContinue;
        [SerializeField]
        RectTransform m_Position1;
        [SerializeField]
        RectTransform m_Position2;
        [SerializeField]
        GameObject m_ContinueButton;
        [SerializeField]
        List<DoubleSetting> m_DoubleSettings;
        [SerializeField]
        GameObject m_InfoPanel;
        GameObject m_InfoPanelInstance;

        public static bool IsDoubleCrosspromotionActive()
        {
            return FirebaseRemoteConfigManager.Instance.GetValueBool("double_crosspromotion_active");
        }

        private void Start()
        {
            string games = FirebaseRemoteConfigManager.Instance.GetValueString("games_in_double_ad");

            if (string.IsNullOrEmpty(games) == false)
            {
                string[] idGames = games.Split(';');
                // Example: "a;b" gives ["a","b"] and shows both slots. "a;" or "a;;b" contain an
                // empty entry, so the panel is hidden.
                if (idGames.Length > 0 && idGames.Contains(string.Empty) == false)
                {
                    DoubleSetting doubleSetting = m_DoubleSettings.Find(x => x.id == idGames[0]);
                    if (doubleSetting != null)
                    {
                        Button button = Instantiate(doubleSetting.prefab, m_Position1);
                        m_DoubleSetting.Add(doubleSetting);
                        button.onClick.AddListener(Promotion1OnClick);
                        RectTransform rect = button.transform as RectTransform;
                        // Zero anchors, unit anchors and zero offsets stretch the button to fill
                        // its slot exactly.
                        rect.anchorMin = Vector2.zero;
                        rect.anchorMax = Vector2.one;
                        rect.anchoredPosition = Vector2.zero;
                        rect.sizeDelta = Vector2.zero;
                    }

                    doubleSetting = m_DoubleSettings.Find(x => x.id == idGames[1]);
                    if (doubleSetting != null)
                    {
                        Button button = Instantiate(doubleSetting.prefab, m_Position2);
                        m_DoubleSetting.Add(doubleSetting);
                        button.onClick.AddListener(Promotion2OnClick);
                        RectTransform rect = button.transform as RectTransform;
                        rect.anchorMin = Vector2.zero;
                        rect.anchorMax = Vector2.one;
                        rect.anchoredPosition = Vector2.zero;
                        rect.sizeDelta = Vector2.zero;
                    }

                    // Logged whenever the id list is well formed, even if neither id matched a
                    // setting.
                    AnalyticsEventSender.Instance.LogEvent("bx_splash_shown");
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        protected override void Update()
        {
            base.Update();

            // The Cancel input acts as continue only while the continue button is shown and no
            // info panel is open, so Cancel then closes the info panel first.
            if(Input.GetButtonDown("Cancel") && IsContinueButtonActive() && IsInfoPanelActive() == false)
            {
                ContinueButtonOnClick();
            }
        }

        public void Promotion1OnClick()
        {
            AdClicked(m_DoubleSetting[0]);
        }

        public void Promotion2OnClick()
        {
            // Uses the last entry rather than index 1 because, if only the second id matched, the
            // list has a single entry and that entry belongs to slot 2.
            AdClicked(m_DoubleSetting[m_DoubleSetting.Count - 1]);
        }

        void AdClicked(DoubleSetting setting)
        {
            AnalyticsEventSender.Instance.LogEvent("bx_splash_clicked", "game_clicked", setting.gameName);
            Application.OpenURL(setting.url);
            // Sends the setting's URL as the destination, "0" for both mode and experiment, and
            // the enum name of AdType.LoadScreen as the type, rather than a code from
            // CrossPromotionAnalytics' GetType.
            FindObjectOfType<CrossPromotionAnalytics>().SendRequest(Application.identifier, setting.url, setting.fileName, "0", CrossPromotionManager.Instance.proxy.GetApplicationLanguage(), "0", CrossPromotionManager.Instance.proxy.GetCountry(), AdType.LoadScreen.ToString());
            ClosePromotion();
        }

        public void ClosePromotion()
        {
            // onClose fires after an ad click, while onContinue fires on continue, so callers can
            // tell the two exits apart.
            if (onClose != null)
            {
                onClose();
            }
            Destroy(gameObject);
        }

        public void ShowContinueButton()
        {
            m_ContinueButton.SetActive(true);
        }

        public void ContinueButtonOnClick()
        {
            if(onContinue != null)
            {
                onContinue();
            }
            Destroy(gameObject);
        }

        public void CloseInfoPanelButtonOnClick()
        {
            if(m_InfoPanelInstance != null)
            {
                Destroy(m_InfoPanelInstance);
            }
        }

        public void ShowInfoPanel()
        {
            // The info panel is instantiated at most once, at scene root with no parent.
            // Destroying it lets the next call create a fresh one.
            if(m_InfoPanelInstance == null)
            {
                m_InfoPanelInstance = Instantiate(m_InfoPanel);
            }
        }

        public bool IsContinueButtonActive()
        {
            return m_ContinueButton.activeSelf;
        }

        public bool IsInfoPanelActive()
        {
            // A destroyed instance compares equal to null in Unity, so this returns false once
            // CloseInfoPanelButtonOnClick has run.
            return m_InfoPanelInstance != null && m_InfoPanelInstance.activeSelf;
        }
    }
}
