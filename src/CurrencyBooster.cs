/*
 * Shows whether the product with m_ProductId has been bought: the booster icon with its clip
 * playing when bought, and the plain icon with the clip stopped otherwise. The check runs in Start
 * and again on each stock-changed message for that product id.
 */
using System;
using AlbeTix.Store;
using UnityEngine;

public class CurrencyBooster : MonoBehaviour
{
    [SerializeField]
    private GameObject m_WithoutBoosterIcon;
    [SerializeField]
    private GameObject m_BoosterIcon;

    [SerializeField]
    private Animation m_Animation;
    [SerializeField]
    private String m_BoosterAnimation;

    [SerializeField]
    private string m_ProductId;

    private void Start()
    {
        // With no product id it neither checks nor subscribes, so the icons stay as set in the
        // scene.
        if (string.IsNullOrEmpty(m_ProductId))
        {
            return;
        }
        CheckBooster();
        Messenger.AddListener<Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
    }

    private void ProductStockChanged(Product product)
    {
        // Stock messages for other products are ignored.
        if (product.id.Equals(m_ProductId))
        {
            CheckBooster();
        }
    }

    private void CheckBooster()
    {
        if (BR.Store.BusInventory.Instance.FindProduct(m_ProductId).IsBought())
        {
            m_BoosterIcon.SetActive(true);
            m_WithoutBoosterIcon.SetActive(false);
            m_Animation.Play(m_BoosterAnimation);
        }
        else
        {
            m_BoosterIcon.SetActive(false);
            m_WithoutBoosterIcon.SetActive(true);
            m_Animation.Stop();
        }
    }
}
