using System;
using AlbeTix.Store;
using BR;
using BR.Store;
using UI;
using UnityEngine;

public class EnhancePremiumButton : AIAPButton
{
    [SerializeField] private GameObject m_ActiveText;
    [SerializeField] private GameObject activatedTemp;
    [SerializeField] private GameObject activatedPermanet;
    [SerializeField] private GameObject buyBtn;
    private DateTime m_DateToFinishBooster;
    private BusIAPProduct m_Product;
    protected override void Start()
    {
        Messenger.AddListener<Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
        base.Start();
        m_Product = BusInventory.Instance.FindProduct<BusIAPProduct>(storeId);
        if (m_Product.IsBought())
        {
            alredyBought();
        }
    }

    protected override void OnDestroy()
    {
        Messenger.RemoveListener<Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
        base.OnDestroy();
    }

    private void ProductStockChanged(Product product)
    {
        if (storeId.Equals(product.id))
        {
            alredyBought();
        }
    }

    public override void ButtonOnClick()
    {
        SoundManager.Instance.PlayButtonGeneric();   
        BusInventory.Instance.BuyEnhancePremiumIAP(storeId, (success) =>
        {
            if (success)
            {
                alredyBought();
                GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, new object[]{"index", 1});
            }
            else
            {
                GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, new object[]{"index", 0});
            }
        });
    }

    protected override void OnOfferEnds(string offerId)
    {
        if (storeId.Equals(offerId))
        {
            gameObject.SetActive(false);
        }
    }

    private void alredyBought()
    {
        if (m_Product.IsBought())
        {
            
            if (m_Product.isPermanent)
            {
                activatedPermanet.SetActive(true);
                activatedTemp.SetActive(false);
            }
            else
            {
                activatedTemp.SetActive(true);
                activatedPermanet.SetActive(false);
                if (m_Product.isAvailable)
                {
                    m_DateToFinishBooster = new DateTime(m_Product.activationTime);
                }
            }

            m_priceText.gameObject.SetActive(false);
            buyBtn.SetActive(false);
            m_ActiveText.SetActive(true);
            
        }
        else
        {
            activatedTemp.SetActive(false);
            activatedPermanet.SetActive(false);
            m_priceText.gameObject.SetActive(true);
            buyBtn.SetActive(true);
            m_ActiveText.SetActive(false);
        }
    }

    private void Update()
    {
        if (m_DateToFinishBooster.Ticks != 0 && !m_Product.isPermanent)
        {
            if (m_Product.isAvailable)
            {
                UpdateTimer(m_DateToFinishBooster - DateTime.Now);
            }
            if ((m_DateToFinishBooster - DateTime.Now).TotalMinutes <= 0)
            {
                m_DateToFinishBooster = new DateTime(0);
                BusInventory.Instance.CheckTimeProduct();
                alredyBought();

            }
        }


#if UNITY_EDITOR || DEVELOPMENT_BUILD
        if (Input.GetKeyDown(KeyCode.L))
        {
            BusIAPProduct p = BusInventory.Instance.FindProduct<BusIAPProduct>("premiumCoinMultiplier");
            p.stock = 1f;
            p.activationTime = 0;
        }
#endif
    }
}
