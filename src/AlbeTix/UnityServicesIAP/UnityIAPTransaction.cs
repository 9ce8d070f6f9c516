using System;
using AlbeTix.Store;

namespace AlbeTix.UnityServicesIAP
{
	/// <summary>
	/// Purchase of a product for real money: the store is asked to buy it and, only once the store
	/// reports it paid, the quantity is given in the inventory.
	/// </summary>
	public class UnityIAPTransaction
	{
		private float m_quantity;
		private UnityIAPHandler m_iap;
		private Inventory m_inventory;

		public UnityIAPProduct product;

		public UnityIAPTransaction(float quantity, UnityIAPProduct product, UnityIAPHandler iap, Inventory inv)
		{
			m_quantity = quantity;
			this.product = product;
			m_iap = iap;
			m_inventory = inv;
		}

		/// <summary>
		/// callback(this, paid) once the store has answered; nothing is given when it was not paid.
		/// </summary>
		public void Excecute(Action<UnityIAPTransaction, bool> callback)
		{
			if (product == null || m_iap == null || m_inventory == null)
			{
				if (callback != null)
					callback(this, false);
				return;
			}

			m_iap.Purchase(product.id, paid =>
			{
				if (paid)
					m_inventory.Give(product, m_quantity);
				if (callback != null)
					callback(this, paid);
			});
		}
	}
}
