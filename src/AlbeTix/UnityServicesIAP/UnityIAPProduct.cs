using System;
using System.Collections.Generic;
using AlbeTix.Store;
using UnityEngine;
using UnityEngine.Purchasing;

namespace AlbeTix.UnityServicesIAP
{
	/// <summary>
	/// A product sold for real money through Unity IAP. Besides the stock it keeps the store's
	/// price and, for timed products, when the time bought runs out (activationTime, DateTime ticks:
	/// 0 = no end, -1 = ended).
	/// </summary>
	[System.Serializable]
	public class UnityIAPProduct : AlbeTix.Store.Product
	{
		public UnityIAPProduct(string id, string name, string description, float quantity, ProductType type, IAPIdProvider iaps)
			: base(id, name, description, quantity)
		{
			m_type = type;
			m_iaps = iaps;
		}

		[SerializeField]
		private ProductType m_type;

		public ProductType type
		{
			get { return m_type; }
		}

		/// <summary>
		/// Store-specific ids; an empty one means the product id is used on that store.
		/// </summary>
		[SerializeField]
		private IAPIdProvider m_iaps;

		public IAPIdProvider iaps
		{
			get { return m_iaps; }
		}

		/// <summary>
		/// Hours one purchase lasts; 0 = permanent.
		/// </summary>
		[SerializeField]
		private float m_hours;

		public float hours
		{
			get { return m_hours; }
		}

		private float m_price;

		/// <summary>
		/// Localized store price; 0 until the store's prices are downloaded.
		/// </summary>
		public float price
		{
			get { return m_price; }
			set { m_price = value; }
		}

		private string m_currencyCode = string.Empty;

		public string currencyCode
		{
			get { return m_currencyCode; }
			set { m_currencyCode = value; }
		}

		private ProductMetadata m_metaData;

		public ProductMetadata metaData
		{
			get { return m_metaData; }
			set { m_metaData = value; }
		}

		private long m_activationTime;

		/// <summary>
		/// DateTime ticks when the time bought ends; 0 while it has no end, -1 once it ended.
		/// </summary>
		public long activationTime
		{
			get { return m_activationTime; }
			set { m_activationTime = value; }
		}

		/// <summary>
		/// Owned (stock above zero); for a timed product, until BusInventory.CheckTimeProduct ends it.
		/// </summary>
		public bool isAvailable
		{
			get { return IsBought(); }
		}

		/// <summary>
		/// No end time: a product without hours, or one given with no end (activationTime 0, e.g.
		/// while a subscription includes it).
		/// </summary>
		public bool isPermanent
		{
			get { return m_hours <= 0f || m_activationTime == 0; }
		}

		private SubscriptionInfo m_subscriptionInfo;

		/// <summary>
		/// The store's answer for this subscription; null when the store has no receipt for it.
		/// </summary>
		public SubscriptionInfo subscriptionInfo
		{
			set { m_subscriptionInfo = value; }
		}

		/// <summary>
		/// True only while the store reports the subscription active (not expired, not cancelled).
		/// </summary>
		public bool isSubscribed
		{
			get { return m_subscriptionInfo != null && m_subscriptionInfo.isSubscribed() == Result.True; }
		}

		public override Dictionary<string, string> Serialize()
		{
			var ret = base.Serialize();
			ret.Add("ActivationTime", m_activationTime.ToString());
			return ret;
		}

		/// <summary>
		/// Reads the base values, then the end time when present (a missing one keeps the current).
		/// </summary>
		public override bool Deserialize(Dictionary<string, string> keys)
		{
			if (!base.Deserialize(keys))
				return false;
			if (keys.ContainsKey("ActivationTime"))
			{
				m_activationTime = long.Parse(keys["ActivationTime"]);
			}
			return true;
		}
	}
}
