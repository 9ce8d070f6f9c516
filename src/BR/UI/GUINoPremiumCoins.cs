/*
 * Popup shown when the player lacks premium coins: it picks a premium pack to buy directly or
 * sends the player to the in-app store. A successful purchase shows a transaction popup; closing
 * it returns to the previous screen and, if that screen is the revive screen, continues with
 * coins.
 */
using Language;
using TMPro;
using BR.Store;
using UI;

namespace BR.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using System;

    public class GUINoPremiumCoins : GUIBase
    {
        [SerializeField] private GameObject m_PremiumCoinsButton;
        [SerializeField] private TextMeshProUGUI m_QuantityText;
        BusPremiumCoinsPackProduct premiumProduct;

        /// <summary>
        /// Scans packs from the remote config index buy_premium_coin_direct_min_pack and keeps the
        /// first whose quantity is strictly greater than coins_premium_required. For example, with
        /// quantities 20, 60 and 150, a start index of 0 and 60 required, 150 is chosen, since 60
        /// is not greater than 60.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            float coinToReach = GetFloatExtra("coins_premium_required", 0);
            List<BusPremiumCoinsPackProduct> all_premium_products = BusInventory.Instance.GetAllPremiumProducts();
            int initialIndex = (int) Singleton<FirebaseRemoteConfigManager>.Instance.GetValueLong(
                "buy_premium_coin_direct_min_pack");
            for (int i = initialIndex; i < all_premium_products.Count; i++)
            {
                BusPremiumCoinsPackProduct premiumCoinsPackProduct = all_premium_products[i];
                if (premiumCoinsPackProduct.quantityCoins > coinToReach)
                {
                    premiumProduct = premiumCoinsPackProduct;
                    break;
                }
            }
            m_QuantityText.text = "" + premiumProduct.quantityCoins;
            // The direct-purchase button appears only when the extras allow it.
            m_PremiumCoinsButton.SetActive(GetBoolExtra("is_premium_coins_button_available", false));
        }

        public void PremiumCoinsButtonOnClick()
        {
            if (premiumProduct != null)
            {
                BusInventory.Instance.BuyPremiumCoinsIAP(premiumProduct.id, (success) =>
                {
                    if (success) {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 1);
                        GUIManager.instance.currentGUI.PutExtra("callbackOnClose", new Action(GuiTransactionSuccessClosed));
                    } else
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 0);
                    }
                });
            }
        }

        /// <summary>
        /// After a short delay, goes back; if the screen now on top is GUIRevive, it presses that
        /// screen's continue-with-coins action so the revive goes ahead with the new coins.
        /// </summary>
        void GuiTransactionSuccessClosed() {
            this.WaitAndCall(delegate
            {
                GUIManager.instance.BackUI(
                    delegate {
                        if (GUIManager.instance.currentGUI is GUIRevive)
                        {
                            ((GUIRevive)GUIManager.instance.currentGUI).GetComponentInChildren<AGUIRevive>().ContinueCoinsButtonOnClick();
                        }
                    }
                );
            }, 0.001f, true);
        }

        public void GoStoreButton()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // If the store is already open, the button only goes back instead of opening a second
            // store.
            if (!GUIManager.instance.Contains(ConstGUI.inapStore))
            {
                GUIManager.instance.ShowPopup(ConstGUI.inapStore,
                    "focusChild", "PremiumCoinsPack1Panel",
                    "removeChilds", "StarterPack1Panel;StarterPack2Panel;Coinspack1PremiumPanel;Coinspack2PremiumPanel;Coinspack3PremiumPanel",
                    "hideRewarded", true);
            }
            else
            {
                GUIManager.instance.BackUI();
            }
        }

        public void ButtonCloseOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();

            GUIManager.instance.BackUI();
        }

        public override void OnCancel()
        {
            ButtonCloseOnClick();
        }

    }
}
