using System;
using AlbeTix.Store;
using UnityEngine.Purchasing;

namespace AlbeTix.UnityServicesIAP
{
	/// <summary>
	/// Grants the purchases the store delivered while nobody was buying (paid but not granted in an
	/// earlier session, or restored), and asks the store to restore the account's purchases.
	/// </summary>
	public class UnityIAPRetryPendingPurchases
	{
		private Inventory m_inventory;
		private UnityIAPHandler m_iap;

		public UnityIAPRetryPendingPurchases(Inventory inv, UnityIAPHandler iap)
		{
			m_inventory = inv;
			m_iap = iap;
		}

		/// <summary>
		/// processPurchase grants one purchase (Complete) or leaves it to later (Pending); purchases of
		/// products this inventory does not hold stay Pending. callback(false) when the store is not
		/// initialized or cannot restore.
		/// </summary>
		public void Excecute(Action<bool> callback, Func<PurchaseEventArgs, PurchaseProcessingResult> processPurchase)
		{
			if (m_iap == null || !m_iap.isInitialized || processPurchase == null)
			{
				if (callback != null)
					callback(false);
				return;
			}

			m_iap.SetPendingPurchasesProcessor(args =>
			{
				if (m_inventory == null || m_inventory.FindProduct(args.purchasedProduct.definition.id) == null)
					return PurchaseProcessingResult.Pending;
				return processPurchase(args);
			});
			m_iap.RestoreTransactions(callback);
		}
	}
}
