/*
 * Coins pack button that can switch to a separate offer product. Start hides the offer panel and
 * lets the base show the regular price. It then fetches the pack and, through its offerId, the
 * offer pack. If the offer manager lists offers for this store id, the panel appears with the
 * offer price and a countdown coroutine. Buying the offer product, or the offer ending, hides the
 * panel and puts the regular price back. A click buys whichever product currently applies and
 * reports the outcome in a popup.
 */
using System;
using BR.Store;
using AlbeTix.UnityServicesIAP;
using Language;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI {
    public class CoinsPackButton : AIAPButton {
        [SerializeField]
        Text m_quantityText;
        [SerializeField]
        GameObject m_offerPanel;

        BusPackCoinsProduct m_product = default;
        BusPackCoinsProduct m_productOffer = default;

        bool offerNow = default;

        private void Awake() {
            Messenger.AddListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            Messenger.RemoveListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
        }

        protected override void Start() {
            m_offerPanel.SetActive(false);
            base.Start();

            // An empty store id or an empty offerId leaves the matching product null, and a null
            // offer product keeps the offer path off.
            m_product = (!storeId.Equals(string.Empty))? BusInventory.Instance.FindProduct<BusPackCoinsProduct>(storeId) : null;
            m_productOffer = (m_product != null && !m_product.offerId.Equals(string.Empty))? BusInventory.Instance.FindProduct<BusPackCoinsProduct>(m_product.offerId) : null;
            // Offer state is read once here; ButtonOnClick checks the offer manager again, so an
            // offer that has lapsed falls back to the regular id.
            offerNow = CheckProductOffer(storeId);

            if (offerNow && m_productOffer != null) {
                m_offerPanel.SetActive(true);
                SetOfferPrice(m_productOffer);
                StartTimer();
            }
        }

        private bool CheckProductOffer(string productID) {

            bool result = false;
            var offers = Singleton<OfferManager>.Instance.FindOffers(productID);

            if (offers.Count > 0) {
                result = true;
            }

            return result;
        }

        private void StartTimer() {
            // The offer manager's coroutine feeds the remaining time for this store id into the
            // base UpdateTimer.
            StartCoroutine(Singleton<OfferManager>.Instance.UpdateTimer(storeId, UpdateTimer));
        }

        private void OnProductPurchased(AlbeTix.Store.Product product) {
            // Only buying the offer product ends the offer early; buying the regular pack leaves
            // the panel as it is.
            if (m_productOffer != null && m_productOffer.id.Equals(product.id)) {
                DisableOffer();
                Singleton<OfferManager>.Instance.RemoveOffer(storeId);
            }
        }

        protected override void OnOfferEnds(string offerId) {
            if (storeId.Equals(offerId)) {
                DisableOffer();
            }
        }

        private void DisableOffer() {
            m_offerPanel.SetActive(false);
            // Running the price callback with the regular pack rewrites the price text over the
            // offer price.
            PriceUpdatedCallback(m_product);
        }

        public override void ButtonOnClick() {
            SoundManager.Instance.PlayButtonGeneric();

            string productId = (m_productOffer != null && CheckProductOffer(storeId))? m_productOffer.id : storeId;

            // The transaction popup gets index 1 on success and 0 on failure.
            BusInventory.Instance.BuyPackCoinsIAP(productId, (success) => {
                if (success) {
                    GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 1);
                }else {
                    GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 0);
                }
            });
        }

        private void SetOfferPrice(UnityIAPProduct product) {
            m_priceText.text = product.currencyCode + " " + product.price;
        }

        protected override void PriceUpdatedCallback(UnityIAPProduct product) {
            base.PriceUpdatedCallback(product);

            // The coin quantity is written only for this button's own product, formatted as a
            // currency-style number in the current language.
            if (product.id.Equals(storeId)) {
                m_quantityText.text = LanguageUtils.ConvertNumberToCurrency((product as BusPackCoinsProduct).quantityCoins, LanguageSettings.currentLanguage);
            }
        }
    }
}
