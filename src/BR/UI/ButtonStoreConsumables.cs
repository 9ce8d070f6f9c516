/*
 * Drives one page of a store scroll that sells a consumable for virtual coins. Start looks up the
 * product in BusInventory by the serialized type, fills the price and stock labels, and subscribes
 * to stock-change messages so the quantity label follows later changes; OnDestroy unsubscribes.
 * Each frame, Update shows the information button only while this page sits near the centre
 * marker's x and hides it again once the page moves away, playing the hide animation first if the
 * information is open. m_isPlayAnimation, set by WaitForAnimationEnd, keeps Update and the
 * information click from starting overlapping animations.
 */
using AlbeTix.Store;
using BR.Store;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace BR.UI
{
    public class ButtonStoreConsumables : UIBehaviour
    {
        [SerializeField] private Transform m_ScreenOfCenter;
        [SerializeField] protected ConsumableType m_consumableType;
        [SerializeField] protected Text m_textQuantity;
        [SerializeField] protected Text m_textPrice;
        [SerializeField] protected GameObject m_buttonInformation;

        /// <summary>
        /// Set only in Start, so it is null before the first frame; a subclass that needs the
        /// product earlier, such as in Awake, has to look it up itself.
        /// </summary>
        protected BusConsumableProduct m_consumableProduct;
        private Animation m_animation;
        /// <summary>
        /// True while WaitForAnimationEnd runs; Update and ButtonInformationOnClick start no new
        /// animation while it is set.
        /// </summary>
        bool m_isPlayAnimation;
        /// <summary>
        /// Whether the information is open. A click flips it when its animation starts, while
        /// Update flips it only in the callback of its hide animation.
        /// </summary>
        bool m_isShowInformation;
        protected override void Start()
        {
            base.Start();
            m_animation = GetComponent<Animation>();
            m_consumableProduct = BusInventory.Instance.GetConsumableProduct(m_consumableType);
            m_textPrice.text = m_consumableProduct.GetPrice(CurrencyType.virtualCoin).ToString();
            // The stock is cast to int, which drops any fractional part, so a stock of 2.9 shows
            // as "2".
            m_textQuantity.text = ((int)m_consumableProduct.stock).ToString();
            AddListeners();
        }

        private void Update()
        {
            if (!m_buttonInformation.activeSelf)
            {
                // The button is shown within 0.1 of the centre's x and hidden only beyond 0.2.
                // Between the two neither branch fires, so a page resting near the edge keeps its
                // state instead of toggling each frame. With the centre at x = 0: x = 0.05 shows
                // the button, 0.15 leaves it as it is, 0.25 hides it.
                if (m_ScreenOfCenter.position.x + 0.1  > this.transform.position.x)
                {
                    if (m_ScreenOfCenter.position.x - 0.1f < this.transform.position.x)
                    {
                        m_buttonInformation.SetActive(true);
                    }
                }
            }
            if (m_buttonInformation.activeSelf)
            {
                if (this.transform.position.x > m_ScreenOfCenter.position.x + 0.2f || this.transform.position.x < m_ScreenOfCenter.position.x - 0.2f)
                {
                    // Open information is closed through the hide animation, and the button goes
                    // inactive only in its callback. The m_isPlayAnimation check stops a new
                    // coroutine from starting on every frame while the first one is still running.
                    if (m_isShowInformation)
                    {
                        if (!m_isPlayAnimation)
                        {
                            StartCoroutine(WaitForAnimationEnd(false, () =>
                            {
                                m_isShowInformation = !m_isShowInformation;
                                m_buttonInformation.SetActive(false);
                            }));
                        }
                    }
                    else
                    {
                        m_buttonInformation.SetActive(false);
                    }
                }
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        public void ButtonBuyOnClick()
        {
            // CallBackBuy does not touch the quantity label; that label changes only through
            // ProductStockChanged.
            BusInventory.Instance.BuyConsumable(m_consumableType, CurrencyType.virtualCoin, CallBackBuy);
        }

        public void ButtonInformationOnClick()
        {
            if (!m_isPlayAnimation)
            {
                // Clicks count only inside the same 0.1 band that Update uses to show the button.
                if (m_ScreenOfCenter.position.x + 0.1 > this.transform.position.x)
                {
                    if (m_ScreenOfCenter.position.x - 0.1f < this.transform.position.x)
                    {
                        SoundManager.Instance.PlayButtonGeneric();
                        m_isShowInformation = !m_isShowInformation;
                        StartCoroutine(WaitForAnimationEnd(m_isShowInformation));
                    }
                }
            }
        }




        private void AddListeners()
        {
            Messenger.AddListener<Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
        }
        private void RemoveListeners()
        {
            Messenger.RemoveListener<Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
        }
        protected virtual void ProductStockChanged(Product product)
        {
            // Messages arrive for every product; only a consumable of this button's type refreshes
            // the label.
            if (product is BusConsumableProduct && m_consumableType == ((BusConsumableProduct)product).type)
            {
                UpdateQuantityText();
            }
        }

        private System.Collections.IEnumerator WaitForAnimationEnd(bool activeState, System.Action callback = null)
        {
            // The flag stays set until the nested animation coroutine finishes, so it covers the
            // whole show or hide.
            m_isPlayAnimation = true;
            string nameAnimation = activeState ? "showInformation" : "hideInformation";
            yield return StartCoroutine(m_animation.Play(nameAnimation, false, callback));
            m_isPlayAnimation = false;
        }

        protected virtual void CallBackBuy(TransactionVirtual transaction, bool success)
        {
            if (success)
            {
                SoundManager.Instance.PlayBuyComplete();
            }
            else
            {
                // On failure popup 9 is opened, and the "currencyType" extra is then attached to
                // whatever GUIManager reports as the current GUI at that moment.
                global::UI.GUIManager.instance.ShowPopup(9, "index", 0);
                global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI, "currencyType", CurrencyType.virtualCoin);
            }
        }
        private void UpdateQuantityText()
        {
            m_textQuantity.text = ((int)m_consumableProduct.stock).ToString();
        }
    }
}
