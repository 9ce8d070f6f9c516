// Stand-in for the Unity IAP package's store (UnityEngine.Purchasing): initialization, purchases, restore. It answers
// UNPAID: every purchase fails with UserCancelled unless a test paid for it with StandInStore.PayNext (not Unity API);
// StandInStore.EndSubscription (not Unity API) ends a paid subscription as the store would when it is not renewed.
// The account (receipts, pending purchases) is kept in StandInStoreAccount.json in persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => s_instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        /// <summary>The store-specific id is the one given for this platform's store (Google Play), else the id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeIDs != null ? storeIDs.IdFor(StandInStore.StoreName, id) : id, type));
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        /// <summary>Completes in a later frame: OnInitialized with the defined products, or OnInitializeFailed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            var definitions = builder != null ? new List<ProductDefinition>(builder.products) : new List<ProductDefinition>();
            Engine.NextFrame(() => StandInStore.Initialize(listener, definitions));
        }
    }

    /// <summary>
    /// The stand-in store (NOT Unity API). The account lives with the device's saved data, like the account on a real
    /// store: paid non-consumables and subscriptions keep their receipts at the next initialization, and purchases the
    /// game left Pending are delivered again then, also in a new process on the same saved data (the account file in
    /// persistentDataPath, read again after Engine.Reset); a new persistentDataPath (a new test) starts with a new
    /// account. Nothing is paid unless a test calls PayNext.
    /// </summary>
    public static class StandInStore
    {
        internal const string StoreName = GooglePlay.Name;

        static readonly Dictionary<string, Queue<TimeSpan>> s_payments = new Dictionary<string, Queue<TimeSpan>>();
        static readonly Dictionary<string, ProductMetadata> s_listings = new Dictionary<string, ProductMetadata>();
        static Account s_account;
        static Controller s_controller;
        static string s_device;

        static StandInStore()
        {
            s_device = Application.persistentDataPath;
            Engine.Resetting += Reset;
        }

        static void Reset()
        {
            s_controller = null;
            s_account = null;
            if (s_device == Application.persistentDataPath) return;
            s_device = Application.persistentDataPath;
            s_payments.Clear();
            s_listings.Clear();
        }

        /// <summary>The device's account, read from its file on first use after a reset.</summary>
        static Account Current => s_account ??= Account.Load();

        /// <summary>
        /// For tests only: the next purchase of productId is paid and succeeds (one payment per call). A subscription
        /// bought with it runs for subscriptionDays from the purchase (default 30; 0 or less: already lapsed).
        /// </summary>
        public static void PayNext(string productId, double subscriptionDays = 30)
        {
            if (!s_payments.TryGetValue(productId, out var queue)) s_payments[productId] = queue = new Queue<TimeSpan>();
            queue.Enqueue(TimeSpan.FromDays(subscriptionDays));
        }

        /// <summary>For tests only: the account's subscription to productId ends now (its period is over, as if it was not renewed).</summary>
        public static void EndSubscription(string productId)
        {
            if (!Current.owned.TryGetValue(productId, out var r)) return;
            r.subscriptionPeriod = DateTime.UtcNow - r.purchaseDate;
            Current.Save();
        }

        /// <summary>For tests only: the store's listing (price, currency) of productId. Unlisted products have price 0 and no currency.</summary>
        public static void SetListing(string productId, decimal price, string isoCurrencyCode)
        {
            s_listings[productId] = new ProductMetadata(price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + isoCurrencyCode, isoCurrencyCode, price);
        }

        static ProductMetadata Metadata(ProductDefinition d) =>
            s_listings.TryGetValue(d.id, out var m) ? m : new ProductMetadata(string.Empty, string.Empty, 0m);

        internal static void Initialize(IStoreListener listener, List<ProductDefinition> definitions)
        {
            if (definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var products = new List<Product>();
            foreach (var d in definitions)
            {
                var p = new Product(d, Metadata(d));
                if (Current.owned.TryGetValue(d.id, out var owned)) owned.CopyTo(p);
                products.Add(p);
            }
            s_controller = new Controller(listener, new ProductCollection(products.ToArray()));
            listener.OnInitialized(s_controller, s_controller);

            foreach (var pending in Current.pending.ToArray())
            {
                var p = s_controller.products.WithID(pending.id);
                if (p == null) continue;
                pending.CopyTo(p);
                Confirm(p);
                s_controller.Deliver(p);
            }
        }

        internal static void MarkPending(Product p)
        {
            if (Current.pending.Exists(r => r.Is(p))) return;
            Current.pending.Add(Receipt.Of(p));
            Current.Save();
        }

        internal static void Confirm(Product p)
        {
            if (Current.pending.RemoveAll(r => r.Is(p)) > 0) Current.Save();
        }

        /// <summary>Takes the test's payment for the product, if there is one, and writes its receipt.</summary>
        internal static bool TakePayment(Product p)
        {
            if (!s_payments.TryGetValue(p.definition.id, out var queue) || queue.Count == 0) return false;
            var period = queue.Dequeue();
            Current.transactions++;
            p.transactionID = "standin." + Current.transactions;
            p.purchaseDate = DateTime.UtcNow;
            p.subscriptionPeriod = period;
            p.receipt = "{\"Store\":\"" + StoreName + "\",\"TransactionID\":\"" + p.transactionID + "\",\"Payload\":\"" + p.definition.storeSpecificId + "\"}";
            if (p.definition.type != ProductType.Consumable) Current.owned[p.definition.id] = Receipt.Of(p);
            Current.Save();
            return true;
        }

        /// <summary>What the account keeps of a purchase: its receipt, transaction, date and subscription period.</summary>
        sealed class Receipt
        {
            public string id, transactionID, receipt;
            public DateTime purchaseDate;
            public TimeSpan subscriptionPeriod;

            internal static Receipt Of(Product p) => new Receipt
            {
                id = p.definition.id, transactionID = p.transactionID, receipt = p.receipt,
                purchaseDate = p.purchaseDate, subscriptionPeriod = p.subscriptionPeriod
            };

            internal bool Is(Product p) => id == p.definition.id && transactionID == p.transactionID;

            internal void CopyTo(Product p)
            {
                p.receipt = receipt;
                p.transactionID = transactionID;
                p.purchaseDate = purchaseDate;
                p.subscriptionPeriod = subscriptionPeriod;
            }
        }

        /// <summary>The device's store account: paid non-consumables and subscriptions by product id, purchases left pending, transactions made.</summary>
        sealed class Account
        {
            public Dictionary<string, Receipt> owned = new Dictionary<string, Receipt>();
            public List<Receipt> pending = new List<Receipt>();
            public int transactions;

            static string FilePath => Path.Combine(Application.persistentDataPath, "StandInStoreAccount.json");

            internal static Account Load() =>
                File.Exists(FilePath) ? JsonConvert.DeserializeObject<Account>(File.ReadAllText(FilePath)) : new Account();

            internal void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        internal sealed class Controller : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
        {
            readonly IStoreListener m_listener;
            readonly HashSet<string> m_inProgress = new HashSet<string>();

            internal Controller(IStoreListener listener, ProductCollection products)
            {
                m_listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (product == null) throw new ArgumentNullException(nameof(product));
                if (!m_inProgress.Add(product.definition.id))
                {
                    Engine.NextFrame(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                Engine.NextFrame(() =>
                {
                    m_inProgress.Remove(product.definition.id);
                    if (s_controller != this) m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    else if (TakePayment(product)) Deliver(product);
                    else m_listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                });
            }

            internal void Deliver(Product p)
            {
                if (m_listener.ProcessPurchase(new PurchaseEventArgs(p)) == PurchaseProcessingResult.Pending) MarkPending(p);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null) Confirm(product);
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T ext ? ext : default;

            /// <summary>The stand-in account has nothing to restore beyond what the products' receipts show: answers true, delivers nothing.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Engine.NextFrame(() => callback?.Invoke(s_controller == this));
            }
        }
    }
}
