/*
 * Runs the revive screen shown after the player fails, offering a continue paid for with a
 * rewarded ad or with premium coins, which costs one more than the current revive count. Start
 * sets up the cost, the ad button and the countdown length, and subscribes to currency changes.
 * Each Focus starts a coroutine that counts m_elapsed up to m_timeNextGUI and then calls NextGUI
 * to leave for the high-score or game-over screen. The back button, currency changes and popup
 * callbacks adjust the shared m_elapsed and m_resetCounter state.
 */
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BR.Endless;
namespace BR.UI
{
    public abstract class AGUIRevive : global::UI.GUIBase
    {
        #region SerializedField
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0044", Justification = "SerializedField")]
        [Header("Serializable Objects")]
        [SerializeField] Slider m_sliderTimer;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0044", Justification = "SerializedField")]
        [SerializeField] GameObject m_videoButton;
        [SerializeField] GameObject m_coinsButton;
        [Tooltip("Text que muestra la cantidad monedas al revivir")]
        [SerializeField] Text m_textQuantityCoins;
        [SerializeField] Text m_counterText;
        #endregion
        /// <summary>
        /// Set when the countdown should restart from full; Focus consumes it by zeroing m_elapsed.
        /// </summary>
        bool m_resetCounter;
        int m_quantityCoinRevive;
        float m_maxTime;
        float m_minTime;
        /// <summary>
        /// Seconds counted so far; shared by the coroutine, DiscountTimer and Focus, and kept
        /// across focus changes unless a reset is requested.
        /// </summary>
        float m_elapsed;
        #region CONFIG FIELD
        [Header("Settings")]
        [SerializeField] float m_timeNextGUI = 3.0f;
        [SerializeField] float m_timeDiscountPressBack = 0.08f;
        #endregion
        protected override void Start()
        {
            base.Start();
            m_elapsed = 0;
            // Cost grows with each revive: a reviveCount of 2 makes this revive cost 3 coins.
            m_quantityCoinRevive = GameRules.current.reviveCount + 1;
            m_videoButton.SetActive(AlbeTix.BxAds.instance.IsRewardedAdAvailableToShow() && FirebaseRemoteConfigManager.Instance.GetValueBool("rewarded_ad_continue_available"));
            StartUI();
            // A remote "revive_time" overrides the countdown length only when it parses with the
            // invariant culture, so "5.5" gives 5.5 seconds whatever the device locale.
            string revoveTimeParam = AlbeTix.BxRemoteConfig.instance.GetStringProperty ("revive_time", string.Empty);
            float time;
            if (!string.IsNullOrEmpty (revoveTimeParam) && float.TryParse (revoveTimeParam, NumberStyles.Float, CultureInfo.InvariantCulture, out time)) {
                m_timeNextGUI = time;
            }
            // Subscribed here and removed in OnDestroy so a destroyed screen receives no currency
            // events.
            Messenger.AddListener<BR.Store.BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, CurrencyUpdated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener<BR.Store.BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, CurrencyUpdated);
        }

        void CurrencyUpdated(BR.Store.BusCurrency c)
        {
            // Gaining enough premium coins while this screen is open requests a full countdown
            // restart at the next Focus.
            if (c.type == BR.Store.CurrencyType.premiumCoin && BR.Store.BusInventory.Instance.GetCurrencyStock(BR.Store.CurrencyType.premiumCoin) >= Configuration.numberCoinsToRevive)
            {
                m_resetCounter = true;
            }
        }

        public void NextGUI()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // A high score made in this run takes precedence over the mode-specific game-over
            // screen.
            if (FindObjectOfType<HighscoreChecker>() != null && FindObjectOfType<HighscoreChecker>().highscoreMadeInCurrentRun)
            {
                global::UI.GUIManager.instance.ReplaceUI(ConstGUI.highScore);
            }
            else
            {
                switch (Configuration.currentGameMode)
                {
                    case GameMode.Endless:
                        global::UI.GUIManager.instance.ReplaceUI(ConstGUI.gameoverEndless);
                        break;
                    case GameMode.Mission:
                        global::UI.GUIManager.instance.ReplaceUI(ConstGUI.gameoverMissions);
                        break;
                    default:
                        global::UI.GUIManager.instance.ReplaceUI(ConstGUI.gameoverEndless);
                        break;
                }
            }
            // Broadcast after the UI swap, whichever screen was chosen.
            Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameOver);
        }
        void StartUI()
        {
            m_textQuantityCoins.text = m_quantityCoinRevive.ToString();
        }
        void StartTimer()
        {
            if (m_sliderTimer != null)
            {
                // The slider's range is set to the full countdown so it drains from m_maxTime down
                // to m_minTime, which is 0 unless assigned.
                m_sliderTimer.maxValue = m_maxTime = m_timeNextGUI;
                StartCoroutine(SliderTimerCoroutine(m_timeNextGUI));
            }
        }
        IEnumerator SliderTimerCoroutine(float time)
        {
            m_sliderTimer.value = m_minTime;
            float percentaje = 0;
            // The fraction is clamped to exactly 1, which is what ends the loop. With
            // m_timeNextGUI 3 and m_elapsed 1.2, the fraction is 0.4, the counter shows round(1.8)
            // = 2 and the slider sits at 1.8.
            while (percentaje != 1)
            {
                m_elapsed += Time.deltaTime;
                percentaje = m_elapsed / m_timeNextGUI;
                if (percentaje > 1) percentaje = 1;
                m_counterText.text = Mathf.RoundToInt(m_timeNextGUI - m_elapsed).ToString();
                m_sliderTimer.value = Mathf.Lerp(m_maxTime, m_minTime, percentaje);
                yield return null;
            }
            NextGUI();
        }
        void DiscountTimer()
        {
            // Each back press shortens the remaining time by m_timeDiscountPressBack seconds
            // rather than leaving at once.
            m_elapsed += m_timeDiscountPressBack;
        }
        public void ContinueVideoButtonOnClick()
        {
            // The inputActive guard ignores repeated taps, and stopping coroutines halts the
            // countdown so NextGUI cannot fire while the ad plays.
            if (inputActive)
            {
                SoundManager.Instance.PlayButtonGeneric();
                inputActive = false;
                StopAllCoroutines();
                AlbeTix.BxAds.instance.ShowRewardedAd((bool resolution) => { CallBackReward(resolution); });
            }
        }

        public void CallBackReward(bool result)
        {
            if (result)
            {
                // On a rewarded ad, the revive broadcast is sent from the counter-down screen's
                // completion callback, after the UI replacement.
                Messenger.Broadcast((uint)BusEvent.AdsEvents.RewardedAd, "Received", this as global::UI.GUIBase);
                this.WaitAndCall(() =>
                {
                    global::UI.GUIManager.instance.ReplaceUI(ConstGUI.counterDown, () => Messenger.Broadcast((uint)BusEvent.GameStateEvents.Revive, ReviveType.RewardedAd));
                }, 0f);
            }
            else
            {
                // A skipped or failed ad shows a popup whose callback requests a full countdown
                // restart, then re-checks whether the ad button should stay visible.
                global::UI.GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 1);
                global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI, "title", Language.LanguageSettings.GetString("cancelwatchads_title_lbl"),
                "description", Language.LanguageSettings.GetString("cancelwatchads_description_lbl"),
                "callback", new System.Action(
                    () =>
                    {
                        m_resetCounter = true;
                    }
                ));
                m_videoButton.SetActive(AlbeTix.BxAds.instance.IsRewardedAdAvailableToShow() && AlbeTix.BxRemoteConfig.instance.GetIntProperty("rewarded_ad_continue_available", 1) == 1);
            }
        }

        public void ContinueCoinsButtonOnClick()
        {
			SoundManager.Instance.PlayButtonGeneric();
            // The countdown is halted before any branch; the next Focus starts it again.
            StopAllCoroutines();

            if (BR.Store.BusInventory.Instance.GetCurrencyStock(BR.Store.CurrencyType.premiumCoin) >= m_quantityCoinRevive)
            {
                // Coins are spent by adding a negative amount to the stock.
                BR.Store.BusInventory.Instance.AddCurrencyStock(BR.Store.CurrencyType.premiumCoin, -m_quantityCoinRevive);
                global::UI.GUIManager.instance.ReplaceUI(ConstGUI.counterDown, ()=>Messenger.Broadcast((uint)BusEvent.GameStateEvents.Revive, ReviveType.Coins));
            }
            else if (FirebaseRemoteConfigManager.Instance.GetValueBool("buy_premium_coin_direct_in_game"))
            {
                global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", 3);
                global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI,
                                          "productCurrency", BR.Store.CurrencyType.premiumCoin,
												"is_premium_coins_button_available", true,
												"coins_premium_required", (float)(GameRules.current.reviveCount+1));
                // The direct-purchase popup restarts the countdown from full on return, while the
                // plain no-coins popup below lets it resume from the current m_elapsed.
                m_resetCounter = true;
            }
            else
            {
                global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", 1);
                global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI,
                                          "forceRewardOff", true,
                                          "productPrice", (float)m_quantityCoinRevive,
                                          "productCurrency", BR.Store.CurrencyType.premiumCoin,
                                          "inGamePopUp", true);
            }

        }
        public override void OnCancel()
        {
            base.OnCancel();
            if (m_sliderTimer != null)
            {
                // Without a slider there is no countdown to shorten, so back leaves the screen
                // directly.
                DiscountTimer();
            }
            else
            {
                NextGUI();
            }
        }
        public override void Focus()
        {
            base.Focus();
            // The restart request is consumed once, so later focus changes resume rather than
            // restart unless it is set again.
            if (m_resetCounter)
            {
                m_resetCounter = false;
                m_elapsed = 0;
            }
            StartTimer();
        }
    }
}
