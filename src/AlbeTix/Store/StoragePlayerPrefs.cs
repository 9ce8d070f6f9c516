using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlbeTix.Store
{
	/// <summary>
	/// Keeps the serialized products and currencies of an Inventory in FilePlayerPrefs, one JSON
	/// entry per item ("StoreProduct_id", "StoreCurrency_id"). Set* writes the entry at once;
	/// FilePlayerPrefs.Save puts it on disk.
	/// </summary>
	[System.Serializable]
	public class StoragePlayerPrefs
	{
		private const string kProductPrefix = "StoreProduct_";
		private const string kCurrencyPrefix = "StoreCurrency_";

		private Dictionary<string, Dictionary<string, string>> m_products = new Dictionary<string, Dictionary<string, string>>();
		private Dictionary<string, Dictionary<string, string>> m_currencies = new Dictionary<string, Dictionary<string, string>>();

		/// <summary>
		/// Loads every stored product and currency. An entry that is not readable is skipped, so the
		/// item keeps its defaults.
		/// </summary>
		public void Read()
		{
			m_products.Clear();
			m_currencies.Clear();
			foreach (string key in FilePlayerPrefs.GetAllKeys())
			{
				if (key.StartsWith(kProductPrefix))
					ReadEntry(key, key.Substring(kProductPrefix.Length), m_products);
				else if (key.StartsWith(kCurrencyPrefix))
					ReadEntry(key, key.Substring(kCurrencyPrefix.Length), m_currencies);
			}
		}

		private void ReadEntry(string key, string id, Dictionary<string, Dictionary<string, string>> into)
		{
			try
			{
				var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(FilePlayerPrefs.GetString(key, string.Empty));
				if (values != null)
					into[id] = values;
			}
			catch (JsonException e)
			{
				UnityEngine.Debug.LogWarningFormat("StoragePlayerPrefs: entry {0} is not readable ({1})", key, e.Message);
			}
		}

		/// <summary>
		/// The stored values of the product, or defaultValues when nothing was stored for it.
		/// </summary>
		public Dictionary<string, string> GetProduct(string id, Dictionary<string, string> defaultValues)
		{
			Dictionary<string, string> values;
			return m_products.TryGetValue(id, out values) ? values : defaultValues;
		}

		public Dictionary<string, string> GetCurrency(string id, Dictionary<string, string> defaultValues)
		{
			Dictionary<string, string> values;
			return m_currencies.TryGetValue(id, out values) ? values : defaultValues;
		}

		public void SetProduct(string id, Dictionary<string, string> values)
		{
			m_products[id] = values;
			FilePlayerPrefs.SetString(kProductPrefix + id, JsonConvert.SerializeObject(values));
		}

		public void SetCurrency(string id, Dictionary<string, string> values)
		{
			m_currencies[id] = values;
			FilePlayerPrefs.SetString(kCurrencyPrefix + id, JsonConvert.SerializeObject(values));
		}
	}
}
