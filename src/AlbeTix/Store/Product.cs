using System.Collections.Generic;
using UnityEngine;

namespace AlbeTix.Store
{
	/// <summary> Products are the items an Inventory holds: characters, boards, consumables, IAP packs... </summary>
	/// <remarks> Products can be given, taken and equipped. Every change of stock is broadcast
	/// (InventoryEvents.ProductStockChanged), so counters and buttons follow it. </remarks>
	[System.Serializable]
	public class Product
	{
		/// <summary>
		/// quantity is the stock the product starts with.
		/// </summary>
		public Product(string id, string name, string description, float quantity)
		{
			m_id = id;
			m_name = name;
			m_description = description;
			m_stock = quantity;
		}

		[SerializeField]
		private string m_id;

		/// <summary>
		/// The Id which identifies the Product.
		/// </summary>
		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		[SerializeField]
		private string m_name;

		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		[SerializeField]
		private string m_description;

		public string description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		[SerializeField]
		private float m_stock;

		/// <summary>
		/// Units owned (or level, for upgrades). Setting a different value broadcasts
		/// ProductStockChanged with this product.
		/// </summary>
		public float stock
		{
			get { return m_stock; }
			set
			{
				if (m_stock != value)
				{
					m_stock = value;
					Messenger.Broadcast<Product>(BusEvent.InventoryEvents.ProductStockChanged, this);
				}
			}
		}

		[SerializeField]
		private bool m_equipped;

		public bool equipped
		{
			get { return m_equipped; }
			set { m_equipped = value; }
		}

		/// <summary>
		/// Adds q to the stock. Subclasses cap it (max stock, max level).
		/// </summary>
		public virtual void Give(float q = 1)
		{
			stock = stock + q;
		}

		/// <summary>
		/// Removes q from the stock, never below zero.
		/// </summary>
		public virtual void Take(float q = 1)
		{
			stock = Mathf.Max(0f, stock - q);
		}

		/// <summary>
		/// True while at least part of one unit is owned.
		/// </summary>
		public bool IsBought()
		{
			return stock > 0f;
		}

		/// <summary>
		/// Stock and equipped state; id and name are not part of the output.
		/// </summary>
		public virtual Dictionary<string, string> Serialize()
		{
			return new Dictionary<string, string>() { { "Stock", stock.ToString() }, { "Equipped", equipped.ToString() } };
		}

		/// <summary>
		/// Null input fails. Missing keys keep the current values.
		/// float.Parse and bool.Parse throw on text of another kind.
		/// </summary>
		public virtual bool Deserialize(Dictionary<string, string> keys)
		{
			if (keys == null)
				return false;
			if (keys.ContainsKey("Stock"))
			{
				stock = float.Parse(keys["Stock"]);
			}
			if (keys.ContainsKey("Equipped"))
			{
				equipped = bool.Parse(keys["Equipped"]);
			}
			return true;
		}
	}
}
