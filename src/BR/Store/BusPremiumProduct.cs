/*
 * Defines a bundle product that grants a list of currencies and a list of products on top of its
 * base product data. The constructor does not set either array; the serialized fields supply them.
 * Each entry's value is computed on every read: its raw quantity times the remote config value
 * "iaps_products_multiplier", rounded with Mathf.RoundToInt. For example, 3 × 1.5 = 4.5 rounds to
 * 4, because Unity rounds halves to the even integer. The setter stores the raw quantity, so a
 * value read back can differ from the one written. Lookups scan the arrays in order and return the
 * first match, or null.
 */
using System;
using UnityEngine;

namespace BR.Store
{
    [System.Serializable]
    public class BusPremiumProduct : BusProduct
    {
        [SerializeField]
        Currency[] m_currencies;

        [SerializeField]
        Product[] m_products;

        public BusPremiumProduct(
            string id,
            string name,
            string description,
            float quantity,
            BusPriceDefinition[] priceDef,
            int maxStock)
            : base(id, name, description, quantity, priceDef, maxStock)
        {
        }

        public Currency[] currencies
        {
            get { return m_currencies; }
        }

        /// <summary>
        /// Returns the first grant whose type matches; duplicates after it are never reached.
        /// </summary>
        public Currency GetCurrency(CurrencyType type)
        {
            foreach (Currency value in m_currencies)
            {
                if (value.type == type)
                {
                    return value;
                }
            }
            return null;
        }

        public Product[] products
        {
            get { return m_products; }
        }

        public Product GetProduct(string id)
        {
            foreach (Product value in products)
            {
                if (value.productId == id)
                {
                    return value;
                }
            }
            return null;
        }

        [System.Serializable]
        public class Product 
        {
            [SerializeField]
            public string productId;
            [SerializeField]
            float quantity = 1.0f;

            public float value
            {
                get { return Mathf.RoundToInt(quantity * (float)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble("iaps_products_multiplier")); }
                set { quantity = value; }
            }
        }

        [System.Serializable]
        public class Currency
        {
        	[SerializeField]
            public CurrencyType type;
            [SerializeField]
            float quantity = 1.0f;

            public float value
            {
                get { return Mathf.RoundToInt(quantity * (float)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble("iaps_products_multiplier")); }
                set { quantity = value; }
            }
        }
    }
	
}
