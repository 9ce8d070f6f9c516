/*
 * Starter-pack offer popup. On Start it starts every offer OfferManager lists under "starterpack"
 * and announces uninitialized ones through a StarterPack notification. It then fills in the pack's
 * coins, boards, start boosts, premium coins and prices, either at once or from store price
 * events. A countdown coroutine drives UpdateTimer, and an OfferEnds event for this pack closes
 * the popup. Buying waits briefly for the click sound before purchasing and opening a transaction
 * result popup.
 */
using System;
using BR.Store;
using AlbeTix.UnityServicesIAP;
using System.Collections;
using AlbeTix;
using Language;
using Language.Components;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUI_PushStarterPack : GUIBase
    {
        [SerializeField]
        private string m_starterPackId;
        [SerializeField]
        private StringTMSettings m_coinsText;
        [SerializeField]
        private StringTMSettings m_csmBoardsText;
        [SerializeField]
        private StringTMSettings m_csmJetpackText;
        [SerializeField]
        private StringTMSettings m_premiumCoins;
        [SerializeField]
        private Text m_lastPriceText;
        [SerializeField]
        private Text m_priceText;
        [SerializeField]
        private Text m_timeText;

        private bool m_isAddListener;
        private Action m_callbackOnClose;

        protected override void Awake()
        {
            // Registered in Awake and removed in OnDestroy, so the popup closes if its offer
            // expires while it is open.
            Messenger.AddListener<string>((uint)BusEvent.OfferEvents.OfferEnds, OnOfferEnds);
        }

        protected virtual void Start()
        {
            base.Start();

            m_callbackOnClose = GetObjectExtra<Action>("callbackOnClose");

            var listOffers = Singleton<OfferManager>.Instance.FindOffers("starterpack");
            foreach (var offerId in listOffers)
            {
                // The notification is sent before StartOffer, while OfferBusManager still reports
                // the offer as uninitialized. Its argument is the duration divided by 1440 with
                // integer truncation, so 4320 gives 3 and 2000 gives 1.
                if (!OfferBusManager.Instance.IsInitialized(offerId))
                {
                    var offer = OfferBusManager.Instance.GetOffer(offerId);
                    if (offer != null)
                        Messenger.Broadcast<int>((uint)BusEvent.NotificationEvents.StarterPack, (int)offer.duration / 1440);
                }
                
                // Every listed offer is started, whether or not the notification was sent.
                Singleton<OfferManager>.Instance.StartOffer(offerId);
            }
            BusStarterPackProduct data = BusInventory.Instance.FindProductIAP<BusStarterPackProduct>(m_starterPackId);

            // Amounts are cast to int for display, dropping any fraction.
            m_coinsText.SetAttribute((int)data.GetCurrency(CurrencyType.virtualCoin).value);
            m_csmBoardsText.SetAttribute((int) data.GetProduct("csmBoard").value);
            m_csmJetpackText.SetAttribute((int) data.GetProduct("csmStartBoost").value);
            m_premiumCoins.SetAttribute((int)data.GetCurrency(CurrencyType.premiumCoin).value);

            // With no price string yet, prices wait for IapPriceProductUpdated, and
            // m_isAddListener marks the listener for removal in OnDestroy. Otherwise the pack's
            // own data is applied now, passed as a UnityIAPProduct.
            if (data.price.Equals(String.Empty))
            {
                AddListener();
                m_isAddListener = true;
            }
            else
            {
                PriceUpdatedCallback(data);
            }

            StartCoroutine(Singleton<OfferManager>.Instance.UpdateTimer(m_starterPackId, UpdateTimer));
        }

        protected override void OnDestroy()
        {
            Messenger.RemoveListener<string>((uint)BusEvent.OfferEvents.OfferEnds, OnOfferEnds);

            if (m_isAddListener)
            {
                RemoveListener();
            }
        }

        private void OnOfferEnds(string offer)
        {
            if (offer.Equals(m_starterPackId))
            {
                GUIManager.instance.BackUI();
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
            StartCoroutine(PlaySoundBuyStarter());
        }

        IEnumerator PlaySoundBuyStarter()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // The purchase starts 0.4 seconds of scaled time after the click sound.
            yield return new WaitForSeconds(0.4f);

            BusInventory.Instance.BuyStarterPackPackIAP(m_starterPackId, (success) =>
            {
                GUIManager.instance.BackUI(() =>
                {
                    if (success)
                    {
                        // On success, result index 3 is used and it also receives the product. On
                        // failure, index 0 is used and it receives only the close callback.
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 3);
                        GUIManager.instance.currentGUI.PutExtra("product", BusInventory.Instance.FindProductIAP(m_starterPackId), "callbackOnClose", m_callbackOnClose);
                    }
                    else
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 0);
                        GUIManager.instance.currentGUI.PutExtra("callbackOnClose", m_callbackOnClose);
                    }
                });
            });
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(m_callbackOnClose);
        }

        protected virtual void PriceUpdatedCallback(UnityIAPProduct product)
        {
            if (product.id.Equals(m_starterPackId))
            {
                // A price equal to 0 hides the reference price and shows "-". Otherwise the
                // reference price is twice the price plus 0.01, so 9.99 shows 19.99.
                if (product.price.Equals(0))
                {
                    m_lastPriceText.enabled = false;
                    m_priceText.text = "-";
                }
                else
                {
                    m_lastPriceText.enabled = true;
                    m_lastPriceText.text = product.currencyCode + " " + LanguageUtils.ConvertNumberToCurrency((product.price * 2 + 0.01f), Language.LanguageSettings.currentLanguage);
                    m_priceText.text = product.currencyCode + " " + LanguageUtils.ConvertNumberToCurrency(product.price, Language.LanguageSettings.currentLanguage);
                }
            }
        }
        
        void UpdateTimer(TimeSpan data)
        {
            // Formats the remaining time with its two largest units, such as "1d 4h", "4h 30m" or
            // "5m 12s", and shows "0m 0s" once no positive unit remains.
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
