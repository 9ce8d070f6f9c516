/*
 * Runs the end-of-run screen for endless mode. It shows the run's coins, poses the player's
 * character at a pivot, and offers doubling the coins through a rewarded ad, plus home, restart
 * and share actions. Start decides whether to hide the double-coins panel, reads whether a high
 * score was made, and spawns the character off-screen, moving it to the pivot one frame later.
 * Home and restart go through the ads service's lose hook before loading the target scene through
 * a loading GUI. The character is destroyed when the screen loses focus or closes and is rebuilt
 * on focus, and focus also resumes a share that waited on a first Facebook login.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using BR;
using Facebook;
using UI;

namespace BR.UI
{
    public class GUIGameOverEndless : GUIBase
    {
        [SerializeField]
        [Header("Serializable Objects")]
        private Transform m_pivotCharacter = null;
        [SerializeField]
        private Text m_textQuantityCoins = null;

        [SerializeField]
        [Header("Double Coins")]
        private Animation m_animationContentDoubleCoins = null;
        [SerializeField]
        private string nameAnimationDisable = default;
        [SerializeField]
        private string nameAnimationDisableInstant = default;
        /// <summary>
        /// Seconds for the double-coins count-up. SumCoinsCounterCoroutine halves this field in
        /// place when the run earned fewer than 100 coins.
        /// </summary>
        [SerializeField]
        [Tooltip("Tiempo para 100 monedas")]
        private float m_timeSumDoubleCoins = 1f;

        [SerializeField]
        private GameObject m_shareButton = null;

        private GameObject m_character = null;
        private bool m_isHighScore;

        /// <summary>
        /// True while a first Facebook login is pending, so Focus can continue the share once the
        /// login has finished.
        /// </summary>
        private bool m_isFirstFacebookLogin = false;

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

            // Hides the double-coins panel at once when no rewarded ad is ready, the run earned no
            // coins, or the remote config flag "rewarded_ad_multiplier_available" is 0.
            if (!AlbeTix.BxAds.instance.IsRewardedAdAvailableToShow() || (int)GameRules.current.coinValue == 0 || AlbeTix.BxRemoteConfig.instance.GetIntProperty("rewarded_ad_multiplier_available", 1) == 0)
            {
                DisactiveDoubleCoinsInstant();
            }

            // Requires a HighscoreChecker in the scene. The flag later decides whether the
            // character plays the sad animation.
            m_isHighScore = FindObjectOfType<Endless.HighscoreChecker>().highscoreMadeInCurrentRun;

            m_textQuantityCoins.text = ((int)GameRules.current.coinValue).ToString();

            InstantiatePlayer(Store.BusInventory.Instance.selectedCharacter);
        }

        private void DisactiveDoubleCoinsInstant()
        {
            m_animationContentDoubleCoins.Play(nameAnimationDisableInstant);
        }

        private void DesactiveDoubleCoins()
        {
            m_animationContentDoubleCoins.Play(nameAnimationDisable);
        }

        public void HomeButtonOnClick()
        {
            // inputActive is cleared first, so repeated taps before the ad callback runs do
            // nothing.
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();

                AlbeTix.BxAds.instance.OnLose(() =>
                {
                    // The extras tell the loading GUI which GUI to open and which scene to load,
                    // here the main menu in the "Home" scene.
                    GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, () => { },
                    new Dictionary<object, object> { { "gui", ConstGUI.mainMenu}, { "sceneName", "Home" }, { "isReplaceBeforeChangeScene", true } });
                });
            }
        }

        public void RestartButtonOnClick()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();

                AlbeTix.BxAds.instance.OnLose(() =>
                {
                    // The mode is set before the scene name is looked up, so GetGameSceneName
                    // returns the endless scene.
                    Configuration.currentGameMode = GameMode.Endless;

                    GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, () =>
                    {
                        GUIManager.instance.DestroyGUI(ConstGUI.gameoverEndless);
                    }, new Dictionary<object, object> { { "gui", ConstGUI.ingameEndless }, { "sceneName", GameManager.Instance.GetGameSceneName(Configuration.currentGameMode) } });
                });

                // Called right after OnLose is requested, not inside its callback.
                AlbeTix.BxAds.instance.OnEnterIngame();
            }
        }

        public void DoubleCoinsButtonOnClick()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();

                inputActive = false;

                AlbeTix.BxAds.instance.ShowRewardedAd((result) =>
               {
                   CallBackReward(result);
               });
            }
        }

        public void CallBackReward(bool result)
        {
            // On a watched ad the coin count-up starts and the reward is broadcast with this GUI
            // as sender. The coin value is then added to the inventory a second time, matching the
            // doubled total shown.
            if (result)
            {
                StartCoroutine(SumCoinsCounterCoroutine());
                Messenger.Broadcast<string, GUIBase>((uint)BusEvent.AdsEvents.RewardedAd, "Received", this);

                m_character.GetComponentInChildren<CharacterArmature>().PlayDoubleRewardAnimation();
                SoundManager.Instance.PlayDoubleReward();

                Store.BusInventory.Instance.AddCurrencyStock(Store.CurrencyType.virtualCoin, (int)GameRules.current.coinValue);

                DesactiveDoubleCoins();

                inputActive = true;
            }
            else
            {
                GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 1);
                // The popup just shown is now the current GUI, so its title and description extras
                // are set after ShowPopup.
                PutExtra(GUIManager.instance.currentGUI, "title", Language.LanguageSettings.GetString("cancelwatchads_title_lbl"), "description", Language.LanguageSettings.GetString("cancelwatchads_description_lbl"));

                // Repeats Start's checks and hides the panel if the ad or the config no longer
                // allows another try.
                if (!AlbeTix.BxAds.instance.IsRewardedAdAvailableToShow() || (int)GameRules.current.coinValue == 0 || AlbeTix.BxRemoteConfig.instance.GetIntProperty("rewarded_ad_multiplier_available", 1) == 0)
                {
                    DisactiveDoubleCoinsInstant();
                }
            }
        }

        IEnumerator SumCoinsCounterCoroutine()
        {
            float elapsed = 0;
            float percentage = 0;
            int coins = (int)GameRules.current.coinValue;
            // Counts from the run's coins up to double. For 40 coins the 1-second time becomes
            // 0.5, and after 0.25 seconds the text shows Lerp(40, 80, 0.5) = 60.
            int coinsTarget = coins * 2;

            if (coins < 100)
            {
                m_timeSumDoubleCoins = m_timeSumDoubleCoins / 2;
            }

            while (percentage != 1)
            {
                // Uses scaled Time.deltaTime, so the count-up follows Time.timeScale.
                elapsed += Time.deltaTime;
                percentage = elapsed / m_timeSumDoubleCoins;

                // Clamping makes percentage exactly 1 on the last frame, which ends the loop with
                // the target shown. "N0" formats it without decimals and with group separators.
                if (percentage > 1)
                {
                    percentage = 1;
                }

                m_textQuantityCoins.text = Mathf.Lerp(coins, coinsTarget, percentage).ToString("N0");
                yield return null;
            }
        }

        public void ShareButtonOnClick()
        {
            // When the player is logged in, the Facebook popup opens with index 3. Otherwise a
            // login starts. If it is not the first login, success retries this method, and after a
            // first login the retry is left to Focus.
            if (Singleton<FacebookManagerBase<Facebook.BusUserData>>.Instance.isPlayerLogged)
            {
                GUIManager.instance.ShowPopup(ConstGUI.facebook, "index", 3);
            }
            else
            {
                m_isFirstFacebookLogin = !Facebook.BusFacebookManager.LoginOnce();
                Singleton<FacebookManagerBase<Facebook.BusUserData>>.Instance.Login((success) =>
                {
                    if (success && !m_isFirstFacebookLogin)
                    {
                        ShareButtonOnClick();
                    }
                });
            }
        }

        public void ShareScreenshotOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // Fades to black over 0.25 seconds and holds at full black. At that point the
            // screenshot popup opens and ContinueGradient releases the hold, so the 0.25-second
            // fade-out runs.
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

        public void InstantiatePlayer(CharacterType type)
        {
            // A trySet of 0 spawns the requested character. Otherwise the trial character is
            // spawned with that set's customization, and the type argument is not used.
            if (GameRules.current.trySet == 0)
            {
                m_character = Instantiate(FindObjectOfType<PrefabManager>().GetCharacter(type).gameObject);
            }
            else
            {
                m_character = Instantiate(FindObjectOfType<PrefabManager>().GetCharacter(GameRules.current.tryCharacter).gameObject);
                string newCustomization = SetManager.Instance.GetCharacterCustomizationString(GameRules.current.trySet);
                m_character.GetComponent<BusRushCharacter>().customization.ChangeByCustomizationString(newCustomization);
            }
            // Placed far from the view so the first frame is not seen before WaitAnimatePlayer
            // moves it to the pivot.
            m_character.transform.position = new Vector3(1000, 0, 0);
            m_character.transform.rotation = m_pivotCharacter.rotation;
            // Turning off the motor object and making the rigidbody kinematic keeps the model a
            // static display that gameplay and physics do not move.
            m_character.GetComponent<BusRushCharacter>().motor.gameObject.SetActive(false);
            m_character.GetComponent<Rigidbody>().isKinematic = true;
            StartCoroutine(WaitAnimatePlayer(m_isHighScore));
            FixClothHair(m_character);
        }

        IEnumerator WaitAnimatePlayer(bool isHighScore)
        {
            yield return null;
            if (!isHighScore)
            {
                m_character.GetComponentInChildren<CharacterArmature>().PlaySadAnimation();
            }
            m_character.transform.position = m_pivotCharacter.position;
        }

        private void FixClothHair(GameObject character)
        {
            Cloth cloth = character.GetComponentInChildren<Cloth>();
            if (cloth != null)
            {
                // Toggling the Cloth component off and on restarts its simulation after the spawn
                // and transform changes above.
                cloth.enabled = false;
                cloth.enabled = true;
            }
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

        public override void LostFocus()
        {
            base.LostFocus();

            // The character is a scene object, not part of the GUI, so it is removed whenever
            // another GUI takes focus. Focus recreates it.
            if (m_character != null)
            {
                Destroy(m_character);
            }
        }

        public override void Focus()
        {
            base.Focus();

            // Finishes a share that started with a first Facebook login once the player is logged
            // in.
            if (m_isFirstFacebookLogin && Singleton<FacebookManagerBase<Facebook.BusUserData>>.Instance.isPlayerLogged)
            {
                m_isFirstFacebookLogin = false;
                ShareButtonOnClick();
            }
            if (m_character == null)
            {
                InstantiatePlayer(Store.BusInventory.Instance.selectedCharacter);
            }
        }

        public override void OnCancel()
        {
            HomeButtonOnClick();
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            AlbeTix.BxAds.instance.OnExitIngame();

            // Only one follow-up runs, in this order: the daily gift popup, the push prompt,
            // otherwise the rating check.
            if (GUIDailyGift.isDailyGiftAvailable())
            {
                GUIManager.instance.ShowPopup(ConstGUI.dailyGift);
            }
            else if (PushManager.Instance.IsTimeToPush())
            {
                PushManager.Instance.ShowPush();
            }
            else
            {
                GUIRate.CheckShowRate("GameOver");
            }
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            if (m_character != null)
            {
                Destroy(m_character);
            }
        }
    }
}
