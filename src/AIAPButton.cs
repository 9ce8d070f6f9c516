/*
 * Base class for store buttons that show an in-app product's localized price and an offer
 * countdown. Start looks the product up by the serialized store id. A zero price counts as not yet
 * loaded, so it subscribes to price-update broadcasts and waits; any other price is shown at once.
 * The subscription flag lets OnDestroy remove only what Start added, while the offer-end listener
 * is always added and removed. Subclasses supply the click action and may react to offer ends.
 */
using System;
using BR.Store;
using AlbeTix.UnityServicesIAP;
using Language;
using UI;
using UnityEngine;
using UnityEngine.UI;

public abstract class AIAPButton : MonoBehaviour {
    [SerializeField]
    string m_storeId;
    [SerializeField]
    protected Text m_priceText;
    [SerializeField]
    protected Text m_timeText;

    private bool m_isAddListener;

    public string storeId {
        get {
            return m_storeId;
        }
    }

    protected virtual void Start() {
        Messenger.AddListener<string>((uint)BusEvent.OfferEvents.OfferEnds, OnOfferEnds);
        
        // If no product matches the id, no price listener is added and the price text keeps its
        // scene value.
        BusIAPProduct priceData = BusInventory.Instance.FindProduct<BusIAPProduct>(m_storeId);

        if (priceData == null) {
            return;
        }

        // A zero price is left for the update broadcast to fill in later.
        if (priceData.price.Equals(0f)) {
            AddListener();
            m_isAddListener = true;
        }
        else {
            PriceUpdatedCallback(priceData);
        }
    }

    protected virtual void OnDestroy() {
        Messenger.RemoveListener<string>((uint)BusEvent.OfferEvents.OfferEnds, OnOfferEnds);
        if (m_isAddListener) {
            RemoveListener();
        }
    }
    protected virtual void OnOfferEnds(string offerId) {
    }

    protected virtual void AddListener() {
        Messenger.AddListener<UnityIAPProduct>((uint)BusEvent.InventoryEvents.IapPriceProductUpdated, PriceUpdatedCallback);
    }

    protected virtual void RemoveListener() {
        Messenger.RemoveListener<UnityIAPProduct>((uint)BusEvent.InventoryEvents.IapPriceProductUpdated, PriceUpdatedCallback);
    }

    protected virtual void PriceUpdatedCallback(UnityIAPProduct product) {

        // Updates arrive for any product, so only the one whose id matches this button changes the
        // text. A product still priced at zero shows a dash.
        if (product.id.Equals(m_storeId)) {
            if (product.price.Equals(0f)) {
                m_priceText.text = "-";
            }
            else {
                m_priceText.text = product.currencyCode + " " + LanguageUtils.ConvertNumberToCurrency(product.price, LanguageSettings.currentLanguage);
            }
        }
    }

    /// <summary>
    /// Shows the two largest units, starting from the first nonzero one. For example, 1 day 5 hours
    /// 30 minutes gives "1d 5h", and 45 minutes 10 seconds gives "45m 10s". A zero or fully
    /// negative span shows "0m 0s".
    /// </summary>
    protected void UpdateTimer(TimeSpan data) {
        if(data.Days > 0) {
            string format = "{0}d {1}h";
            m_timeText.text = string.Format(format, data.Days, data.Hours);
        }
        else if(data.Hours > 0) {
            string format = "{0}h {1}m";
            m_timeText.text = string.Format(format, data.Hours, data.Minutes);
        }
        else if(data.Minutes > 0 || data.Seconds > 0) {
            string format = "{0}m {1}s";
            m_timeText.text = string.Format(format, data.Minutes, data.Seconds);
        }
        else {
            m_timeText.text = "0m 0s";
        }
    }

    public abstract void ButtonOnClick();
}
