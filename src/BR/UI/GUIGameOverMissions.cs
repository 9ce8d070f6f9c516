/*
 * Runs the end-of-level screen for mission mode, driven by the Level found in the scene. A
 * progress below 1 counts as a fail and hides the continue and share buttons, while 1 or more
 * counts as a win and hides the home button. Star points go to the progress controller one frame
 * after Start, and its callback plays the incomplete or complete sound. Home, continue and restart
 * go through the ads service's win or lose hook, chosen by the win flag, before loading the levels
 * menu or the mission scene through a loading GUI.
 */
using System.Collections;
using UI;
using UnityEngine;
using System.Collections.Generic;
using Language.Components;
using Facebook;

namespace BR.UI
{
    public class GUIGameOverMissions : GUIBase
    {
        [SerializeField]
        private ProgressController m_progressController = null;
        [SerializeField]
        private GameObject m_buttonContinue = null;
        [SerializeField]
        private GameObject m_buttonHome = null;
        [SerializeField]
        private AudioClip m_audioMissionComplete = null;
        [SerializeField]
        private AudioClip m_audioMissionIncomplete = null;
        [SerializeField]
        private GameObject m_shareButton = null;
        [SerializeField]
        private GameObject m_shareScreenBtn = null;

        [SerializeField]
        [Header("Setting Texts")]
        private StringTMSettings m_titleString = null;
        [SerializeField]
        private StringTMSettings m_descriptionString = null;


        /// <summary>
        /// Set in Start and used to pick OnWin or OnLose for every navigation button.
        /// </summary>
        private bool m_win = false;
        private Level m_level = null;
        private bool m_isFirstFacebookLogin = false;
        private bool m_isShare = false;

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener<bool>((uint)BusEvent.FacebookEvents.Share, OnShare);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener<bool>((uint)BusEvent.FacebookEvents.Share, OnShare);
        }

        protected override void Start()
        {
            base.Start();

            // Requires a Level in the scene. Start reads its progress several times.
            m_level = FindObjectOfType<Level>();
            StartCoroutine(WaitForActiveStars(m_level, () =>
            {
                // Progress below 1 plays the incomplete sound and 3 or more plays the complete
                // sound. Progress from 1 up to below 3 plays neither.
                if (m_level.progress < 1)
                {
                    SoundManager.Instance.PlayOneShot(m_audioMissionIncomplete);
                }
                else if (m_level.progress >= 3)
                {
                    SoundManager.Instance.PlayOneShot(m_audioMissionComplete);
                };
            }));

            if (m_level.progress < 1)
            {
                m_buttonContinue.SetActive(false);
                m_shareButton.SetActive(false);
            }
            else if (m_level.progress >= 1)
            {
                m_buttonHome.SetActive(false);
                m_win = true;
            }

            // The screenshot share button is shown only on a win.
            m_shareScreenBtn.SetActive(m_win);

            StartUI(m_level);

            AlbeTix.BxAds.instance.OnExitIngame();
        }

        public void HomeButtonOnClick()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();

                // Both results lead to the levels menu. Only the ads hook differs.
                if (m_win)
                {
                    AlbeTix.BxAds.instance.OnWin(GoLevelsMenu);
                }
                else
                {
                    AlbeTix.BxAds.instance.OnLose(GoLevelsMenu);
                }
            }
        }

        void GoLevelsMenu()
        {
            // The loading GUI opens the levels menu in the "Home" scene, and its callback destroys
            // this game-over GUI.
            GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, () =>
            {
                GUIManager.instance.DestroyGUI(ConstGUI.gameoverMissions);
            }, new Dictionary<object, object>
            { { "gui", ConstGUI.levelsMenu }, { "sceneName", "Home" }, { "isReplaceBeforeChangeScene", true } });
        }

        public void RestartButtonOnClick()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();

                if (m_win)
                {
                    AlbeTix.BxAds.instance.OnWin(RestartGame);
                }
                else
                {
                    AlbeTix.BxAds.instance.OnLose(RestartGame);
                }

                // Called right after the ads hook is requested, not inside its callback.
                AlbeTix.BxAds.instance.OnEnterIngame();
            }
        }

        void RestartGame()
        {
            // The mode is set before the scene name is looked up, so the mission scene is loaded.
            Configuration.currentGameMode = GameMode.Mission;
            GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, () =>
            {
                GUIManager.instance.DestroyGUI(ConstGUI.gameoverMissions);
            }, new Dictionary<object, object> { { "gui", ConstGUI.ingameMissions }, { "sceneName", GameManager.Instance.GetGameSceneName(Configuration.currentGameMode) } });
        }

        /// <summary>
        /// Same routing as HomeButtonOnClick. On a fail this button is hidden, so it is normally
        /// reached after a win.
        /// </summary>
        public void ContinueButtonOnClick()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();

                if (m_win)
                {
                    AlbeTix.BxAds.instance.OnWin(GoLevelsMenu);
                }
                else
                {
                    AlbeTix.BxAds.instance.OnLose(GoLevelsMenu);
                }
            }
        }

        public void PlayButtonOnClick()
        {
            // Only broadcasts the game start event. No GUI change is made here.
            Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameStart);
        }

        public void ShareButtonOnClick()
        {
            GUIManager.instance.ShowPopup(ConstGUI.facebook, "index", 3);

            if (Singleton<FacebookManagerBase<Facebook.BusUserData>>.Instance.isPlayerLogged)
            {
                GUIManager.instance.ShowPopup(ConstGUI.facebook, "index", 3);
            }
        }

        public void ShareScreenOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // Same gradient sequence as the endless screen. The screenshot popup opens at full
            // black, and ContinueGradient releases the hold for the fade-out.
            GUIGradient.ShowGradient(0.25f, 0, 0.25f, false, true, null, () =>
            {
                GUIManager.instance.ShowPopup(ConstGUI.shareScreenshot, "index", 0);
                GUIGradient.ContinueGradient();
            });
        }

        void OnShare(bool response)
        {
            if (response) m_shareButton.gameObject.SetActive(false);
        }

        IEnumerator WaitForActiveStars(Level level, System.Action callback)
        {
            // Waits one frame before the points are applied to the star display.
            yield return null;
            m_progressController.SetPoints(level.progress, callback);
        }

        private void ShowGUIShareFacebookSuccess()
        {
            GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 4);
            PutExtra(GUIManager.instance.currentGUI, "descriptionId", "shared_facebook_success_lbl");
        }

        private void ShowGUIShareFacebookFailed()
        {
            GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 4);
            PutExtra(GUIManager.instance.currentGUI, "descriptionId", "shared_facebook_failed_lbl");
        }


        public override void Focus()
        {
            base.Focus();
            if (m_isFirstFacebookLogin && Singleton<FacebookManagerBase<Facebook.BusUserData>>.Instance.isPlayerLogged)
            {
                m_isFirstFacebookLogin = false;
                ShareButtonOnClick();
            }
        }

        public override void OpenGUI()
        {
            base.OpenGUI();

            GUIRate.CheckShowRate("GameOver");
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
        }

        public override void OnCancel()
        {
            HomeButtonOnClick();
        }

        private void StartUI(Level level)
        {
            // Progress picks the completed or failed title, and the level number is its argument.
            m_titleString.SetIdString(level.progress >= 1 ? "guigameovermissions_levelcompletetitle_lbl" : "guigameovermissions_levelfailedtitle_lbl", level.levelNumber);

            // Picks the quantity for the next star from maxProgress. Below 1 gives the first
            // star's amount, 1 to below 2 the second, and 2 through 3 the third. Above 3 the
            // number stays -1.
            int number = -1;
            if (level.maxProgress < 1)
            {
                number = level.firstStarQuantity;
            }
            else if (level.maxProgress < 2)
            {
                number = level.secondStarQuantity;
            }
            else if (level.maxProgress <= 3)
            {
                number = level.thirdStarQuantity;
            }

            // The objective id gets the prefix "global_", and the chosen number fills its
            // argument.
            m_descriptionString.SetIdString("global_" + level.objectiveDescription, number);
        }
    }
}
