/*
 * A coin-pack store product that adds an inspector-set coin count, icon and offer id to its base
 * product, scaling the coin count by a remote config multiplier.
 */
using AlbeTix;
using AlbeTix.Store;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BR.Store
{
	[Serializable]
	public class BusPackCoinsProduct : BusIAPProduct
	{
		//to set and get the quantity
		//Value serialize in the inspector
		[SerializeField] private int m_quantityCoins;
		public int quantityCoins
		{
			get
			{
				// Scaled on every read: 100 stored coins with multiplier 1.5 return 150, while the
				// setter stores the unscaled count.
				return Mathf.RoundToInt(m_quantityCoins * (float)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble("iaps_products_multiplier"));
			}

			set { m_quantityCoins = value; }
		}

		[SerializeField] private Sprite m_icon;
		[SerializeField] private string m_offerId;
		public Sprite icon { get { return m_icon; } }

		public string offerId
		{
			get
			{
				return m_offerId;
			}
		}

		public BusPackCoinsProduct(string id, string name, string description, float quantity, ProductType type, IAPIdProvider iaps) : base(id, name, description, quantity, type,
			iaps)
		{
		}
	}
}
