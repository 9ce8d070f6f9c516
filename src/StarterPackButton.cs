/*
 * Implements a starter-pack store button that removes itself once its offer has finished or its
 * product has been bought. Otherwise it listens for purchases and hides itself when its own
 * product is bought or its offer ends. The countdown starts only after OfferManager has
 * initialized the offer for storeId; until then, a coroutine polls once a second with the timer
 * panel hidden. A click opens the push popup at the serialized index.
 */
using System;
using System.Collections;
using AlbeTix.Store;
using BR;
using BR.Store;
using UI;
using UnityEngine;

public class StarterPackButton : AIAPButton
{
    [SerializeField] private int m_index;
    [SerializeField] private GameObject m_timerPanel;
    protected override void Start()
    {
        base.Start();
        PushUtils temp = PushUtils.GetInstante();
        // Attaches the PushUtils instance under this button's transform.
        temp.transform.parent = transform;
        // Unity defers Destroy to the end of the frame, so the timer setup below still runs for a
        // button being removed.
        if (OfferManager.Instance.OfferFinished(storeId) || BusInventory.Instance.FindProduct(storeId).IsBought())
        {
            Destroy(gameObject);
        }
        else
        {
            Messenger.AddListener<Product>((uint)BusEvent.InventoryEvents.ProductPurchased, ProductPurchasedCallback);
        }
        // If the offer is not initialized yet, the panel stays hidden and the timer waits;
        // otherwise the countdown starts at once.
        if (!OfferManager.Instance.IsInitialized(storeId))
        {
            m_timerPanel.SetActive(false);
            StartCoroutine(WaitInitTimerStarterPack());
        }
        else
        {
            StartTimer();
        }
    }

    private IEnumerator WaitInitTimerStarterPack()
    {
        while (!OfferManager.Instance.IsInitialized(storeId))
        {
            yield return new WaitForSeconds(1f);
        }
        m_timerPanel.SetActive(true);
        StartTimer();
    }

    private void StartTimer()
    {
        StartCoroutine(OfferManager.Instance.UpdateTimer(storeId, UpdateTimer)); 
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
            gameObject.SetActive(false);
        }
    }
    public override void ButtonOnClick()
    {
        SoundManager.Instance.PlayButtonGeneric();
        GUIManager.instance.ShowPopup(ConstGUI.push, new object[]{"index", m_index});
    }

    protected override void OnOfferEnds(string offerId)
    {
        if (storeId.Equals(offerId))
        {
            gameObject.SetActive(false);
        }
    }
}
