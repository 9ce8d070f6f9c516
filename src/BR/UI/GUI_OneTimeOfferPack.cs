/*
 * A time-limited offer screen for one IAP pack. The static CheckIsActiveOneTimeOfferPack decides
 * whether to show the offer from purchase state, remote config values and player progress, and on
 * first success stores a deadline one hour ahead; GetDateToFinish reads that deadline back. The
 * screen fills prices, waiting for an IAP price update when the price is still zero, and counts
 * down to the deadline every frame. Buying starts the purchase, logs it, closes the screen and
 * opens a result popup that receives the close callback.
 */
using Firebase.Analytics;
using Firebase.RemoteConfig;
using System;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;
using BR.Store;
using System.Collections.Generic;
using Language.Components;
using AlbeTix.UnityServicesIAP;

namespace BR.UI
{
    public class GUI_OneTimeOfferPack : GUIBase
    {
        [SerializeField]
        private Text m_timeText;
        [SerializeField]
        private string m_ProductIAPId;
        [SerializeField]
        private Text m_lastPriceText;
        [SerializeField]
        private Text m_priceText;
        [SerializeField]
        private StringTMSettings m_coinsText;
        [SerializeField]
        private StringTMSettings m_premiumCoins;

        private DateTime m_DateToFinishOffer;
        private bool m_IsStore;
        private bool m_isAddListener = false;
        private Action m_callbackOnClose;

        #region GUI_OneTimeOfferPack

        public static bool CheckIsActiveOneTimeOfferPack()
        {
            // Returns false once the pack is bought, before any remote config is read.
            UnityIAPProduct product1 = BusInventory.Instance.FindProductIAP<UnityIAPProduct>("onetimeofferpack");

            if (product1.IsBought())
            {
                return false;
            }

            bool enableOneTimeOffer = Singleton<FirebaseRemoteConfigManager>.Instance.GetValueBool("one_time_offer_pack_activated");
            if (!enableOneTimeOffer)
            {
                return false;
            }

            // Any one of three conditions is enough: level progress, endless play, or multiplayer
            // play. Each later check runs only while no earlier one has matched.
            bool IsConditionForOneTimeOffer = false;

            int levelNumber1 = (int)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueLong("one_time_offer_pack_level_number");
            if (!IsConditionForOneTimeOffer)
            {
                // Example: a remote level number of 5 loads City1/Level4, and a maxProgress of 1
                // or more there qualifies.
                Level level1 = Level.Load("City1/Level" + (levelNumber1 - 1));
                if (level1.maxProgress >= 1)
                {
                    IsConditionForOneTimeOffer = true;
                }
            }

            int endlessPlayed1 = (int)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueLong("one_time_offer_pack_endless_played");
            float endlessHighscore1 = (float)(Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble("one_time_offer_pack_endless_highscore"));
            if (!IsConditionForOneTimeOffer)
            {
                // Needs both enough endless runs and a stored HighScore strictly above the remote
                // threshold.
                if (Configuration.playEndlessCount >= endlessPlayed1 && FilePlayerPrefs.GetFloat("HighScore") > endlessHighscore1)
                {
                    IsConditionForOneTimeOffer = true;
                }
            }

            int multiplayerPlayed1 = (int)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueLong("one_time_offer_pack_multiplayer_played");
            if (!IsConditionForOneTimeOffer)
            {
                if (Configuration.playMultiplayerCount >= multiplayerPlayed1)
                {
                    IsConditionForOneTimeOffer = true;
                }
            }

            if (!IsConditionForOneTimeOffer)
            {
                return false;
            }

            // The deadline is stored as a tick-count string and written only when empty. The
            // one-hour window therefore starts at the first qualifying check and is not renewed by
            // later calls.
            string dataDateToFinish = FilePlayerPrefs.GetString("one_time_offer_pack_time_to_finish", string.Empty);
            if (string.IsNullOrEmpty(dataDateToFinish))
            {
                dataDateToFinish = DateTime.Now.AddHours(1).Ticks.ToString();
                FilePlayerPrefs.SetString("one_time_offer_pack_time_to_finish", dataDateToFinish);
            }
            DateTime dateToFinish = new DateTime(Convert.ToInt64(dataDateToFinish));
            double timeTofinish = (dateToFinish - DateTime.Now).TotalMinutes;
            // True while the deadline is still ahead; for example, a deadline 30 minutes away
            // gives 30 and the offer stays active.
            return timeTofinish > 0;
        }

        public static DateTime GetDateToFinish()
        {
            string dataDateToFinish = FilePlayerPrefs.GetString("one_time_offer_pack_time_to_finish", string.Empty);
            if (string.IsNullOrEmpty(dataDateToFinish))
            {
                // With no stored deadline it returns now, so the countdown shows 0m 0s.
                return DateTime.Now;
            }
            return new DateTime(Convert.ToInt64(FilePlayerPrefs.GetString("one_time_offer_pack_time_to_finish", string.Empty)));
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // The close callback is handed to BackUI instead of being run here.
            GUIManager.instance.BackUI(m_callbackOnClose);
        }

        protected override void Start()
        {
            base.Start();

            m_callbackOnClose = GetObjectExtra<Action>("callbackOnClose", null);
            // isStore only selects the source label, Store or Push, that is logged when the pack
            // is bought.
            this.m_IsStore = GetBoolExtra("isStore", false);
            m_DateToFinishOffer = GUI_OneTimeOfferPack.GetDateToFinish();

            BusStarterPackProduct product = BusInventory.Instance.FindProductIAP<BusStarterPackProduct>(m_ProductIAPId);
            // A zero price is treated as not known yet. In that case the screen subscribes to
            // price updates and records that it did, so OnDestroy unsubscribes; otherwise the
            // prices are filled in now.
            if (product.price.Equals(0f))
            {
                this.AddListener();
                this.m_isAddListener = true;
            }
            else
            {
                this.PriceUpdatedCallback(product);
            }

            // The pack's coin amounts are cast to int for display.
            this.m_coinsText.SetAttribute((int)product.GetCurrency(CurrencyType.virtualCoin).value);
            this.m_premiumCoins.SetAttribute((int)product.GetCurrency(CurrencyType.premiumCoin).value);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (this.m_isAddListener)
            {
                this.RemoveListener();
                this.m_isAddListener = false;
            }
        }

        public override void Focus()
        {
            base.Focus();
            // The shown event is logged only once, guarded by a PlayerPrefs flag that nothing here
            // resets; the idle animation plays on every focus.
            if (PlayerPrefs.GetInt("One_Time_Offer_shown", 0) == 0)
            {
                AnalyticsEventSender.Instance.LogEvent("One_Time_Offer_shown");
                PlayerPrefs.SetInt("One_Time_Offer_shown", 1);
            }
            ((Animation)base.GetComponent(typeof(Animation))).Play("GUI_OneTimeOfferPackIdle");
        }

        protected void Update()
        {
            // Recomputed every frame from the deadline read in Start.
            this.UpdateTimer(m_DateToFinishOffer - DateTime.Now);
        }

        private void AddListener()
        {
            Messenger.AddListener<UnityIAPProduct>((uint)BusEvent.InventoryEvents.IapPriceProductUpdated, PriceUpdatedCallback);
        }

        private void RemoveListener()
        {
            Messenger.RemoveListener<UnityIAPProduct>((uint)BusEvent.InventoryEvents.IapPriceProductUpdated, PriceUpdatedCallback);
        }

        public void BuyButtonOnClick()
        {
            StartCoroutine(PlaySoundBuyStarter());
        }

        private IEnumerator PlaySoundBuyStarter()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // The click sound gets 0.4 seconds to play before the store purchase starts.
            yield return new WaitForSeconds(0.4f);
            BusInventory.Instance.BuyStarterPackPackIAP(m_ProductIAPId, delegate (bool success)
            {
                if (success)
                {
                    AnalyticsEventSender.Instance.LogEvent("One_Time_Offer_bought", this.m_IsStore ? "Store" : "Push", 1);
                }
                // The offer screen is closed first, and the result popup opens in BackUI's
                // callback, with index 1 for success and 0 for failure.
                GUIManager.instance.BackUI(delegate ()
                {
                    if (success)
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 1);
                        // PutExtra targets GUIManager's currentGUI read right after ShowPopup,
                        // passing the close callback on to the popup.
                        GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "callbackOnClose", m_callbackOnClose);
                    }
                    else
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 0);
                        GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "callbackOnClose", m_callbackOnClose);
                    }
                });
            });
        }

        private void UpdateTimer(TimeSpan data)
        {
            // Shows the two largest units: 1 day 3 hours gives 1d 3h, 2 hours 5 minutes gives 2h
            // 5m, and 4 minutes 9 seconds gives 4m 9s. Past the deadline every component is zero
            // or negative, so it shows 0m 0s.
            if (data.Days > 0)
            {
                string msg = "{0}d {1}h";
                this.m_timeText.text = string.Format(msg, data.Days, data.Hours);
            }
            else if (data.Hours > 0)
            {
                string msg = "{0}h {1}m";
                this.m_timeText.text = string.Format(msg, data.Hours, data.Minutes);
            }
            else if (data.Minutes > 0 || data.Seconds > 0)
            {
                string msg = "{0}m {1}s";
                this.m_timeText.text = string.Format(msg, data.Minutes, data.Seconds);
            }
            else
            {
                this.m_timeText.text = "0m 0s";
            }
        }

        protected void PriceUpdatedCallback(UnityIAPProduct product)
        {
            // The update message may be about any product, so only this pack's id is handled.
            if (product.id.Equals(m_ProductIAPId))
            {
                if (product.price.Equals(0))
                {
                    this.m_lastPriceText.enabled = false;
                    this.m_priceText.text = "-";
                }
                else
                {
                    this.m_lastPriceText.enabled = true;
                    // The last-price text is the real price divided by a fixed factor below 1, so
                    // it reads higher than the current price. Both prices use the product's
                    // currency code and the current language's number format.
                    this.m_lastPriceText.text = product.currencyCode + " " + Language.LanguageUtils.ConvertNumberToCurrency(product.price / 0.14957479f, Language.LanguageSettings.currentLanguage);
                    this.m_priceText.text = product.currencyCode + " " + Language.LanguageUtils.ConvertNumberToCurrency(product.price, Language.LanguageSettings.currentLanguage);
                }
            }
        }

        #endregion
    }
}
