/*
 * Store card for a whole character-customization set. Setting stores the set, its icon and its
 * part products. Clicking either button scrolls to the card, tells the parent GUISetCustom which
 * set to show, and one frame later opens the sets popup in a mode chosen by whether every part is
 * already bought. UpdateGui switches between the buy-set button and the select or selected
 * controls. The parent GUISetCustom and the scroll snap are looked up in the parent hierarchy on
 * first use and cached.
 */
namespace BR.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.UI.Extensions;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class ButtonStoreCustomSets : UIBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private CharacterCustomizationSet m_characterCustomizationSet;

        [SerializeField]
        private Image m_iconSprite;
        [SerializeField]
        private Button m_setButton;
        [SerializeField]
        private Button m_selectButton;
        [SerializeField]
        private Image m_buttonSelected;

        /// <summary>
        /// Set through Setting or Products. The click path and partsIds read it without a null
        /// check, and ShowPopup needs at least one entry.
        /// </summary>
        private List<BR.Store.BusCharacterCustomizationPartProduct> m_products;
        private bool m_tokensAvailable = false;
        private List<string> m_partsIds;

        private GUISetCustom m_interface;
        private HorizontalScrollSnap m_scrollSnap;

        public CharacterCustomizationSet characterCustomizationSet
        {
            get { return m_characterCustomizationSet; }
            set { m_characterCustomizationSet = value; }
        }

        public List<Store.BusCharacterCustomizationPartProduct> Products
        {
            get { return m_products; }
            set { m_products = value; }
        }

        public List<string> partsIds
        {
            get
            {
                // Built once from m_products and then cached. Replacing Products afterwards does
                // not rebuild it, so the ids still come from the list read the first time.
                if (m_partsIds == null)
                {
                    m_partsIds = new List<string>();
                    for (int i = 0; i < m_products.Count; i++)
                    {
                        m_partsIds.Add(m_products[i].id);
                    }
                }
                return m_partsIds;
            }
        }

        protected GUISetCustom _interface
        {
            get
            {
                if (m_interface == null)
                {
                    // The assert reports a card with no GUISetCustom above it, and the lookup
                    // repeats while the field stays null.
                    m_interface = GetComponentInParent<GUISetCustom>(); ;
                    Debug.Assert(m_interface != null);
                }
                return m_interface;
            }
        }

        protected HorizontalScrollSnap _scrollSnap
        {
            get
            {
                if (m_scrollSnap == null)
                {
                    m_scrollSnap = GetComponentInParent<HorizontalScrollSnap>();
                }
                return m_scrollSnap;
            }
        }

        private RectTransform m_rectTransform;
        public RectTransform rectTranform
        {
            get
            {
                if (m_rectTransform == null)
                {
                    m_rectTransform = GetComponent<RectTransform>();
                }
                return m_rectTransform;
            }
        }

        protected override void Start()
        {
            base.Start();

            m_setButton.onClick.AddListener(SetButtonOnClick);
            // Both buttons run the same handler, and UpdateGui decides which of them is visible.
            m_selectButton.onClick.AddListener(SetButtonOnClick);
        }

        public void Setting(CharacterCustomizationSet characterCustomizationSet, Sprite icon, List<Store.BusCharacterCustomizationPartProduct> m_productsParts)
        {
            m_characterCustomizationSet = characterCustomizationSet;
            m_iconSprite.sprite = icon;
            // The caller's list is kept as a reference, not copied, so later changes by the caller
            // show up here.
            m_products = m_productsParts;
        }

        //Método para seleccionar desde el panel del recorrible
        public void OnPointerClick(PointerEventData eventData)
        {
            _scrollSnap.GoToScreen(transform.GetSiblingIndex());
        }

        public void SetButtonOnClick()
        {
            if (_interface.inputActive)
            {
                OnPointerClick(null);
                // The set's index in the interface decides which item ItemShown displays.
                var i = _interface.GetIndexbyId(m_characterCustomizationSet);
                _interface.ItemShown(i);
                SoundManager.Instance.PlayButtonGeneric();

                // Scans the parts from last to first and stops at the first unbought one. An empty
                // list counts as all bought.
                var m_AllProductsBought = true;
                for (int j = m_products.Count - 1; j >= 0; j--)
                {
                    if (!m_products[j].IsBought())
                    {
                        m_AllProductsBought = false;
                        break;
                    }
                }

                StartCoroutine(ShowPopup(m_AllProductsBought));
            }
        }

        IEnumerator ShowPopup(bool isAllProductPuchase)
        {
            // The one-frame wait makes the popup open after the scroll, ItemShown and sound calls
            // made earlier in SetButtonOnClick.
            yield return null;
            if (isAllProductPuchase)
            {
                // Index 1 is used when every part is bought, the Loro constant for an unbought
                // Loro set, and 0 for any other unbought set.
                global::UI.GUIManager.instance.ShowPopup(ConstGUI.sets, "index", 1);
            }
            else
            {
                // The set type is taken from the first part, so the list must hold at least one
                // product.
                if (m_products[0].set == CharacterCustomizationSet.Loro)
                {
                    global::UI.GUIManager.instance.ShowPopup(ConstGUI.sets, "index", ConstGUI.Sets.buyLoroSet);
                }
                else
                {
                    global::UI.GUIManager.instance.ShowPopup(ConstGUI.sets, "index", 0);
                }
            }
            // Runs after every branch, so the current GUI always receives the set type and the
            // same product list.
            global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI, "setType", m_products[0].set, "products", m_products);
        }

        void GetProductsByTokens()
        {
            foreach (Store.BusCharacterCustomizationPartProduct product in m_products)
            {
                // Buys each part with its second price currency, so each product needs at least
                // two price definitions. The result callback is empty.
                BR.Store.BusInventory.Instance.BuyProductNoIAP(product.id, product.priceDefinitions[1].currencyType, (xlibTransaction, success) =>
                {
                });
            }
        }

        public void UpdateGui(bool IsBought, bool Equipped)
        {
            // A bought set shows select or selected depending on Equipped, and hides the set
            // button. An unbought set shows only the set button.
            if (IsBought)
            {
                m_selectButton.gameObject.SetActive(!Equipped);
                m_buttonSelected.gameObject.SetActive(Equipped);
                m_setButton.gameObject.SetActive(false);
            }
            else
            {
                m_setButton.gameObject.SetActive(true);
                m_selectButton.gameObject.SetActive(false);
                m_buttonSelected.gameObject.SetActive(false);
            }
        }

        private void UpdateStateTokensAvailable()
        {
            m_tokensAvailable = false;
        }

        private bool GetBoughtProductByToken(Store.CurrencyType currency)
        {
            // Scans backwards and returns the bought state of the last part whose second price
            // uses the given currency. Returns false when no part does.
            for (int i = m_products.Count - 1; i >= 0; i--)
            {
                if (m_products[i].priceDefinitions[1].currencyType == currency)
                {
                    return m_products[i].IsBought();
                }
            }
            return false;
        }
    }

}
