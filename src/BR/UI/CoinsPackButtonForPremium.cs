/*
 * Drives a store button for a product paid for in premium coins. Start looks up the product for
 * the serialized id through BusInventory and fills in the icon, price and quantity texts once. A
 * click asks BusInventory to buy the product in premiumCoin, and the callback opens either the
 * transaction popup or the no-coins popup.
 */
using System;
using UI;
using Language;
using AlbeTix;
using AlbeTix.Store;
using BR.Store;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

namespace BR.UI
{
	public class CoinsPackButtonForPremium : UIBehaviour
	{
        [SerializeField] private string m_productId;
        [SerializeField] private Image m_currencyImage;
        [SerializeField] protected Text m_priceText;

        [SerializeField] private ItemsIDforUI m_currencyIcon;
        [SerializeField] private Text m_quantityText;
        public string productId => m_productId;
        BusPremiumProduct m_product;

        protected override void Start()
        {
            base.Start();
            m_product = !productId.Equals(string.Empty) ? BusInventory.Instance.GetPremiumProduct(productId) : null;
            m_currencyImage.sprite = m_currencyIcon.GetObject<Sprite>(CurrencyType.premiumCoin.ToString());

            // The cast to int truncates, so a price of 12.7 premium coins shows as 12.
            m_priceText.text = LanguageUtils.ConvertNumberToCurrency((int)m_product.GetPrice(CurrencyType.premiumCoin), LanguageSettings.currentLanguage);
            // Only the first entry of currencies is shown as the pack's quantity.
            m_quantityText.text = LanguageUtils.ConvertNumberToCurrency((int)m_product.currencies[0].value, LanguageSettings.currentLanguage);
        }

        public void ButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            BusInventory.Instance.BuyPremiumProduct(m_productId, CurrencyType.premiumCoin, 1f, (product, success) =>
            {
                if (success)
                {
                    GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, new object[]{"index", 1});
                }
                else
                {
                    GUIManager.instance.ShowPopup(ConstGUI.noCoins, new object[]{ "index", 1 });
                    // The extras go to whatever GUI is current once ShowPopup has returned, as
                    // key/value pairs.
                    GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, new object[] {"forceRewardOff", true, "currencyType", CurrencyType.premiumCoin});
                }
            });
        }
	}
}
