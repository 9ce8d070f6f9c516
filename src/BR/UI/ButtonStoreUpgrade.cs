/*
 * One page of the store scroll for a power-up upgrade bought with virtual coins. Start fetches the
 * upgrade product from BusInventory, and UpdateUpgrade draws the price, one lit icon per level
 * reached and the completed state at the maximum level. Unlike the consumable button, it has no
 * stock-change subscription, so the display is redrawn only after a successful purchase through
 * CallBackBuy. Update and the information button use the same centre-distance bands and animation
 * guard as ButtonStoreConsumables.
 */
using AlbeTix.Store;
using BR.Store;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace BR.UI
{
    public class ButtonStoreUpgrade : UIBehaviour
    {
        [SerializeField] private Transform m_ScreenOfCenter;
        [SerializeField] private PowerUpUpgradeType m_consumableType;
        [SerializeField] private Image[] m_iconLevelUpgrade;
        [SerializeField] private Text m_textPrice;
        [SerializeField] private GameObject m_buttonBuy;
        [SerializeField] private GameObject m_panelPrice;
        [SerializeField] private GameObject m_panelCompleteUpgrade;
        [SerializeField] private GameObject m_buttonInformation;
        /// <summary>
        /// Set in Start; UpdateUpgrade reads its current level, maximum level and price from it.
        /// </summary>
        private BusUpgradeProduct m_upgradeProduct;




        private Animation m_animation;
        /// <summary>
        /// Set for as long as WaitForAnimationEnd runs; Update and the information click both wait
        /// for it to clear.
        /// </summary>
        bool m_isPlayAnimation;
        bool m_isShowInformation;

        protected override void Start()
        {
            base.Start();
            m_animation = GetComponent<Animation>();
            m_upgradeProduct = BusInventory.Instance.GetUpgradeProduct(m_consumableType);
            m_textPrice.text = m_upgradeProduct.GetPrice(CurrencyType.virtualCoin).ToString();
            UpdateUpgrade();
        }


        private void Update()
        {
            if (!m_buttonInformation.activeSelf)
            {
                // The button is shown within 0.1 of the centre's x and hidden beyond 0.2, and
                // nothing changes in between. With the centre at 0, x = 0.15 keeps whatever state
                // the button already had.
                if (m_ScreenOfCenter.position.x + 0.1 > this.transform.position.x)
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
                    // An open information panel is closed by the hide animation first, and the
                    // button is deactivated in its callback. While that runs, m_isPlayAnimation
                    // stops a second coroutine from starting on later frames.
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

        public void ButtonBuyOnClick()
        {
            // Success and failure are both handled in CallBackBuy.
            BusInventory.Instance.BuyUpgrade(m_consumableType, CurrencyType.virtualCoin, CallBackBuy);
        }

        public void ButtonInformationOnClick()
        {
            if (!m_isPlayAnimation)
            {
                // Only a page inside the 0.1 centre band reacts to the click.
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

        private void CallBackBuy(TransactionVirtual transaction, bool success)
        {
            if (success)
            {
                SoundManager.Instance.PlayBuyComplete();
                // After a purchase, the level icons, the price and the max-level state are redrawn
                // from the product.
                UpdateUpgrade();
            }
            else
            {
                // On failure only popup 9 is opened, and the display is not redrawn.
                global::UI.GUIManager.instance.ShowPopup(9, "index", 0);
            }
        }

        private System.Collections.IEnumerator WaitForAnimationEnd(bool activeState, System.Action callback = null)
        {
            m_isPlayAnimation = true;
            string nameAnimation = activeState ? "showInformation" : "hideInformation";
            yield return StartCoroutine(m_animation.Play(nameAnimation, false, callback));
            m_isPlayAnimation = false;
        }

        private void UpdateUpgrade()
        {
            int currentLevel = m_upgradeProduct.currentLevel;
            // The price is re-read here so it is current after each purchase, not only at Start.
            m_textPrice.text = m_upgradeProduct.GetPrice(CurrencyType.virtualCoin).ToString();

            // Icons below the current level are lit. With currentLevel 2 and five icons, icons 0
            // and 1 are enabled and icons 2 to 4 are disabled.
            for (int i = 0; i < m_iconLevelUpgrade.Length; i++)
            {
                if (i < currentLevel)
                {
                    m_iconLevelUpgrade[i].enabled = true;
                }
                else
                {
                    m_iconLevelUpgrade[i].enabled = false;
                }
            }

            // Only an exact match with maxLevel switches to the completed panel and hides buying;
            // below that level the panels are left as they are.
            if (currentLevel == m_upgradeProduct.maxLevel)
            {
                m_panelCompleteUpgrade.SetActive(true);
                m_buttonBuy.SetActive(false);
                m_panelPrice.SetActive(false);
            }
        }
    }
}
