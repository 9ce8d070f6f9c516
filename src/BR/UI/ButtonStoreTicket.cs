/*
 * Ticket variant of the consumable store button that shows either a buy button or an open button,
 * depending on whether the ticket is bought. It takes the stock label, the information handling
 * and the stock-change subscription from ButtonStoreConsumables. It resets the two buttons
 * whenever that subscription reports a change to its own type, and it opens popup 10 after a
 * successful purchase or when the open button is clicked.
 */
using BR.Store;
using UnityEngine;

namespace BR.UI
{
    public class ButtonStoreTicket : ButtonStoreConsumables
    {
        [SerializeField] private GameObject m_buyButton;
        [SerializeField] private GameObject m_openButton;
        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();
            AddListener();
            // Awake runs before the base Start fills m_consumableProduct, so the product is
            // fetched here directly; exactly one of the two buttons is left active.
            if (BusInventory.Instance.GetConsumableProduct(m_consumableType).IsBought())
            {
                m_buyButton.SetActive(false);
            }
            else
            {
                m_openButton.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListener();
        }

        void AddListener()
        {

        }

        void RemoveListener()
        {

        }

        public void OpenButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            global::UI.GUIManager.instance.ShowPopup(10);
        }

        protected override void CallBackBuy(AlbeTix.Store.TransactionVirtual transaction, bool success)
        {
            if (success)
            {
                SoundManager.Instance.PlayBuyComplete();
                global::UI.GUIManager.instance.ShowPopup(10);
            }
            else
            {
                // Unlike the base class, no "currencyType" extra is attached to the popup here.
                global::UI.GUIManager.instance.ShowPopup(9, "index", 0);
            }
        }

        protected override void ProductStockChanged(AlbeTix.Store.Product product)
        {
            // The base call refreshes the quantity label. The buy and open buttons are then set
            // from IsBought, so one is always the opposite of the other.
            base.ProductStockChanged(product);

            if(product is BusConsumableProduct)
            {
                BusConsumableProduct ticket = product as BusConsumableProduct;
                if(m_consumableType == ticket.type)
                {
                    m_buyButton.SetActive(!ticket.IsBought());
                    m_openButton.SetActive(ticket.IsBought());
                }
            }
        }
    }
}
