using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace AlbeTix.Store
{
	/// <summary>
	/// Packs the serialized products and currencies of an Inventory into bytes (UTF-8 JSON) for the
	/// cloud save, and unpacks them.
	/// </summary>
	public class StoreInventorySerializer
	{
		private Dictionary<string, Dictionary<string, string>> m_products = new Dictionary<string, Dictionary<string, string>>();
		private Dictionary<string, Dictionary<string, string>> m_currencies = new Dictionary<string, Dictionary<string, string>>();

		public Dictionary<string, Dictionary<string, string>> products
		{
			get { return m_products; }
		}

		public Dictionary<string, Dictionary<string, string>> currencies
		{
			get { return m_currencies; }
		}

		public void SetProduct(string id, Dictionary<string, string> values)
		{
			m_products[id] = values;
		}

		public void SetCurrency(string id, Dictionary<string, string> values)
		{
			m_currencies[id] = values;
		}

		public byte[] SerializeToByteArray()
		{
			var data = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>()
			{
				{ "products", m_products },
				{ "currencies", m_currencies }
			};
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
		}

		/// <summary>
		/// Replaces the contents with the data. Null or empty data leaves both sets empty; data that
		/// is not what SerializeToByteArray wrote throws (JsonException).
		/// </summary>
		public void DeserializeFromByteArray(byte[] data)
		{
			m_products = new Dictionary<string, Dictionary<string, string>>();
			m_currencies = new Dictionary<string, Dictionary<string, string>>();
			if (data == null || data.Length == 0)
				return;

			var values = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(Encoding.UTF8.GetString(data));
			Dictionary<string, Dictionary<string, string>> part;
			if (values != null && values.TryGetValue("products", out part) && part != null)
				m_products = part;
			if (values != null && values.TryGetValue("currencies", out part) && part != null)
				m_currencies = part;
		}
	}
}
