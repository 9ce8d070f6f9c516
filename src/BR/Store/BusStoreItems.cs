/*
 * Defines the store's item types. They are a currency with a type, thin wrappers over the IAP
 * product, a starter pack bundling currency amounts and product quantities, a subscription with
 * extra saved state, and a price definition. Starter-pack amounts are stored as floats and read
 * back rounded to whole numbers, with coin currencies scaled by a remote-config multiplier at read
 * time. The subscription extends the base dictionary serialization by adding its extra data as a
 * JSON string under one key, and reads it back only when the base read succeeded.
 */
using System.Collections.Generic;
using AlbeTix.Store;
using AlbeTix.UnityServicesIAP;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BR.Store
{
    /// <summary>
    /// Adds a currency type to the base currency; the id, stock and name go to the base
    /// constructor.
    /// </summary>
    [System.Serializable]
    public class BusCurrency : Currency
    {
        [SerializeField] private CurrencyType m_type;

        public BusCurrency(CurrencyType type, string id, float stock, string name) : base(id, stock, name)
        {
            m_type = type;

        }

        public CurrencyType type
        {
            get { return m_type; }
            set { m_type = value; }
        }
    }

    /// <summary>
    /// Forwards every argument to the IAP product base unchanged.
    /// </summary>
    [System.Serializable]
    public class BusIAPProduct : UnityIAPProduct
    {
        public BusIAPProduct(
            string id
            , string name
            , string description
            , float quantity
            , ProductType type
            , IAPIdProvider iaps
        )
            : base(id, name, description, quantity, type
                                      , iaps)
        {
        }
    }

    [System.Serializable]
    public class BusStarterPackProduct : BusIAPProduct
    {
        [Space]
        [SerializeField] private Currency[] m_currencies;

        [SerializeField] private Product[] m_products;

        public BusStarterPackProduct(
            string id
            , string name
            , string description
            , float quantity
            , ProductType type
            , IAPIdProvider iaps
        )
            : base(id, name, description, quantity, type,
                                       iaps)
        {
        }

        public Currency[] currencies
        {
            get { return m_currencies; }
        }

        /// <summary>
        /// Returns the first entry with the given type, or null when none matches.
        /// </summary>
        public Currency GetCurrency(CurrencyType type)
        {
            foreach (var item in m_currencies)
                if (item.type == type)
                    return item;
            return null;
        }

        public Product[] products
        {
            get { return m_products; }
        }

        /// <summary>
        /// Compares product ids exactly and returns the first match, or null.
        /// </summary>
        public Product GetProduct(string id)
        {
            foreach (var item in products)
                if (item.productId == id)
                    return item;
            return null;
        }

        [System.Serializable]
        public class Product
        {
            [SerializeField] public string productId;
            [SerializeField] private float quantity = 1;

            public float value
            {
                // Rounds the stored float to the nearest whole number. Halves go to the even
                // neighbour, so 2.5 reads as 2 and 3.5 as 4.
                get { return Mathf.RoundToInt(quantity); }
                set { quantity = value; }
            }
        }

        [System.Serializable]
        public class Currency
        {
            [SerializeField] public CurrencyType type;
            [SerializeField] private float quantity = 1;

            public float value
            {
                get
                {
                    float multiplier = 1;
                    // Only the two coin types are scaled: quantity 100 with a multiplier of 1.5
                    // reads as 150, while other types read back their rounded quantity. The
                    // multiplier is fetched on every read, so the value follows the current remote
                    // config.
                    if (type == CurrencyType.virtualCoin || type == CurrencyType.premiumCoin)
                        multiplier = (float) Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble(
                            "iaps_products_multiplier");
                    return Mathf.RoundToInt(quantity * multiplier);
                }
                set { quantity = value; }
            }
        }
    }

    /// <summary>
    /// Adds no members; all behaviour comes from the coin pack base.
    /// </summary>
    [System.Serializable]
    public class BusPremiumCoinsPackProduct : BusPackCoinsProduct
    {
        public BusPremiumCoinsPackProduct(
                    string id
            , string name
            , string description
            , float quantity
            , ProductType type
            , IAPIdProvider iaps
        )
            : base(id, name, description,
                   quantity, type, iaps)
        {
        }
    }

    [System.Serializable]
    public class BusSubscriptionProduct : BusIAPProduct
    {
        [SerializeField] public List<string> productIdsDaily;
        public List<string> iapIds;
        /// <summary>
        /// Created on first access, so extraData never returns null and Serialize always writes a
        /// JSON object.
        /// </summary>
        private ExtraData m_ExtraData;
        /// <summary>
        /// Held only in memory; the Serialize override below does not write it.
        /// </summary>
        private int m_DailyProductsGiven = 0;

        public BusSubscriptionProduct(string id
                      , string name
                      , string description
                      , float quantity
                      , ProductType type
                      , IAPIdProvider iaps)
                      : base(id, name, description,
                             quantity,
                             type,
                             iaps)
        {

        }

        public ExtraData extraData
        {
            get
            {
                if (m_ExtraData == null)
                {
                    m_ExtraData = new ExtraData();
                }
                return m_ExtraData;
            }
            set
            {
                m_ExtraData = value;
            }
        }

        public int dailyProductsGiven
        {
            get
            {
                return m_DailyProductsGiven;
            }
            set
            {
                m_DailyProductsGiven = value;
            }
        }

        public override System.Collections.Generic.Dictionary<string, string> Serialize()
        {
            var ret = base.Serialize();
            var json = JsonConvert.SerializeObject(extraData);
            // Dictionary.Add throws if the base result already holds an "extradata" key.
            ret.Add("extradata", JsonConvert.SerializeObject(extraData));
            return ret;
        }

        public override bool Deserialize(System.Collections.Generic.Dictionary<string, string> keys)
        {
            var ret = base.Deserialize(keys);
            // A failed base read, a missing key or an empty string leaves the current extra data
            // in place.
            if (ret && keys.ContainsKey("extradata") && keys["extradata"] != string.Empty)
            {
                extraData = JsonConvert.DeserializeObject<ExtraData>(keys["extradata"]);
            }
            return ret;
        }

        [System.Serializable]
        public class ExtraData
        {
            /// <summary>
            /// Plain public fields, so the JSON serializer writes them by name.
            /// </summary>
            public bool isGivePrice;
            public long lastGiveTicks;
            public List<ProductIapState> lastProductIapState = new List<ProductIapState>();
            [System.Serializable]
            public class ProductIapState
            {
                public string id;
                public float stock;
                public long activationTime;
            }
        }
    }

    /// <summary>
    /// Pairs a currency type with a price amount; both are serialized fields with public accessors.
    /// </summary>
    [System.Serializable]
    public class BusPriceDefinition
    {
        [SerializeField] private CurrencyType m_currencyType;
        [SerializeField] private float m_price;

        public BusPriceDefinition(CurrencyType id, float p)
        {
            m_currencyType = id;
            m_price = p;
        }

        public CurrencyType currencyType
        {
            get { return m_currencyType; }
            set { m_currencyType = value; }
        }

        public float price
        {
            get { return m_price; }
            set { m_price = value; }
        }
    }
}
