/*
 * Drives a real-money coin-pack button that can also show a timed offer. Start resolves the base
 * pack from storeId and, through its offerId, an offer product. The offer panel, offer price and
 * countdown appear only while OfferManager lists offers for storeId. The offer ends either when
 * its product is bought or when OfferManager reports it ended. In both cases the panel is hidden
 * and the base price is shown again. A click buys the offer product only if an offer is still
 * listed at that moment.
 */
using System;
using System.Collections.Generic;
using UI;
using Language;
using AlbeTix;
using AlbeTix.Store;
using AlbeTix.UnityServicesIAP;
using BR.Store;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

namespace BR.UI
{
    public class PremiumCoinsPackButton : AIAPButton
    {
        [SerializeField] private Text m_quantityText;
        [SerializeField] private GameObject m_offerPanel;
        private BusPackCoinsProduct m_product;
        private BusPackCoinsProduct m_productOffer;
        private bool offerNow;

        private void Awake()
        {
            // The listener is registered in Awake and removed in OnDestroy, so purchase events
            // reach this button for its whole lifetime.
            Messenger.AddListener<Product>((uint)BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener<Product>((uint)BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
        }

        protected override void Start()
        {
            // The panel is hidden before anything else, so it stays hidden unless both an offer
            // and an offer product are found.
            m_offerPanel.SetActive(false);
            base.Start();
            m_product = !storeId.Equals(string.Empty) ? BusInventory.Instance.FindProduct<BusPackCoinsProduct>(storeId) : null;
            // An empty offerId, or a missing base pack, leaves m_productOffer null, which disables
            // every offer path below.
            m_productOffer = (m_product != null && !m_product.offerId.Equals(string.Empty)) ? BusInventory.Instance.FindProduct<BusPackCoinsProduct>(m_product.offerId) : null;
            offerNow = CheckProductOffer(storeId);
            if (offerNow && m_productOffer !=null)
            {
                m_offerPanel.SetActive(true);
                SetOfferPrice(m_productOffer);
                StartTimer();
            }
        }

        private bool CheckProductOffer(string productID)
        {
            bool check = false;
            // Returns true when FindOffers yields at least one entry for the id; an empty list
            // means no offer.
            List<string> offers = OfferManager.Instance.FindOffers(productID);
            if (offers.Count > 0)
            {
                check = true;
            }
            return check;
        }

        private void StartTimer()
        {
            // The OfferManager coroutine reports the remaining time through the base class's
            // UpdateTimer.
            StartCoroutine(OfferManager.Instance.UpdateTimer(storeId, UpdateTimer));
        }

        private void OnProductPurchased(Product product)
        {
            // Buying this pack's offer product ends the offer; a pack without one has nothing to end.
            if (m_productOffer != null && m_productOffer.id.Equals(product.id))
            {
                DisableOffer();
                OfferManager.Instance.RemoveOffer(storeId);
            }
        }
        protected override void OnOfferEnds(string offerId)
        {
            if (storeId.Equals(offerId))
            {
                DisableOffer();
            }
        }

        private void DisableOffer()
        {
            m_offerPanel.SetActive(false);
            // Reapplying the base pack's price overwrites the offer price written by
            // SetOfferPrice.
            PriceUpdatedCallback(m_product);
        }

        public override void ButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // Offers are rechecked at click time. If the offer was removed after Start, the base
            // pack is bought even though m_productOffer is set.
            string idProduct = (m_productOffer != null && CheckProductOffer(storeId)) ? m_productOffer.id : storeId;
            BusInventory.Instance.BuyPremiumCoinsIAP(idProduct, (success) =>
            {
                if (success)
                {
                    GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, new object[]{"index", 1});
                }
                else
                {
                    // Both outcomes open the same transaction popup; index 1 is passed on success
                    // and 0 on failure.
                    GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, new object[]{"index", 0});
                }
            });
        }

        private void SetOfferPrice(UnityIAPProduct product)
        {
            // For example, code "USD" and price 1.99 show as "USD 1.99".
            m_priceText.text = product.currencyCode + " " + product.price;
        }

        protected override void PriceUpdatedCallback(UnityIAPProduct product)
        {
            base.PriceUpdatedCallback(product);
            // Prices of every product arrive here; only this pack's own updates its quantity.
            if (!product.id.Equals(storeId)) return;
            BusPackCoinsProduct temp = (BusPackCoinsProduct) product;
            m_quantityText.text = LanguageUtils.ConvertNumberToCurrency(temp.quantityCoins, LanguageSettings.currentLanguage);
        }
    }
}
