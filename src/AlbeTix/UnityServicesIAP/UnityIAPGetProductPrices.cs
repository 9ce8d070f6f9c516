using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace AlbeTix.UnityServicesIAP
{
	/// <summary>
	/// Reads the store's localized prices of some products. Products the store does not know (or
	/// all of them, before the store is initialized) are left out of the answer.
	/// </summary>
	public class UnityIAPGetProductPrices
	{
		private List<string> m_productIds;

		public UnityIAPGetProductPrices(List<string> productIds)
		{
			m_productIds = productIds ?? new List<string>();
		}

		/// <summary>
		/// callback(product id → price text as the store shows it, e.g. "0,99 €").
		/// </summary>
		public void Excecute(UnityIAPHandler iap, Action<Dictionary<string, string>> callback)
		{
			Excecute(iap, (Dictionary<string, ProductMetadata> metadata) =>
			{
				var prices = new Dictionary<string, string>();
				foreach (var entry in metadata)
					prices[entry.Key] = entry.Value.localizedPriceString;
				if (callback != null)
					callback(prices);
			});
		}

		/// <summary>
		/// callback(product id → the store's metadata: price, currency, title).
		/// </summary>
		public void Excecute(UnityIAPHandler iap, Action<Dictionary<string, ProductMetadata>> callback)
		{
			var result = new Dictionary<string, ProductMetadata>();
			if (iap != null)
			{
				foreach (string id in m_productIds)
				{
					var product = iap.GetProduct(id);
					if (product != null && product.metadata != null)
						result[id] = product.metadata;
				}
			}
			if (callback != null)
				callback(result);
		}
	}
}
