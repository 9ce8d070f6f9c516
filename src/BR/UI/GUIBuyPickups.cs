/*
 * A screen that opens pickup boxes, either from stock or by paying virtual coins. Start shows the
 * coin price, spawns the 3D box prefab at (0, 1000, 0) and wraps its three item slots. OpenGUI
 * plays the intro on its first call only, then shows either the free-open button with the stock
 * count or the buy button. Both ways of opening consume one box. For each slot they draw a
 * PickupPrize, grant its quantity and show its sprite, then play the open animation. OK plays the
 * close animation, and cancel runs the close callback and leaves the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using System;
using AlbeTix.Store;
using BR.Store;
using Language.Components;

namespace BR.UI
{
    public class GUIBuyPickups : GUIBase
    {
        [Header("Serializable")]
        [SerializeField]
        private Text m_priceText;
        [SerializeField]
        private Animation m_uiAnimation;
        [SerializeField]
        private GameObject m_cameraPickupsBox;
        [SerializeField]
        private GameObject m_buttonOpenFree;
        [SerializeField]
        private GameObject m_infoPanelOpenFree;
        [SerializeField]
        private GameObject m_buttonBuy;
        [SerializeField]
        private GameObject m_infoPanelBuy;
        [SerializeField]
        private StringTMSettings m_quantityOpenFreeText;

        /// <summary>
        /// Taken from the OnCloseCallback extra; OnCancel invokes it before going back, and it may
        /// be null.
        /// </summary>
        private Action m_OnCloseCallback;

        [SerializeField]
        private Utils.RandomGameObjectGetter m_randomGameObject;
        private Item[] m_items;

        /// <summary>
        /// Wraps one slot of the spawned box. The slot needs a child named Prize with a
        /// SpriteRenderer, or the constructor throws.
        /// </summary>
        [Serializable]
        protected class Item
        {
            [SerializeField]
            private SpriteRenderer m_imageToShow;

            public Item(GameObject gameObject)
            {
                this.m_imageToShow = gameObject.transform.Find("Prize").GetComponent<SpriteRenderer>();
            }

            public void SetPrize(Sprite sprite)
            {
                this.m_imageToShow.sprite = sprite;
            }

        }

        /// <summary>
        /// Animation on the spawned box instance. It is instantiated without a parent, so OnDestroy
        /// destroys its GameObject explicitly.
        /// </summary>
        private Animation m_pickupsBoxAnimation;
        /// <summary>
        /// Set by the first OpenGUI so the intro animation and button setup run once; later OpenGUI
        /// calls only do the base work.
        /// </summary>
        private bool m_isFirstFocus = false;

        #region GUIBuyPickups
        protected override void Start()
        {
            base.Start();
            m_priceText.text = BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).GetPrice(CurrencyType.virtualCoin).ToString();

            // The box must be spawned before FindItemsToShowPickups runs, because that method
            // searches this instance's hierarchy.
            m_pickupsBoxAnimation = Instantiate(m_cameraPickupsBox, new Vector3(0, 1000, 0), Quaternion.identity).GetComponent<Animation>();

            GameObject[] itemsPivot = this.FindItemsToShowPickups();
            m_items = new Item[itemsPivot.Length];

            for (int i = 0; i < m_items.Length; i++)
            {
                m_items[i] = new Item(itemsPivot[i]);
            }

            m_OnCloseCallback = GetObjectExtra<Action>("OnCloseCallback", null);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_pickupsBoxAnimation != null)
            {
                Destroy(m_pickupsBoxAnimation.gameObject);
            }
        }

        public void ButtonBuyOnClick()
        {
            // inputActive stays false until the box intro animation completes, so clicks made
            // during the intro are ignored.
            if (!inputActive)
            {
                return;
            }
            // Everything below runs inside the result callback given to BuyConsumable.
            BusInventory.Instance.BuyConsumable(ConsumableType.PickupBox, CurrencyType.virtualCoin, (transaction, success) =>
            {
                if (success)
                {
                    // One box is consumed straight after a successful purchase. Then a prize is
                    // drawn from m_randomGameObject for each of the three slots, and its quantity
                    // is given to the matching multiplayer consumable.
                    BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).Consume(1);
                    for (int i = 0; i < m_items.Length; i++)
                    {
                        PickupPrize prize = m_randomGameObject.GetElement().GetComponent<PickupPrize>();
                        BusMultiplayerConsumableProduct realMultiplayer = BusInventory.Instance.GetMultiplayerConsumableProduct(prize.type);
                        realMultiplayer.Give(prize.quantity);
                        m_items[i].SetPrize(prize.sprite);
                    }
                    AnimateOpenPickupsBox();
                    SoundManager.Instance.PlayBuyComplete();
                }
                else
                {
                    // On failure the no-coins popup is opened with index 0.
                    GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", 0);
                    SoundManager.Instance.PlayButtonGeneric();
                }
            });
        }

        public void ButtonOkOnClick()
        {
            if (!inputActive)
            {
                return;
            }
            this.AnimateClosePickupsBox();
            SoundManager.Instance.PlayButtonGeneric();
        }

        public void ButtonOpenFreeOnClick()
        {
            if (!inputActive)
            {
                return;
            }
            // Same prize draw as the purchase path, but the box comes from existing stock and no
            // coins are spent.
            BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).Consume(1);
            for (int i = 0; i < m_items.Length; i++)
            {
                PickupPrize prize = m_randomGameObject.GetElement().GetComponent<PickupPrize>();
                BusMultiplayerConsumableProduct realMultiplayer = BusInventory.Instance.GetMultiplayerConsumableProduct(prize.type);
                realMultiplayer.Give(prize.quantity);
                m_items[i].SetPrize(prize.sprite);
            }
            this.AnimateOpenPickupsBox();
            SoundManager.Instance.PlayButtonGeneric();
        }

        public void CheckChangeButtons()
        {
            // Stock is cast to int. At zero or below, the free-open controls are swapped for the
            // buy controls; otherwise only the shown count is refreshed.
            int realStock = (int)BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).stock;
            if(realStock <= 0)
            {
                m_buttonBuy.SetActive(true);
                m_infoPanelBuy.SetActive(true);
                m_infoPanelOpenFree.SetActive(false);
                m_buttonOpenFree.SetActive(false);
            }
            else
            {
                m_quantityOpenFreeText.SetAttribute(realStock);
            }
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            if (!m_isFirstFocus)
            {
                m_isFirstFocus = true;
                inputActive = false;
                // Input is disabled here and turned back on by the completion callback of the box
                // intro animation, while the UI intro plays alongside it.
                StartCoroutine(AnimationExtensions.Play(m_pickupsBoxAnimation, "OpenInterface_PickupsBox", false, () => { inputActive = true; }));
                m_uiAnimation.Play("OpenInterface_GuiBuyPickups");
                int realStock = (int)BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).stock;
                // Example: a stock of 2 shows the free-open button with the count 2, while a stock
                // of 0 shows the buy button and buy info panel instead.
                if (realStock > 0)
                {
                    m_infoPanelOpenFree.SetActive(true);
                    m_buttonOpenFree.SetActive(true);
                    m_quantityOpenFreeText.SetAttribute(realStock);
                }
                else
                {
                    m_buttonBuy.SetActive(true);
                    m_infoPanelBuy.SetActive(true);
                }

            }
        }

        public override void OnCancel()
        {
            // The close callback is invoked before BackUI is called.
            if(m_OnCloseCallback != null)
            {
                m_OnCloseCallback();
            }
            GUIManager.instance.BackUI();
            SoundManager.Instance.PlayButtonGeneric();
        }

        private GameObject[] FindItemsToShowPickups()
        {
            Transform pivot = this.m_pickupsBoxAnimation.transform.Find("PivotBox");
            // Exactly three slots, Item0 to Item2 under PivotBox. This count sets the length of
            // m_items, and so how many prizes each opening grants.
            GameObject[] itemsPivot = new GameObject[3];
            for (int i = 0; i < itemsPivot.Length; i++)
            {
                itemsPivot[i] = pivot.transform.Find("Item" + i).gameObject;
            }
            return itemsPivot;
        }

        private void AnimateOpenInterfaces()
        {
            this.m_pickupsBoxAnimation.Play("OpenInterface_PickupsBox");
            this.m_uiAnimation.Play("OpenInterface_GuiBuyPickups");
        }

        private void AnimateOpenPickupsBox()
        {
            this.m_pickupsBoxAnimation.Play("OpenPickupsBox_PickupBox");
            this.m_uiAnimation.Play("OpenPickupsBox_GuiBuyPickups");
        }

        private void AnimateClosePickupsBox(Action callback = null)
        {
            this.m_pickupsBoxAnimation.Play("ClosePickupsBox_PickupBox");
            this.m_uiAnimation.Play("ClosePickupsBox_GuiBuyPickups");
        }

        #endregion
    }
}
