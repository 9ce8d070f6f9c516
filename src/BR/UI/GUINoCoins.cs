/*
 * Popup shown when the player lacks currency: it offers a rewarded ad for free coins and a route
 * to the in-app store. Start reads the currency, the in-game flag and the store option from the
 * popup's extras, then lays out the buttons. The ad callback grants coins and lays the buttons out
 * again. On each focus the popup closes itself once the player can afford the price passed as
 * productPrice.
 */
using AlbeTix;
using Language;
using Language.Components;
using UI;

namespace BR.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using System;
    using UI;
    using UnityEngine.UI;
    using Store;

    using Random = System.Random;

    public class GUINoCoins : GUIBase
    {
        [SerializeField]
        private GameObject m_buttonFreeCoins;
        [SerializeField]
        private GameObject m_buttonStoreSmall;
        [SerializeField]
        private GameObject m_buttonStoreBig;

        [SerializeField]
        private StringTMSettings description;

        [SerializeField]
        private bool premiumCoins = false;

        private CurrencyType currencyToUse;
        private CurrencyType currencyNoCoins;
        private List<CurrencyType> currencyMissing;

        StringLanguageSettings m_buttonDescrip;
        float m_productPrice;

        /// <summary>
        /// True whenever the inGamePopUp key is present in the extras, whatever its value.
        /// </summary>
        private bool inGamePopUp = false;

        /// <summary>
        /// Forwarded to the store as hideRewarded when this popup opens it.
        /// </summary>
        private bool m_hideRewardedInStore = false;

		protected override void Start()
        {
			base.Start();
            m_buttonDescrip = m_buttonStoreBig.GetComponentInChildren<StringLanguageSettings>();

            if (datasExtra.ContainsKey("productCurrency"))
                currencyToUse = (CurrencyType)datasExtra["productCurrency"];
            else
                currencyToUse = CurrencyType.virtualCoin;

            m_hideRewardedInStore = GetBoolExtra("hideRewardedInStore", false);

            if (datasExtra.ContainsKey("inGamePopUp"))
            {
                inGamePopUp = true;
            }
            SoundManager.Instance.PlayBuyNoCoins();

            UpdateButtons();
        }

		private void UpdateButtons()
		{
            if (m_buttonFreeCoins != null)
            {
                // Free coins needs a ready rewarded ad, remote config
                // rewarded_ad_no_coins_available equal to 1 (default 1), and no forceRewardOff
                // extra.
                m_buttonFreeCoins.SetActive(BxAds.instance.IsRewardedAdAvailableToShow() && BxRemoteConfig.instance.GetIntProperty("rewarded_ad_no_coins_available", 1) == 1 && !GetBoolExtra("forceRewardOff", false));
            }


			// Exactly one store button shows: the small one beside the free coins button, or the
			// big one when free coins is hidden or absent.
			bool freeCoinsShown = m_buttonFreeCoins != null && m_buttonFreeCoins.activeSelf;
			m_buttonStoreSmall.SetActive(freeCoinsShown);
			m_buttonStoreBig.SetActive(!freeCoinsShown);
		}

		public void ButtonCloseOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();

            GUIManager.instance.BackUI();
        }

		public void ButtonRewardOnClick()
		{
			if (inputActive)
			{
				SoundManager.Instance.PlayButtonGeneric();

				// Input is disabled before the ad is shown so a second tap cannot request another
				// ad.
				inputActive = false;
				BxAds.instance.ShowRewardedAd(CallBackReward);
			}
		}

		public void CallBackReward(bool result)
		{
			if (result)
			{
				// Grants Configuration.numberCoins of the currency read in Start, announces the
				// rewarded ad, then goes back and shows the transaction popup with index 2.
				BusInventory.Instance.AddCurrencyStock(currencyToUse, Configuration.numberCoins);

				Messenger.Broadcast<string, GUIBase>((uint)BusEvent.AdsEvents.RewardedAd, "Received", this);

                GUIManager.instance.BackUI(delegate
				{
					GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 2);
				});
			}
            else
            {
                GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 1);
                GUIManager.instance.currentGUI.PutExtra("title", LanguageSettings.GetString("cancelwatchads_title_lbl"), 
                              "description", LanguageSettings.GetString("cancelwatchads_description_lbl"));
            }


			UpdateButtons();

		}

        public void ButtonStoreOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();

            // In game, the store opens on top of this popup with the three premium coin packs also
            // removed. Otherwise this popup closes first and the store opens from its callback. If
            // the store is already open, the button only goes back.
            if (inGamePopUp)
            {
                if (!GUIManager.instance.Contains(ConstGUI.inapStore))
                {
                    GUIManager.instance.ShowPopup(ConstGUI.inapStore,
                        "focusChild", "PremiumCoinsPack1Panel",
                        "removeChilds", "StarterPack1Panel;StarterPack2Panel;Coinspack1PremiumPanel;Coinspack2PremiumPanel;Coinspack3PremiumPanel",
                        "hideRewarded", m_hideRewardedInStore);
                }
                else
                {
                    GUIManager.instance.BackUI();
                }
            }
            else
            {
                GUIManager.instance.BackUI(delegate
                    {
                        if (!GUIManager.instance.Contains(ConstGUI.inapStore))
                        {
                            GUIManager.instance.ShowPopup(ConstGUI.inapStore,
                                "focusChild", "PremiumCoinsPack1Panel",
                                "removeChilds", "StarterPack1Panel;StarterPack2Panel",
                                "hideRewarded", m_hideRewardedInStore);
                        }
                    }
                );
            }
        }

        public override void OnCancel()
		{
			ButtonCloseOnClick();
		}

		public override void Focus()
		{
			base.Focus();

			m_productPrice = GetFloatExtra("productPrice", 0);

			// Closes automatically once the stored balance reaches the price, for example a price
			// of 100 with a stock of 120; a price of 0 or no price never closes it.
			if (m_productPrice > 0 && BusInventory.Instance.GetCurrencyStock(currencyToUse) >= m_productPrice)
			{
				inputActive = false;
				GUIManager.instance.BackUI(null, true);
			}
		}
	}
}
