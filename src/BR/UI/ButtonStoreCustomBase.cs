/*
 * Drives one store card in a horizontally snapping list of customization items. Setting binds the
 * card to a store product by id and reads its one or two price currencies. UpdateGui chooses which
 * of the buy, free, select, selected and Facebook controls are visible, and the click handlers
 * buy, equip or log in. Start has to run first, since it is where every button gets its handler.
 * The parent store interface and the scroll snap are both looked up in the parent hierarchy on
 * first use and cached. The base Setting ignores obj, and the subclasses decide how it is shown.
 */
namespace BR.UI
{
    using UnityEngine.UI.Extensions;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using global::Facebook;

    public class ButtonStoreCustomBase<TTYPE> : UIBehaviour, IPointerClickHandler where TTYPE : Object
    {
        [SerializeField]
        private string m_id;

        /// <summary>
        /// Not serialized; it is filled on first use by the scrollSnap property.
        /// </summary>
        private HorizontalScrollSnap m_scrollSnap;

        [SerializeField]
        private BR.Store.CurrencyType m_currencyPrimary;

        [SerializeField]
        private BR.Store.CurrencyType m_currencySecondary;

        [SerializeField]
        private Button m_buttonBuy;
        [SerializeField]
        private Button m_buyButtonSecondary;

        [SerializeField]
        private Button m_buttonSelect;
        [SerializeField]
        private Button m_buttonFree;

        [SerializeField]
        private GameObject m_buttonSelected;

        [SerializeField]
        private Button m_buttonFacebookGift;
        [SerializeField]
        private GameObject m_freeDisplay;

        [SerializeField]
        private Text m_priceText;

        [SerializeField]
        private Image m_currencyIconImage;

        [SerializeField]
        private ItemsIDforUI m_currencyIconsUI;

        /// <summary>
        /// A product whose id contains this text and whose stock is below 1 is handled as the Loro
        /// set, both in ButtonBuyOnClick and in UpdateGui.
        /// </summary>
        private static string loroSetId = "017";

        /// <summary>
        /// Stays null until Setting runs. UpdateGui returns early while it is null, but the buy and
        /// Facebook handlers read it directly, so Setting must run before those clicks.
        /// </summary>
        private Store.BusProduct m_product;
        private IGUICustomStore m_interface;

        public string id
        {
            get { return m_id; }
        }

        protected HorizontalScrollSnap scrollSnap
        {
            get
            {
                if (m_scrollSnap == null)
                {
                    // GetComponentInParent also checks this object itself. The result is cached
                    // only when it is non-null, so a missing snap is searched for again on every
                    // access.
                    m_scrollSnap = GetComponentInParent<HorizontalScrollSnap>();
                }
                return m_scrollSnap;
            }
        }

        public BR.Store.CurrencyType currencyPrimary
        {
            get { return m_currencyPrimary; }
            set { m_currencyPrimary = value; }
        }

        public BR.Store.CurrencyType currencySecondary
        {
            get { return m_currencySecondary; }
            set { m_currencySecondary = value; }
        }

        protected IGUICustomStore _interface
        {
            get
            {
                if (m_interface == null)
                {
                    m_interface = GetComponentInParent<IGUICustomStore>();
                    // Reports a card that has no IGUICustomStore above it. While the field stays
                    // null, the lookup runs again on the next access.
                    Debug.Assert(m_interface != null);
                }
                return m_interface;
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
            // The secondary, main and free buttons all call the same buy handler, which picks the
            // currency itself. They differ only in when UpdateGui shows them.
            m_buyButtonSecondary.onClick.AddListener(ButtonBuyOnClick);
            m_buttonBuy.onClick.AddListener(ButtonBuyOnClick);
            m_buttonSelect.onClick.AddListener(ButtonSelectOnClick);
            m_buttonFacebookGift.onClick.AddListener(ButtonFacebookOnClick);
			m_buttonFree.onClick.AddListener(ButtonBuyOnClick);
        }

        public virtual void Setting(string id, TTYPE obj)
        {
            m_id = id;
            // The product must exist and have at least one price definition, because entry 0 is
            // read without a check.
            m_product = BR.Store.BusInventory.Instance.FindProduct<BR.Store.BusProduct>(id);
            m_currencyPrimary = m_product.priceDefinitions[0].currencyType;
            if (m_product.priceDefinitions.Length > 1)
            {
                m_currencySecondary = m_product.priceDefinitions[1].currencyType;
            }
            else
            {
                // CurrencyType.max means there is no secondary currency. Every later check
                // compares against it before it reads the secondary stock.
                m_currencySecondary = BR.Store.CurrencyType.max;
            }
            // The first label always shows the virtual coin price. UpdateGui rewrites it with the
            // primary-currency price whenever the price tag is shown.
            m_priceText.text = m_product.GetPrice(BR.Store.CurrencyType.virtualCoin).ToString();
            // The icon is looked up by the enum name, so a primary of premiumCoin looks up
            // "premiumCoin".
            m_currencyIconImage.sprite = m_currencyIconsUI.GetObject<Sprite>(m_currencyPrimary.ToString());
        }

        protected void ButtonSelectOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // OnPointerClick ignores its argument and only scrolls the snap to this card, so null
            // is enough.
            OnPointerClick(null);
            _interface.ItemSelected(m_id);
        }

        /// <summary>
        /// buy with cost to select button, it's method cost to select shown below this button
        /// </summary>
        protected virtual void ButtonBuyOnClick()
        {
            // All purchases are ignored while the store interface reports that input is inactive.
            if (_interface.inputActive)
            {
                // A Loro set with no stock opens the sets popup and does not buy the single item.
                if (m_product.stock < 1 && m_product.id.Contains(loroSetId))
                {
                    global::UI.GUIManager.instance.ShowPopup(ConstGUI.sets, "index", ConstGUI.Sets.buyLoroSet);
                    // The extras go to whatever GUI is current once the popup has been shown, with
                    // the set type and its product list.
                    global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI, "setType", CharacterCustomizationSet.Loro, "products", Store.BusInventory.Instance.GetCharacterCustomizationSetProducts(CharacterCustomizationSet.Loro));
                }
                else
                {
                    // The secondary currency wins whenever the player holds any of it. With a
                    // secondary stock of 2 the buy spends that currency, and with 0 it falls back
                    // to the primary one.
                    var currency = m_currencyPrimary;
                    if (m_currencySecondary != Store.CurrencyType.max && Store.BusInventory.Instance.GetCurrencyStock(m_currencySecondary) > 0)
                    {
                        currency = m_currencySecondary;
                    }
                    OnPointerClick(null);
                    // The callback gets the transaction and a success flag. On failure, the
                    // transaction price is handed to the no-coins popup.
                    BR.Store.BusInventory.Instance.BuyProductNoIAP(id, currency, (xlibTransaction, success) =>
                    {
                        if (success)
                        {
                            SoundManager.Instance.PlayBuyComplete();
                            _interface.ItemSelected(m_id);
                        }
                        else
                        {
                            // Failure popups exist only for premium and virtual coins. A failed
                            // buy in any other currency shows nothing.
                            if (currency == BR.Store.CurrencyType.premiumCoin)
                            {
                                // A remote-config flag picks between the direct premium-purchase
                                // popup and the gems popup with rewards forced off.
                                if (FirebaseRemoteConfigManager.Instance.GetValueBool("buy_premium_coin_direct_in_game"))
                                {
                                    global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", ConstGUI.NoCoins.noPremiumAvailable);
                                    global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI, "productCurrency", Store.CurrencyType.premiumCoin, "is_premium_coins_button_available", true, "coins_premium_required", xlibTransaction.price);
                                }
                                else
                                {
                                    global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", ConstGUI.NoCoins.noAvailableGems);
                                    global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI, "forceRewardOff", true, "productPrice", xlibTransaction.price, "productCurrency", Store.CurrencyType.premiumCoin, "inGamePopUp", true);
                                }
                            }
                            else if (currency == BR.Store.CurrencyType.virtualCoin)
                            {
                                global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", ConstGUI.NoCoins.noAvailableCoins);
                            }
                        }
                    });
                }
            }
        }

        protected virtual void ButtonFacebookOnClick()
        {
            GUIStoreCustomBase i = GetComponentInParent<GUIStoreCustomBase>();

            // After a successful login the card redraws using the product's current equipped flag.
            // A failed login leaves it unchanged.
            Singleton<FacebookManagerBase<BR.Facebook.BusUserData>>.Instance.Login(
                (success) =>
                {
                    if (success)
                    {
                        UpdateGui(m_product.equipped);
                    }
                }
            );
        }

        //Método para seleccionar desde el panel del recorrible
        public void OnPointerClick(PointerEventData eventData)
        {
            // The card's sibling index is used as its screen index in the snap, so cards must sit
            // in display order under the snap's content.
            scrollSnap.GoToScreen(transform.GetSiblingIndex());
        }

        public virtual void UpdateGui(bool isEquipped)
        {
            // Nothing is changed before Setting has bound a product.
            if (m_product == null)
                return;
            //Loro Set
            if (m_product.stock < 1 && m_product.id.Contains(loroSetId))
            {
                // The Loro-set layout shows only the free display and the secondary buy button,
                // and hides every other control.
                m_freeDisplay.SetActive(true);
                m_buyButtonSecondary.gameObject.SetActive(true);
                //hide price-cost tag
                m_priceText.transform.parent.gameObject.SetActive(false);
                //no equip stuff
                m_buttonSelect.gameObject.SetActive(false);
                m_buttonSelected.gameObject.SetActive(false);
                //no buy stuff
                m_buttonBuy.gameObject.SetActive(false);
                //no facebook
                m_buttonFacebookGift.gameObject.SetActive(false);
                //no need
                m_buttonFree.gameObject.SetActive(false);
            }
            else
            {
                var areTokensAvailable = false;
                // Uses the same test as ButtonBuyOnClick, so the button shown matches the currency
                // that will be spent.
                if (m_currencySecondary != Store.CurrencyType.max && Store.BusInventory.Instance.GetCurrencyStock(m_currencySecondary) > 0)
                {
                    areTokensAvailable = true;
                }
                // The states exclude each other. The price tag and buy button appear only when the
                // item is unbought, is not a Facebook gift, and no secondary currency is held.
                // With secondary currency held, the free button replaces them.
                if (!areTokensAvailable && !m_product.IsBought() && !m_product.facebookGift)
                {
                    m_priceText.transform.parent.gameObject.SetActive(true);
                    m_priceText.text = m_product.GetPrice(m_currencyPrimary).ToString();
                }
                else
                {
                    m_priceText.transform.parent.gameObject.SetActive(false);
                }
                m_buttonBuy.gameObject.SetActive(!areTokensAvailable && !m_product.IsBought() && !m_product.facebookGift);
                m_buttonFree.gameObject.SetActive(areTokensAvailable && !m_product.IsBought() && !m_product.facebookGift);
                m_buyButtonSecondary.gameObject.SetActive(false);
                // Once the item is bought, exactly one of select or selected shows, depending on
                // isEquipped.
                m_buttonSelect.gameObject.SetActive(m_product.IsBought() && !isEquipped);
                m_buttonSelected.SetActive(m_product.IsBought() && isEquipped);
                // An unbought Facebook-gift item shows the free display and the gift button, and
                // no price or buy button.
                if (m_product.facebookGift && !m_product.IsBought())
                {
                    m_freeDisplay.SetActive(true);
                    m_buttonFacebookGift.gameObject.SetActive(true);
                }
                else
                {
                    m_freeDisplay.SetActive(false);
                    m_buttonFacebookGift.gameObject.SetActive(false);
                }
            }
        }

    }

}
