/*
 * Timed coin-pack offer popup, opened with the pack product and a close callback as extras. It
 * starts the pack's offer and shows the pack's name, coin count and icon. Prices come either at
 * once from a linked offer product or later from store price events. A countdown coroutine from
 * OfferManager feeds UpdateTimer, and an OfferEnds event closes the popup when its offer expires.
 * Buying goes through BusInventory and, after this popup closes, opens a transaction result popup.
 */
using System;
using AlbeTix;
using AlbeTix.UnityServicesIAP;
using BR.Store;
using Language;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUI_PushCoinsPack : GUIBase
    {
        [SerializeField]
        private string m_IAPId;
        [SerializeField]
        private TextMeshProUGUI m_IAPNameText;
        [SerializeField]
        private Image m_IAPImage;
        [SerializeField]
        private Text m_IAPCoinsText;
        [SerializeField]
        private Text m_lastPriceText;
        [SerializeField]
        private Text m_priceText;
        [SerializeField]
        private Text m_timeText;

        /// <summary>
        /// m_coinsPack is the pack from the "product" extra. m_coinsPackOffer is the product named
        /// by its offerId, or null when offerId is empty.
        /// </summary>
        private BusPackCoinsProduct m_coinsPack;
        private BusPackCoinsProduct m_coinsPackOffer;
        private bool m_isAddListener;
        private Action m_callbackOnClose;

        /// <summary>
        /// This is subscribed in Awake, so the end-of-offer event is heard as soon as the popup
        /// exists; OnDestroy removes it.
        /// </summary>
        protected override void Awake()
        {
            Messenger.AddListener<string>((uint)BusEvent.OfferEvents.OfferEnds, OnOfferEnds);

        }

        protected virtual void Start()
        {
            base.Start();

            m_callbackOnClose = GetObjectExtra<Action>("callbackOnClose");
            m_coinsPack = GetObjectExtra<BusPackCoinsProduct>("product");
            m_IAPId = m_coinsPack.id;
            m_IAPNameText.text = Language.LanguageSettings.GetString(m_coinsPack.name);
            // The "#,#" format groups thousands with the current culture's separator, so 12000
            // gives "12,000" under an English culture. A count of 0 prints as an empty string.
            m_IAPCoinsText.text = m_coinsPack.quantityCoins.ToString("#,#");
            m_IAPImage.sprite = m_coinsPack.icon;
            OfferBusManager.Instance.StartIAPOffer(m_IAPId);

            // An empty price string means prices are taken from IapPriceProductUpdated events.
            // m_isAddListener records this so that OnDestroy removes only a listener that was
            // added.
            if (m_coinsPack.price.Equals(string.Empty))
            {
                AddListener();
                m_isAddListener = true;
            }
            else
            {
                m_coinsPackOffer = !m_coinsPack.offerId.Equals(string.Empty) ? BusInventory.Instance.FindProduct<BusPackCoinsProduct>(m_coinsPack.offerId) : null;

                if (m_coinsPackOffer != null)
                {
                    SetOfferPrice(m_coinsPackOffer);
                }
            }

            StartCoroutine(Singleton<OfferManager>.Instance.UpdateTimer(m_IAPId, UpdateTimer));
        }
        protected override void OnDestroy()
        {
            Messenger.RemoveListener<string>((uint)BusEvent.OfferEvents.OfferEnds, OnOfferEnds);
            if (m_isAddListener)
            {
                RemoveListener();
            }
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
            SoundManager.Instance.PlayButtonGeneric();

            // The linked offer product is bought when there is one. The offer removed on success
            // is still keyed by the pack's own id.
            var id = m_coinsPackOffer != null ? m_coinsPackOffer.id : m_coinsPack.id;
            BusInventory.Instance.BuyPremiumCoinsIAP(id, (success) =>
            {
                GUIManager.instance.BackUI(() =>
                {
                    if (success)
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 1);
                        GUIManager.instance.currentGUI.PutExtra("callbackOnClose", m_callbackOnClose);
                        Singleton<OfferManager>.Instance.RemoveOffer(m_IAPId);
                    }
                    else
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 0);
                        GUIManager.instance.currentGUI.PutExtra("callbackOnClose", m_callbackOnClose);
                    }

                });
            });
        }

        private void OnOfferEnds(string offer)
        {
            // Closing on expiry does not pass m_callbackOnClose, unlike OnCancel.
            if (offer.Equals(m_IAPId))
            {
                GUIManager.instance.BackUI();
            }
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(m_callbackOnClose);
        }

        private void SetOfferPrice(UnityIAPProduct product)
        {
            // The reference price is twice the price plus 0.01, so a price of 4.99 shows 9.99
            // beside the real 4.99.
            m_lastPriceText.text = product.currencyCode + " " + LanguageUtils.ConvertNumberToCurrency((product.price*2 + 0.01f), Language.LanguageSettings.currentLanguage);
            m_priceText.text = product.currencyCode + " " + LanguageUtils.ConvertNumberToCurrency(product.price, Language.LanguageSettings.currentLanguage);
        }
        
        protected virtual void PriceUpdatedCallback(UnityIAPProduct product)
        {
            // This matches m_IAPId, the pack's own id, so this path shows the base pack's price
            // with the same doubled reference price.
            if (product.id.Equals(m_IAPId))
            {
                m_lastPriceText.text = product.currencyCode + " " + LanguageUtils.ConvertNumberToCurrency((product.price * 2 + 0.01f), Language.LanguageSettings.currentLanguage);
                m_priceText.text = product.currencyCode + " " + LanguageUtils.ConvertNumberToCurrency(product.price, Language.LanguageSettings.currentLanguage);
            }
        }

        void UpdateTimer(TimeSpan data)
        {
            // Shows the two largest units: 2 days 5 hours gives "2d 5h", 3 hours 20 minutes gives
            // "3h 20m", and 45 seconds gives "0m 45s". Zero time, or any span with no positive
            // unit left, shows "0m 0s".
            if (data.Days > 0)
            {
                var stringFormat = "{0}d {1}h";
                m_timeText.text = string.Format(stringFormat, data.Days, data.Hours);
            }
            else if (data.Hours > 0)
            {
                var stringFormat = "{0}h {1}m";
                m_timeText.text = string.Format(stringFormat, data.Hours, data.Minutes);
            }
            else if (data.Minutes > 0 || data.Seconds > 0)
            {
                var stringFormat = "{0}m {1}s";
                m_timeText.text = string.Format(stringFormat, data.Minutes, data.Seconds);
            }
            else
            {
                m_timeText.text = "0m 0s";
            }
        }
    }
}
