using UnityEngine;

namespace AlbeTix.Store
{
	/// <summary>
	/// Purchase of a product with virtual currency (coins, gems, part coins...), or a gift when the
	/// price is 0. The price is taken only when the product can actually be given.
	/// </summary>
	public class TransactionVirtual
	{
		/// <summary>
		/// Called once, when the transaction has finished.
		/// </summary>
		public delegate void ExcecuteDelegate(TransactionVirtual transaction, bool success);

		public TransactionVirtual(float price, float quantity, Product product, Currency currency, bool onlyOnce)
		{
			this.price = price;
			this.stock = quantity;
			this.product = product;
			this.currency = currency;
			this.onlyOnce = onlyOnce;
		}

		/// <summary>
		/// Currency units the whole transaction costs.
		/// </summary>
		public float price;
		/// <summary>
		/// Units of the product given.
		/// </summary>
		public float stock;
		public Product product;
		public Currency currency;
		/// <summary>
		/// The product can be owned only once: an owned product is not bought again.
		/// </summary>
		public bool onlyOnce;

		/// <summary>
		/// Fails (nothing changes) when there is no product, the product has no price in the currency
		/// (a negative price, as BusProduct.GetPrice gives then), a once-only product is already owned, a
		/// price is asked and the currency is missing or not enough, or the product cannot take more
		/// stock (max stock or max level reached). Otherwise the price is taken from the currency and
		/// the product given.
		/// </summary>
		public void Excecute(Inventory inv, ExcecuteDelegate cb)
		{
			bool success = Apply(inv);
			if (!success)
				Debug.LogFormat("TransactionVirtual: {0} not given", product != null ? product.id : "(no product)");
			if (cb != null)
				cb(this, success);
		}

		private bool Apply(Inventory inv)
		{
			if (inv == null || product == null || stock <= 0 || price < 0)
				return false;
			if (onlyOnce && product.IsBought())
				return false;

			bool paid = price > 0;
			if (paid && !inv.Take(currency, price))
				return false;

			float before = product.stock;
			product.Give(stock);
			if (product.stock == before)
			{
				// Nothing could be given: the price goes back.
				if (paid)
					inv.Give(currency, price);
				return false;
			}
			return true;
		}
	}
}
