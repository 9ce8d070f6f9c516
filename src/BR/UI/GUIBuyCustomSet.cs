/*
 * Shows a set of character customization parts passed in as the "products" extra, marking owned
 * parts and pricing the rest as one purchase. Start resolves each product to its
 * inspector-configured display slot from the first character of its id, sums unbought prices per
 * currency into m_prices, and builds one price panel per currency. BtnBuyOnClick checks those
 * totals against inventory stock and either buys every product or opens a no-coins popup
 * describing which currencies are short.
 */
using System.Collections.Generic;
using AlbeTix.Store;
using Language;
using Language.Components;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
	public class GUIBuyCustomSet : global::UI.GUIBase
	{

        [SerializeField] protected ItemsIDforUI m_itemsIcons;

        [SerializeField] private SerializableObjShowPart[] m_objsToShowPart;

        [SerializeField] private StringTMSettings m_titleText;
        [SerializeField] private GameObject m_priceBasePanelPivot;
        [SerializeField] private RectTransform m_pricePanelsContent;

        private List<BR.Store.BusCharacterCustomizationPartProduct> m_products;
        /// <summary>
        /// Total price per currency of the parts not yet owned, built in Start and read by
        /// BtnBuyOnClick.
        /// </summary>
        private IDictionary<BR.Store.CurrencyType, float> m_prices;

        protected override void Start()
		{
			base.Start();
            
	        m_products = GetObjectExtra<List<BR.Store.BusCharacterCustomizationPartProduct>>("products");

            m_prices = new Dictionary<BR.Store.CurrencyType, float>();

	        int length = m_products.Count;
			for(int i = 0; i<length; i++)
			{
                BR.Store.BusCharacterCustomizationPartProduct item = m_products[i];
                // The part type is the first character of the product id, parsed as a
                // CustomizationPart name ignoring case.
                string potentialCP = item.id.Substring(0, 1);
                CustomizationPart cp = (CustomizationPart)System.Enum.Parse(typeof(CustomizationPart), potentialCP, true);
                // GetPart returns null when no configured slot matches this part type.
                SerializableObjShowPart part = GetPart(cp);
                Texture2D textureSprite = Resources.Load<Texture2D>("IconsUI/Custom/" + item.id);
                part.partIcon.sprite = textureSprite.Create();
                                 
                bool isBought = item.IsBought();
                part.boughtImage.gameObject.SetActive(isBought);
                // Owned parts stay visible but dimmed to 40% opacity, next to the bought marker.
                if (isBought) part.canvasGroup.alpha = .4f;

                // Only the first price definition is used, both here and when buying.
                BR.Store.BusPriceDefinition priceDef = item.priceDefinitions[0];

                // Only unbought parts add to the total. For example, two unbought parts priced 100
                // and 250 in virtualCoin give m_prices[virtualCoin] = 350.
                if (!item.IsBought()) {
                    if (m_prices.ContainsKey(priceDef.currencyType))
                    {
                        m_prices[priceDef.currencyType] += item.GetPrice(priceDef.currencyType);
                    }
                    else
                    {
                        m_prices.Add(priceDef.currencyType, item.GetPrice(priceDef.currencyType));
                    }
                }
			}

            // The title comes from the first product's set, so Start expects at least one product.
            m_titleText.SetIdString("setname_" + m_products[0].set.ToString() + "_lbl");

            foreach(KeyValuePair<BR.Store.CurrencyType, float> pair in m_prices)
            {
                // One copy of the template panel per currency; the cast to int drops any
                // fractional part of the total.
                GameObject basePrice = Instantiate(m_priceBasePanelPivot, m_pricePanelsContent, false);
                basePrice.SetActive(true);
                basePrice.transform.Find("CurrencyIcon").GetComponent<Image>().sprite = m_itemsIcons.GetObject<Sprite>(pair.Key.ToString());
                basePrice.transform.Find("PriceText").GetComponent<Text>().text = LanguageUtils.ConvertNumberToCurrency((int)pair.Value, LanguageSettings.currentLanguage);
            }

            // Layout is rebuilt immediately so the new price panels are sized and placed in the
            // same frame.
            Canvas.ForceUpdateCanvases();
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_pricePanelsContent);
		}

		SerializableObjShowPart GetPart(CustomizationPart customizationPart)
		{
			int length = m_objsToShowPart.Length;
			for(int i = 0; i<length;i++)
			{
				if(m_objsToShowPart[i].customizationPart == customizationPart)
				{
					return m_objsToShowPart[i];
				}
			}
			return null;
		}

		public void BtnBuyOnClick()
		{
            bool canBuy = true;
            bool needVirtCoin = false;
            bool needPremiumCoin = false;

            List<BR.Store.CurrencyType> missingCurrecy = new List<BR.Store.CurrencyType>();

            foreach(KeyValuePair<BR.Store.CurrencyType, float> pair in m_prices)
            {
                // A currency is short when stock is below the summed price for it.
                if (BR.Store.BusInventory.Instance.GetCurrencyStock(pair.Key) < pair.Value) {
                    if (pair.Key == BR.Store.CurrencyType.virtualCoin)
                    {
                        needVirtCoin = true;
                    }
                    else if (pair.Key == BR.Store.CurrencyType.premiumCoin)
                    {
                        needPremiumCoin = true;
                    }

                    if (canBuy) canBuy = false;
                }
            }

            if (!canBuy)
            {
                if(needVirtCoin)
                {
                    missingCurrecy.Add(BR.Store.CurrencyType.virtualCoin);
                }
                if (needPremiumCoin)
                {
                    missingCurrecy.Add(BR.Store.CurrencyType.premiumCoin);
                }
            }

            if (canBuy)
            {
                SoundManager.Instance.PlayBuyComplete();
                foreach(BR.Store.BusCharacterCustomizationPartProduct p in m_products)
                {
                    // Each product is bought with its first price currency, and the transaction
                    // callback ignores the result.
                    BR.Store.BusInventory.Instance.BuyProductNoIAP(p.id, p.priceDefinitions[0].currencyType, 
                        (TransactionVirtual transaction, bool success) => { });
                }
               
                // Returns to the previous screen only when the main menu is not in the UI stack.
                if (!global::UI.GUIManager.instance.Contains(ConstGUI.mainMenu))
                {
                    global::UI.GUIManager.instance.BackUI();
                }
            }
            else {
                // Popup index 2 means both coins are short, 1 only premium, and 0 every other
                // shortfall.
                if (needPremiumCoin && needVirtCoin)
                {
                    global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", 2);
                }else if (needPremiumCoin && !needVirtCoin)
                {
                    global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", 1);
                }
                else
                {
                    global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", 0);
                }
                // forceRewardOff is false only when virtual coins alone are short.
                global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI, "forceRewardOff", !(needVirtCoin && !needPremiumCoin), "currencyMissing", missingCurrecy);
            }
		}

		public override void OnCancel()
        {
            base.OnCancel();
            global::UI.GUIManager.instance.BackUI();
        }

		/// <summary>
		/// Inspector entry tying a customization part type to its icon, bought marker and the
		/// canvas group used for dimming.
		/// </summary>
		[System.Serializable]
		public class SerializableObjShowPart
		{
			[SerializeField]
			public CustomizationPart customizationPart;
            [SerializeField]
            public Image partIcon;
			[SerializeField]
			public Image boughtImage;
            [SerializeField]
            public CanvasGroup canvasGroup;
		}

	}
}
