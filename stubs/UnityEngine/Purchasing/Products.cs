// Stand-in for the product types of UnityEngine.Purchasing (Unity IAP package): definitions, store metadata, receipts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>Store-specific ids of one product: Add(id, storeName...).</summary>
    public class IDs
    {
        readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores) m_ids[store] = id;
        }

        internal string IdFor(string store, string fallback) =>
            store != null && m_ids.TryGetValue(store, out var id) && !string.IsNullOrEmpty(id) ? id : fallback;
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class AmazonApps { public const string Name = "AmazonAppStore"; }
    public static class SamsungApps { public const string Name = "SamsungApps"; }
    public static class WindowsStore { public const string Name = "WinRT"; }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        internal string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub, while in Unity IAP the value comes from the store and is false
        /// for a product the store did not offer for sale.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);

        internal string transactionID;
        internal string receipt;

        /// <summary>When the stand-in store took the payment (UTC); used for subscriptions.</summary>
        internal DateTime purchaseDate;
        internal TimeSpan subscriptionPeriod;
    }

    public class ProductCollection
    {
        readonly Product[] m_all;

        internal ProductCollection(Product[] all) { m_all = all; }

        public Product[] all => m_all;

        public Product WithID(string id) => Array.Find(m_all, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }
}
