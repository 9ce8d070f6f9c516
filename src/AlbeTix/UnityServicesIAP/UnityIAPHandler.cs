using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace AlbeTix.UnityServicesIAP
{
	/// <summary>
	/// The game's IStoreListener: initializes Unity IAP with the game's products and hands the
	/// store's answers to whoever asked (a purchase, a restore, the pending purchases processor).
	/// </summary>
	[System.Serializable]
	public class UnityIAPHandler : IStoreListener
	{
		private IStoreController m_controller;
		private IExtensionProvider m_extensions;
		private bool m_initializing;
		private Action<bool> m_initializeCallback;
		/// <summary>
		/// Purchases under way, by product id: the callback gets whether it was paid.
		/// </summary>
		private Dictionary<string, Action<bool>> m_purchases = new Dictionary<string, Action<bool>>();
		/// <summary>
		/// Grants a purchase that arrives with no purchase under way (left pending before,
		/// restored); Complete once granted.
		/// </summary>
		private Func<PurchaseEventArgs, PurchaseProcessingResult> m_pendingProcessor;
		/// <summary>
		/// Purchases that arrived before anyone could grant them; still unconfirmed in the store.
		/// </summary>
		private List<PurchaseEventArgs> m_pending = new List<PurchaseEventArgs>();

		public bool isInitialized
		{
			get { return m_controller != null; }
		}

		/// <summary>
		/// Starts Unity IAP with the products (their ids on each store); callback(true) once the
		/// store answers with them, callback(false) if it cannot start.
		/// </summary>
		public void Initialize(List<UnityIAPProduct> products, Action<bool> callback)
		{
			if (isInitialized)
			{
				if (callback != null)
					callback(true);
				return;
			}
			// A second call while the store is starting waits for the same answer.
			m_initializeCallback += callback;
			if (m_initializing)
				return;

			m_initializing = true;
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (var product in products)
			{
				if (product == null || string.IsNullOrEmpty(product.id))
					continue;
				builder.AddProduct(product.id, product.type, StoreIds(product));
			}
			UnityPurchasing.Initialize(this, builder);
		}

		private static IDs StoreIds(UnityIAPProduct product)
		{
			var ids = new IDs();
			if (product.iaps == null)
				return ids;
			AddStoreId(ids, product.iaps.googlePlay, GooglePlay.Name);
			AddStoreId(ids, product.iaps.itunes, AppleAppStore.Name);
			AddStoreId(ids, product.iaps.amazon, AmazonApps.Name);
			AddStoreId(ids, product.iaps.samsung, SamsungApps.Name);
			AddStoreId(ids, product.iaps.windowsStore, WindowsStore.Name);
			return ids;
		}

		private static void AddStoreId(IDs ids, string id, string store)
		{
			if (!string.IsNullOrEmpty(id))
				ids.Add(id, store);
		}

		/// <summary>
		/// The store's product, or null before initialization or for an unknown id.
		/// </summary>
		public UnityEngine.Purchasing.Product GetProduct(string productId)
		{
			return isInitialized ? m_controller.products.WithID(productId) : null;
		}

		/// <summary>
		/// Asks the store to buy the product; callback(true) only once the store reports it paid.
		/// A second purchase of the same product while one is under way fails at once.
		/// </summary>
		public void Purchase(string productId, Action<bool> callback)
		{
			var product = GetProduct(productId);
			if (product == null || !product.availableToPurchase || m_purchases.ContainsKey(productId))
			{
				Debug.LogFormat("UnityIAPHandler: cannot buy {0} (initialized: {1})", productId, isInitialized);
				if (callback != null)
					callback(false);
				return;
			}
			m_purchases[productId] = callback;
			m_controller.InitiatePurchase(product);
		}

		/// <summary>
		/// From now on purchases that arrive with no purchase under way go to processor; those that
		/// were waiting are handed to it at once. A Complete result confirms them to the store.
		/// </summary>
		public void SetPendingPurchasesProcessor(Func<PurchaseEventArgs, PurchaseProcessingResult> processor)
		{
			m_pendingProcessor = processor;
			foreach (var args in m_pending.ToArray())
			{
				if (processor(args) == PurchaseProcessingResult.Complete)
				{
					m_pending.Remove(args);
					m_controller.ConfirmPendingPurchase(args.purchasedProduct);
				}
			}
		}

		/// <summary>
		/// Asks the store to deliver the purchases the account owns again (through the pending
		/// purchases processor); callback(false) when the store cannot do it.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback)
		{
			if (!isInitialized)
			{
				if (callback != null)
					callback(false);
				return;
			}
			var googlePlay = m_extensions.GetExtension<IGooglePlayStoreExtensions>();
			if (googlePlay == null)
			{
				if (callback != null)
					callback(false);
				return;
			}
			googlePlay.RestoreTransactions(result =>
			{
				if (callback != null)
					callback(result);
			});
		}

		/// <summary>
		/// For every subscription product: its id and the store's subscription state (null when the
		/// store has no receipt for it, i.e. not subscribed). Empty before initialization.
		/// </summary>
		public void GetSubscriptionData(Action<List<string>, List<SubscriptionInfo>> callback)
		{
			var productIds = new List<string>();
			var infos = new List<SubscriptionInfo>();
			if (isInitialized)
			{
				foreach (var product in m_controller.products.all)
				{
					if (product.definition.type != ProductType.Subscription)
						continue;
					SubscriptionInfo info = null;
					if (product.hasReceipt)
					{
						try
						{
							info = new SubscriptionManager(product, null).getSubscriptionInfo();
						}
						catch (Exception e)
						{
							Debug.LogWarningFormat("UnityIAPHandler: subscription {0} not readable ({1})", product.definition.id, e.Message);
						}
					}
					productIds.Add(product.definition.id);
					infos.Add(info);
				}
			}
			if (callback != null)
				callback(productIds, infos);
		}

		#region IStoreListener
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			m_controller = controller;
			m_extensions = extensions;
			m_initializing = false;
			Debug.Log("UnityIAPHandler: initialized");
			var callback = m_initializeCallback;
			m_initializeCallback = null;
			if (callback != null)
				callback(true);
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogWarningFormat("UnityIAPHandler: initialization failed ({0})", error);
			m_initializing = false;
			var callback = m_initializeCallback;
			m_initializeCallback = null;
			if (callback != null)
				callback(false);
		}

		/// <summary>
		/// A purchase under way is told it was paid and is Complete (the caller grants it). Any
		/// other purchase goes to the pending purchases processor, or waits Pending until there is
		/// one.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			string productId = e.purchasedProduct.definition.id;
			Action<bool> callback;
			if (m_purchases.TryGetValue(productId, out callback))
			{
				m_purchases.Remove(productId);
				if (callback != null)
					callback(true);
				return PurchaseProcessingResult.Complete;
			}

			if (m_pendingProcessor != null)
			{
				var result = m_pendingProcessor(e);
				if (result == PurchaseProcessingResult.Complete)
					return result;
			}
			if (!m_pending.Contains(e))
				m_pending.Add(e);
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason reason)
		{
			string productId = product != null ? product.definition.id : string.Empty;
			Debug.LogFormat("UnityIAPHandler: purchase of {0} failed ({1})", productId, reason);
			Action<bool> callback;
			if (m_purchases.TryGetValue(productId, out callback))
			{
				m_purchases.Remove(productId);
				if (callback != null)
					callback(false);
			}
		}
		#endregion
	}
}
