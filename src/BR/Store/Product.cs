/*
 * Product variants that carry a typed tag alongside the base product data. Character and board
 * products pass a fixed maxStock of 1 to the base. The two consumable kinds check stock, take from
 * it and broadcast a Messenger event when used. Upgrades treat stock as the current level and keep
 * a flat price table with one row per level, with one entry per currency in each row.
 */
using System;
using UnityEngine;

namespace BR.Store
{
	[System.Serializable]
	public class BusTypedProduct<T> : BusProduct 
	{
		[SerializeField]
		T m_type;

		public BusTypedProduct(
			string id, 
			string name, 
			string description, 
			float quantity, 
			BusPriceDefinition[] priceDef,
			int maxStock,
			T aType)
			: base(id, name, description, quantity, priceDef, maxStock)
		{
			m_type = aType;
		}

		public T type
		{
			get { return m_type; }
			set { m_type = value; }
		}
	}

	[System.Serializable]
	public class BusCharacterProduct : BusTypedProduct<CharacterType> 
	{		
		public BusCharacterProduct(
			string id, 
			string name, 
			string description, 
			float quantity, 
			BusPriceDefinition[] priceDef,
			CharacterType cType)
			: base(id, name, description, quantity, priceDef, 1, cType)
		{

		}
	}

	[System.Serializable]
	public class BusBoardProduct : BusTypedProduct<BoardType> 
	{		
		public BusBoardProduct(
			string id, 
			string name, 
			string description, 
			float quantity, 
			BusPriceDefinition[] priceDef,
			BoardType cType)
			: base(id, name, description, quantity, priceDef, 1, cType)
		{
		}
	}

	[System.Serializable]
	public class BusMultiplayerConsumableProduct : BusTypedProduct<MultiplayerConsumableType> 
	{		
		public BusMultiplayerConsumableProduct(
			string id, 
			string name, 
			string description, 
			float quantity, 
			BusPriceDefinition[] priceDef,
			int maxStock,
			MultiplayerConsumableType cType)
			: base(id, name, description, quantity, priceDef, maxStock, cType)
		{
		}

		/// <summary>
		/// Checks stock before taking, so a short stock returns false with no take and no
		/// broadcast. Listeners receive only the enum type, not the product.
		/// </summary>
		public bool Consume(int q = 1)
		{
			if (stock >= q)
			{
				this.Take(q);
				Messenger.Broadcast<MultiplayerConsumableType>((uint)BusEvent.InventoryEvents.MultiplayerConsumableUsed, this.type);
				return true;
			}
			else
				return false;
		}
	}

	[System.Serializable]
	public class BusConsumableProduct : BusTypedProduct<ConsumableType> 
	{		
		public BusConsumableProduct( 
			string id, 
			string name, 
			string description, 
			float quantity, 
			BusPriceDefinition[] priceDef,
			int maxStock,
			ConsumableType cType)
			: base(id, name, description, quantity, priceDef, maxStock, cType)
		{
		}

		public bool Consume(int q = 1)
		{
			if (stock >= q)
			{	
				this.Take(q);	
				// Unlike the multiplayer variant, this broadcasts the product object itself.
				Messenger.Broadcast<BusConsumableProduct>((uint)BusEvent.InventoryEvents.ConsumableUsed, this);		
				return true;
			}
			else
				return false;
		}
	}

	[System.Serializable]
	public class BusUpgradeProduct : BusTypedProduct<PowerUpUpgradeType> 
	{		
		public BusUpgradeProduct( 
			string id, 
			string name, 
			string description, 
			float quantity,
			BusPriceDefinition[] priceDef,
			PowerUpUpgradeType t,
			int maxLevel,
			float priceMultPerLevel = 1.5f)
			: base(id, name, description, quantity, priceDef, maxLevel, t)
		{
			// Replaces the price table passed to the base with a flat table. Level i's entries
			// occupy indices i*defLength to i*defLength+defLength-1, and each price is the base
			// price × i × priceMultPerLevel. With one coin entry priced 100, maxLevel 3 and a
			// multiplier of 1.5, the levels cost 0, 150 and 300, so level 0 is always free.
			int defLength = priceDef.Length;
			m_priceDefinitions = new BusPriceDefinition[defLength * maxLevel];
			for (int i = 0; i < maxLevel; ++i)
			{
				for (int j = 0; j < defLength; ++j)
				{
					m_priceDefinitions[(i * defLength) + j] = new BusPriceDefinition(
						priceDef[j].currencyType,
						priceDef[j].price * i * priceMultPerLevel);
				}
			}
		}
		
		public int maxLevel
		{
			get
			{
				// The stock is the level, so the last level is the stock's cap (the price table
				// holds a row per level and an entry per currency in each).
				return m_maxStock;
			}
		}
		
		/// <summary>
		/// Clamps to the range 0 to maxLevel: stock 2 given 5 becomes 3 when maxLevel is 3.
		/// </summary>
		public override void Give(float q = 1)
		{
			// q represents level
			stock = Mathf.Clamp(stock + q, 0, maxLevel);
		}
		
		public int currentLevel
		{
			get
			{
				return (int)stock;
			}
		}
		
		public void SetPrice(int level, float newPrice, CurrencyType currType = CurrencyType.virtualCoin)
		{
			// Both the row width and the clamped level index the table. Only entries in that row
			// with the matching currency change; an absent currency leaves the table untouched.
			int valuesPerLev = maxLevel > 0 ? m_priceDefinitions.Length / maxLevel : 0;
			int at = Mathf.Clamp(level, 0, maxLevel - 1) * valuesPerLev;
			for (int i = 0; i < valuesPerLev; ++i)
			{
				if (m_priceDefinitions[at + i].currencyType == currType)
				{
					m_priceDefinitions[at + i].price = newPrice;
				}
			}
		}
		
		public float GetPrice(int level, CurrencyType currType = CurrencyType.virtualCoin)
		{
			// If a multiplier variable name is set, the remote config value scales the price: 300
			// × 0.9 gives 270. Returns -1 when the level's row has no entry for the currency.
			int valuesPerLev = maxLevel > 0 ? m_priceDefinitions.Length / maxLevel : 0;
			int at = Mathf.Clamp(level, 0, maxLevel - 1) * valuesPerLev;
			for (int i = 0; i < valuesPerLev; ++i)
			{
				if (m_priceDefinitions[at + i].currencyType == currType)
				{
					float priceForLvl = m_priceDefinitions[at + i].price;

					if (!string.IsNullOrEmpty(m_MultiplierVarName))
					{
						priceForLvl *= (float)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble(m_MultiplierVarName);
					}
					return Mathf.RoundToInt(priceForLvl );
				}
			}
			return -1;
		}

		/// <summary>
		/// At the top level, stock equals maxLevel, which clamps to the last row: stock 3 with
		/// maxLevel 3 reads row 2.
		/// </summary>
		public override float GetPrice(CurrencyType currType = CurrencyType.virtualCoin) 
		{
			return GetPrice(this.currentLevel, currType);
		}
	}
}
