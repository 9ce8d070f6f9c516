/*
 * Models a store product with one or more per-currency prices and a capped stock count. The
 * convenience constructors wrap a single price into an array and chain to the array constructor.
 * Give changes stock within its bounds. GetPrice scales the stored price by a remote-config
 * multiplier, while GetPriceOrigi returns the stored price unscaled. The SetPrice overloads write
 * into the same array that both getters read.
 */
using System;
using UnityEngine;

namespace BR.Store
{
    [System.Serializable]
    public class BusProduct : AlbeTix.Store.Product
    {
        [SerializeField]
        protected BusPriceDefinition[] m_priceDefinitions;

        public bool facebookGift = false;

        public BusProduct(string id, string name, string description, float quantity, CurrencyType currType, float price, int maxStock)
            : this(id, name, description, quantity, new BusPriceDefinition[] { new BusPriceDefinition(currType, price) }, maxStock)
        {

        }

        public BusProduct(string id, string name, string description, float quantity, BusPriceDefinition priceDef, int maxStock)
            : this(id, name, description, quantity, new BusPriceDefinition[] { priceDef }, maxStock)
        {

        }

        /// <summary>
        /// 가격 증감에 사용될 FirebaseRemoteConfig variable 이름
        /// </summary>
        [SerializeField]
        internal string m_MultiplierVarName = "product_price_multiplier";

        /// <summary>
        /// Defaults to 1, but every constructor overwrites it with its maxStock argument.
        /// </summary>
        [SerializeField]
        protected int m_maxStock = 1;

        public BusProduct(string id, string name, string description, float quantity, BusPriceDefinition[] priceDef, int maxStock) : base(id, name, description, quantity)
        {
            // The array reference is stored as given, so SetPrice also changes the caller's array.
            m_priceDefinitions = priceDef;
            m_maxStock = maxStock;
        }

        public BusPriceDefinition[] priceDefinitions { get { return m_priceDefinitions; } }

        public int maxStock { get { return m_maxStock; } }

        public override void Give(float q = 1)
        {
            // q may be negative; the result is clamped to [0, m_maxStock], e.g. stock 1 with cap 1
            // stays 1 after Give(1).
            stock = Mathf.Clamp(stock + q, 0, m_maxStock);
        }

        public virtual void SetPrice(float newPrice, CurrencyType currType)
        {
            // Updates every entry with a matching currency; if none match, nothing changes.
            for(int i = 0, max = m_priceDefinitions.Length; i < max; ++i)
            {
                if (m_priceDefinitions[i].currencyType == currType)
                {
                    m_priceDefinitions[i].price = newPrice;
                }
            }
        }
        public void SetPrice(float newPrice)
        {
            // Writes only the first entry, whatever its currency; an empty array is left
            // untouched.
            if(m_priceDefinitions.Length > 0)
            {
                m_priceDefinitions[0].price = newPrice;
            }
        }

        public virtual float GetPrice(CurrencyType currType = CurrencyType.virtualCoin)
        {
            for(int i = 0, max = m_priceDefinitions.Length; i < max; ++i)
            {
                if (m_priceDefinitions[i].currencyType == currType)
                {
                    float priceMod = m_priceDefinitions[i].price;
                    // With an empty or null name, the stored price is returned unscaled; otherwise
                    // price 100 with multiplier 1.5 gives 150.
                    if (!String.IsNullOrEmpty(m_MultiplierVarName))
                    {
                        priceMod = priceMod * (float)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble($"{m_MultiplierVarName}");
                    }

                    return Mathf.RoundToInt(priceMod);
                }
            }
            // -1 signals that no price exists for this currency.
            return -1;
        }

        public virtual float GetPriceOrigi(CurrencyType currType = CurrencyType.virtualCoin)
        {
            for (int i = 0, max = m_priceDefinitions.Length; i < max; ++i)
            {
                if (m_priceDefinitions[i].currencyType == currType)
                {
                    // Same lookup as GetPrice, but without the remote multiplier.
                    return Mathf.RoundToInt(m_priceDefinitions[i].price);
                }
            }
            return -1;
        }
    }
}
