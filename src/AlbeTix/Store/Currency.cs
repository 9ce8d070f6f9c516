using System.Collections.Generic;
using UnityEngine;

namespace AlbeTix.Store
{
	/// <summary> Currencies are entities working like money. </summary>
	/// <remarks> Currencies can be given and taken. </remarks>
	[System.Serializable]
	public class Currency
	{
		public Currency(string id, float stock, string name)
		{
			this.id = id;
			this.stock = stock;
			this.name = name;
		}

		[UnityEngine.SerializeField]
		private string m_id;

		/// <summary>
		/// The Id which identifies the Currency.
		/// </summary>
		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		[UnityEngine.SerializeField]
		private float m_stock;

		public float stock
		{
			get { return m_stock; }
			set { m_stock = value; }
		}

		[SerializeField]
		private string m_name;

		public string name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		/// <summary>
		/// Only stock is written; id and name are not part of the output.
		/// </summary>
		public virtual System.Collections.Generic.Dictionary<string, string> Serialize()
		{
			return new System.Collections.Generic.Dictionary<string, string>() { { "Stock", stock.ToString() } };
		}

		/// <summary>
		/// Null input fails. A missing "Stock" key still succeeds and keeps the current stock.
		/// float.Parse throws on text that is not a number.
		/// </summary>
		public virtual bool Deserialize(Dictionary<string, string> keys)
		{
			if (keys == null)
				return false;
			if (keys.ContainsKey("Stock"))
			{
				stock = float.Parse(keys["Stock"]);
			}
			return true;
		}
	}
	
}
