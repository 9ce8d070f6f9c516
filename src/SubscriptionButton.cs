/*
 * Implements a subscription store button that switches between a subscribed state and a buyable
 * state. A remote config flag decides whether the button exists at all. Purchase events and the
 * popup's close callback both rerun CheckBought, which toggles the badge, price, buy button and
 * per-month texts from isSubscribed.
 */
using System;
using AlbeTix;
using AlbeTix.Store;
using BR;
using BR.Store;
using BR.Utils;
using UI;
using UnityEngine;

public class SubscriptionButton : AIAPButton
{
    [SerializeField] private int m_index;
    [SerializeField] private GameObject m_ActiveText;
    [SerializeField] private GameObject m_PerMonthText;
    [SerializeField] private GameObject activatedPermanet;
    [SerializeField] private GameObject buyBtn;
    private BusIAPProduct m_Product;
    protected override void Start()
    {
        base.Start();
        m_Product = BusInventory.Instance.FindProduct<BusIAPProduct>(storeId);
        // The initial check runs only when IsBought holds, while CheckBought itself keys on
        // isSubscribed.
        if (m_Product.IsBought())
        {
            CheckBought();
        }

        // The config string is split on ';' and only the first field is read. Convert.ToBoolean
        // accepts "true" or "false" in any case, so "true;x" keeps the button and "false;x"
        // destroys it. Any other text throws FormatException.
        string[] temp = Singleton<FirebaseRemoteConfigManager>.Instance.GetValueString("subscripion1_condition").Split(';');
        var perc = Convert.ToBoolean(temp[0]);
        if (!perc)
        {
            Destroy(gameObject);
            // Returning here skips the listener registration for a button that is being destroyed.
            return;
        }
        Messenger.AddListener<Product>((uint)BusEvent.InventoryEvents.ProductPurchased, ProductPurchasedCallback);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener<Product>((uint)BusEvent.InventoryEvents.ProductPurchased, ProductPurchasedCallback);
    }

    private void ProductPurchasedCallback(Product product)
    {
        if (storeId.Equals(product.id))
        {
            CheckBought();
        }
    }

    public override void ButtonOnClick()
    {
        SoundManager.Instance.PlayButtonGeneric();
        GUIManager.instance.ShowPopup(ConstGUI.push, new object[]{"index", m_index});
        // CheckBought runs when the popup closes, so the button reflects a subscription bought
        // from it.
        GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, new object[] {"callbackOnClose", (Action)(CheckBought)});
    }

    private void CheckBought()
    {
        // When subscribed, the active badge and active text show and the price, buy button and
        // per-month text are hidden; the else branch reverses every toggle.
        if (m_Product.isSubscribed)
        {
            activatedPermanet.SetActive(true);
            m_priceText.gameObject.SetActive(false);
            buyBtn.SetActive(false);
            m_ActiveText.SetActive(true);
            m_PerMonthText.SetActive(false);

        }
        else
        {
            activatedPermanet.SetActive(false);
            m_priceText.gameObject.SetActive(true);
            buyBtn.SetActive(true);
            m_ActiveText.SetActive(false);
            m_PerMonthText.SetActive(true);
        }
    }
}
