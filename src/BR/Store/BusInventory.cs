/*
 * Holds the player's store state as one persistent Unity object. During Start, the inspector
 * arrays of characters, customization parts, boards, consumables, upgrades, premium items and
 * real-money products are merged into the inherited products list, and the currency array into the
 * inherited currencies list. Saved values are then loaded, version fixes are forced, the equipped
 * character and board are recomputed, and remote-config prices and quantities are applied. After
 * that, lookups and purchases act on those shared lists. Virtual purchases run through
 * TransactionVirtual and real-money purchases through the IAP handler; each success grants
 * contents, saves and broadcasts an inventory event through Messenger.
 */
#pragma warning disable 219
#pragma warning disable 414


using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using AlbeTix;
using AlbeTix.Store;
using AlbeTix.UnityServicesIAP;
using BR.Facebook;

namespace BR.Store
{
	/// <summary>
	/// Builds on the store library's Inventory, whose products and currencies lists, FindProduct,
	/// Give, Start and OnDestroy are used throughout. Only the instance held in _instance stays
	/// alive across scene loads.
	/// </summary>
	public class BusInventory : Inventory
	{
		#region MEMBERS: Static reference of singleton instance
		/// <summary>
		/// Set once by GenerateSingletonInstance. Start, OnApplicationPause and OnDestroy compare
		/// against it, so only the surviving object initializes and saves.
		/// </summary>
		private static BusInventory _instance;
		#endregion

		#region MEMBERS: Serialize Unity field
		/// <summary>
		/// Read in Load and written in Save, with each product and currency stored under its id.
		/// </summary>
		[SerializeField]
		private StoragePlayerPrefs m_storage;
		/// <summary>
		/// Receives m_listProductIAP at initialization and then runs purchases, price queries,
		/// pending-purchase retries and subscription data requests.
		/// </summary>
		[SerializeField]
		private UnityIAPHandler m_iap;
		//Logics variants
		[SerializeField]
		private BusCurrency[] m_currency;
		//Characters
		[SerializeField]
		private BusCharacterProduct[] m_characters;
		//Characters Customization
		[SerializeField]
		private BusCharacterCustomizationPartProduct[] m_charactersCustomizationHead;
		/// <summary>
		/// GetCharacterCustomizationPartById chooses among the head, chest, legs and boots arrays
		/// by the first letter of a part id.
		/// </summary>
		[SerializeField]
		private BusCharacterCustomizationPartProduct[] m_charactersCustomizationChest;
		[SerializeField]
		private BusCharacterCustomizationPartProduct[] m_charactersCustomizationLegs;
		[SerializeField]
		private BusCharacterCustomizationPartProduct[] m_charactersCustomizationBoots;
		//Boards
		[SerializeField]
		private BusBoardProduct[] m_boards;
		//Powerups
		[SerializeField]
		private BusConsumableProduct[] m_consumables;
		//Multiplayers
		[SerializeField]
		private BusMultiplayerConsumableProduct[] m_multiplayerConsumables;
		//Upgrades
		[SerializeField]
		private BusUpgradeProduct[] m_upgrades;

		/// <summary>
		/// Added to products by InitializePremiumProduct and bought with virtual currency through
		/// BuyPremiumProduct, which unpacks their listed currencies and products.
		/// </summary>
		[Header("Premium Products")]
		[SerializeField]
		private BusPremiumProduct[] m_premiumProducts;
		//IAP
		[Header("IAP Products")]
		[SerializeField]
		private BusPackCoinsProduct[] m_packCoinsIAP;
		/// <summary>
		/// Starter packs carry lists of currencies and products that GiveStarterPack hands out one
		/// by one.
		/// </summary>
		[SerializeField]
		private BusStarterPackProduct[] m_starterPacksIAP;
		[SerializeField]
		private BusPremiumCoinsPackProduct[] m_premiumCoinsIAP;
		/// <summary>
		/// Timed or permanent products. BuyEnhancePremiumIAP sets their expiry and CheckTimeProduct
		/// clears expired ones.
		/// </summary>
		[SerializeField]
		private BusIAPProduct[] m_iapProducts;
		/// <summary>
		/// CheckStateSubscriptionIap walks these products, and each of them lists linked IAP ids
		/// and daily product ids.
		/// </summary>
		[SerializeField]
		private BusSubscriptionProduct[] m_SubcriptionProducts;
		#endregion

		#region MEMBERS: Others
		/// <summary>
		/// Filled once by InitializeIapProducts and searched linearly by FindProductIAP. The same
		/// object references are also appended to products, so stock changes are seen through both
		/// lists.
		/// </summary>
		protected List<UnityIAPProduct> m_listProductIAP = new List<UnityIAPProduct>();
		/// <summary>
		/// Cached by RefreshSelected from the products' equipped flags. The setters below keep it
		/// in step with those flags afterwards.
		/// </summary>
		private CharacterType m_selectedCharacter;
		private BoardType m_selectedBoard;
		/// <summary>
		/// Three slots allocated in InitializeMultiplayerConsumables. The field stays null until
		/// that runs, so the slot methods, Load and Save all depend on Start having initialized it.
		/// </summary>
		private MultiplayerConsumableType[] m_equippedMultiplayerConsumables;
		#endregion

		#region CONSTRUCTORS
		public BusInventory(): base()
		{
		}
		#endregion

		#region PROPERTIES: Selected Customization
		/// <summary>
		/// Lazily adopts a scene object of this type when no instance is set yet. Returns null when
		/// no such object exists.
		/// </summary>
		public static BusInventory Instance
		{
			get
			{
				if (_instance == null)
					GenerateSingletonInstance(FindObjectOfType<BusInventory>());

				return _instance;
			}
		}
		/// <summary>
		/// Claims the singleton only when none is set and the candidate is non-null, and marks it
		/// to survive scene loads. It returns whichever instance holds the slot, which Start
		/// compares with itself to detect duplicates.
		/// </summary>
		private static BusInventory GenerateSingletonInstance(BusInventory instance)
		{
			if (_instance == null && instance != null)
			{
				_instance = instance;
				DontDestroyOnLoad(instance.gameObject);
			}
			return _instance;
        }

		/// <summary>
		/// Setting a different value unequips the old character's product, equips the new one and
		/// broadcasts SelectedCharacterChanged. Setting the current value does nothing. Both types
		/// need an entry in m_characters because the looked-up product is used directly.
		/// </summary>
		public CharacterType selectedCharacter
		{
			get { return m_selectedCharacter; }
			set 
			{ 
				if (value != m_selectedCharacter)
				{
					//Unequip current character
					this.GetCharacterProduct(m_selectedCharacter).equipped = false;
					//Equip new character
					m_selectedCharacter = value;
					this.GetCharacterProduct(m_selectedCharacter).equipped = true;
					Messenger.Broadcast<CharacterType>(BusEvent.InventoryEvents.SelectedCharacterChanged, m_selectedCharacter);
				}
			}
		}
		/// <summary>
		/// Same rule as selectedCharacter: flips the equipped flags on the old and new board
		/// products, then broadcasts SelectedBoardChanged.
		/// </summary>
		public BoardType selectedBoard
		{
			get { return m_selectedBoard; }
			set 
			{ 
				if (value != m_selectedBoard)
				{
					//Unequip current board
					this.GetBoardProduct(m_selectedBoard).equipped = false;
					m_selectedBoard = value;
					//Equip new board
					this.GetBoardProduct(m_selectedBoard).equipped = true;
					Messenger.Broadcast<BoardType>(BusEvent.InventoryEvents.SelectedBoardChanged, m_selectedBoard);
				}
			}
		}
		#endregion

		#region METHODS: Products
		/// <summary>
		/// Before returning, each slot is revalidated through EquipMultiplayerConsumable, and any
		/// slot whose type is no longer covered by stock becomes None. Example: slots A, A, None
		/// with stock 1 of A; slot 0 counts 2 and is cleared, then slot 1 counts 1 and stays. The
		/// array returned is the live field itself.
		/// </summary>
		public MultiplayerConsumableType[] equippedMultiplayerConsumables
		{
			get
			{
				//Is owning consumbales equipped
				for (int i = 0; i < m_equippedMultiplayerConsumables.Length; i++)
				{
					if (!EquipMultiplayerConsumable(i, m_equippedMultiplayerConsumables[i]))
						m_equippedMultiplayerConsumables[i] = MultiplayerConsumableType.None;
				}
				return m_equippedMultiplayerConsumables;
			}
		}
		/// <summary>
		/// None always succeeds and clears the slot. For any other type, count starts at 1 for this
		/// slot and adds every other slot holding the same type; the slot is set only if the
		/// product's stock covers count. With the type already in one other slot, stock 2 succeeds
		/// and stock 1 fails, leaving the slot unchanged. The slot index must be 0 to 2.
		/// </summary>
		public bool EquipMultiplayerConsumable(int slot, MultiplayerConsumableType type)
		{ 
			if (type == MultiplayerConsumableType.None)
			{
				m_equippedMultiplayerConsumables[slot] = type;
				return true;
			}
			else
			{
				int count  = 1;
				for (int i = 0; i < m_equippedMultiplayerConsumables.Length; i++)
				{
					if ((i != slot) && (m_equippedMultiplayerConsumables[i] == type))
						count++;
				}
				if (GetMultiplayerConsumableProduct(type).stock >= count)
				{
					m_equippedMultiplayerConsumables[slot] = type;
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Returns the first board with a matching type, or null.
		/// </summary>
		public BusBoardProduct GetBoardProduct(BoardType type)
		{
			return (m_boards.FirstOrDefault(x => x.type == type));
        }
		/// <summary>
		/// Returns a fresh list, so callers may add or remove items without touching the serialized
		/// array; the product objects themselves are shared.
		/// </summary>
		public List<BusCharacterProduct> GetCharacters()
		{
			List<BusCharacterProduct> products = new List<BusCharacterProduct>();
			products.AddRange(m_characters);
			return products;
        }
		public List<BusBoardProduct> GetBoards()
		{
			List<BusBoardProduct> products = new List<BusBoardProduct>();
			products.AddRange(m_boards);
			return products;
		}
		public BusCharacterProduct GetCharacterProduct(CharacterType type)
		{
			return (m_characters.FirstOrDefault(x => x.type == type));
		}

		/// <summary>
		/// Keeps parts whose characterType flags include the given type, so a part flagged for
		/// several characters appears for each of them. While Facebook is inactive, parts marked as
		/// Facebook gifts are dropped. The chest, legs and boots methods below follow the same
		/// pattern.
		/// </summary>
		public List<BusCharacterCustomizationPartProduct> GetCharacterCustomizationHeadProduct(CharacterType type)
		{
			var list = m_charactersCustomizationHead.Where(x => x.characterType.HasFlag(type));
			if (BusFacebookManager.isFacebookActive == false)
				return list.Where(x=> x.facebookGift == false).ToList();

			return list.ToList();
		}
		public List<BusCharacterCustomizationPartProduct> GetCharacterCustomizationChestProduct(CharacterType type)
		{
			var list = m_charactersCustomizationChest.Where(x => x.characterType.HasFlag(type));
			if (BusFacebookManager.isFacebookActive == false)
				return list.Where(x=> x.facebookGift == false).ToList();

			return list.ToList();
		}
		public List<BusCharacterCustomizationPartProduct> GetCharacterCustomizationLegsProduct(CharacterType type)
		{
			var list = m_charactersCustomizationLegs.Where(x => x.characterType.HasFlag(type));
			if (BusFacebookManager.isFacebookActive == false)
				return list.Where(x=> x.facebookGift == false).ToList();

			return list.ToList();
		}
		public List<BusCharacterCustomizationPartProduct> GetCharacterCustomizationBootsProduct(CharacterType type)
		{
			var list = m_charactersCustomizationBoots.Where(x => x.characterType.HasFlag(type));
			if (BusFacebookManager.isFacebookActive == false)
				return list.Where(x=> x.facebookGift == false).ToList();

			return list.ToList();
		}

		/// <summary>
		/// Exact id match within the head array, or null. The three methods below do the same for
		/// their arrays.
		/// </summary>
		public BusCharacterCustomizationPartProduct GetCharacterCustomizationHeadProductById(string id)
		{
			return (m_charactersCustomizationHead.FirstOrDefault(x => x.id == id));
		}
		public BusCharacterCustomizationPartProduct GetCharacterCustomizationChestProductById(string id)
		{
			return (m_charactersCustomizationChest.FirstOrDefault(x => x.id == id));
		}
		public BusCharacterCustomizationPartProduct GetCharacterCustomizationLegsProductById(string id)
		{
			return (m_charactersCustomizationLegs.FirstOrDefault(x => x.id == id));
		}
		public BusCharacterCustomizationPartProduct GetCharacterCustomizationBootsProductById(string id)
		{
			return (m_charactersCustomizationBoots.FirstOrDefault(x => x.id == id));
		}
		/// <summary>
		/// Routes by the first character of the id: H to head, C to chest, L to legs and B to
		/// boots. Any other letter returns null. The id needs at least one character for Substring
		/// to succeed.
		/// </summary>
		public BusCharacterCustomizationPartProduct GetCharacterCustomizationPartById(string id)
		{
			var prefix = id.Substring(0, 1);
			BusCharacterCustomizationPartProduct customizationPart = null;
			switch (prefix)
			{
				case "H": customizationPart = GetCharacterCustomizationHeadProductById(id); break;
				case "C": customizationPart = GetCharacterCustomizationChestProductById(id); break;
				case "L": customizationPart = GetCharacterCustomizationLegsProductById(id); break;
				case "B": customizationPart = GetCharacterCustomizationBootsProductById(id); break;
				default: customizationPart = null; break;
			}
			return customizationPart;
		}

		/// <summary>
		/// Collects gift-flagged parts from all four arrays, boots first and head last, whether or
		/// not Facebook is active.
		/// </summary>
		public List<BusCharacterCustomizationPartProduct> GetFacebookGifts()
        {
			var list = new List<BusCharacterCustomizationPartProduct>();

			list.AddRange(m_charactersCustomizationBoots.Where(x => x.facebookGift == true).ToList());
			list.AddRange(m_charactersCustomizationLegs.Where(x => x.facebookGift == true).ToList());
			list.AddRange(m_charactersCustomizationChest.Where(x => x.facebookGift == true).ToList());
			list.AddRange(m_charactersCustomizationHead.Where(x => x.facebookGift == true).ToList());

			return list;
        }

		/// <summary>
		/// Scans the merged products list, so it only sees parts after InitializeProducts has run.
		/// It keeps parts for the character that belong to a set and groups them by set. A set with
		/// no matching part is absent from the dictionary rather than mapped to an empty list.
		/// </summary>
		public IDictionary<CharacterCustomizationSet, List<BusCharacterCustomizationPartProduct>> GetCharacterCustomizationSetProduct(CharacterType characterType)
		{
			return products.Select(x=> x).Where(x=> x is BusCharacterCustomizationPartProduct).Cast<BusCharacterCustomizationPartProduct>()
				.Where(x=> x.characterType.HasFlag(characterType) && x.set != CharacterCustomizationSet.None).GroupBy(x=> x.set).ToDictionary(x=> x.Key, x=> x.ToList());
		}
		/// <summary>
		/// Returns every part in the set, whatever its character or ownership. Passing None returns
		/// all parts that belong to no set.
		/// </summary>
		public List<BusCharacterCustomizationPartProduct> GetCharacterCustomizationSetProducts(CharacterCustomizationSet setType)
		{
			return products.Select(x => x).Where(x => x is BusCharacterCustomizationPartProduct).Cast<BusCharacterCustomizationPartProduct>().Where(x => x.set == setType).ToList();
		}
		/// <summary>
		/// Returns the first part in the set whose id contains the given text as a substring, in
		/// products-list order, or null.
		/// </summary>
		public BusCharacterCustomizationPartProduct GetCharacterCustomizationSetProduct(CharacterCustomizationSet setType, string containInId)
		{
			return products.Select(x=> x).Where(x=> x is BusCharacterCustomizationPartProduct).Cast<BusCharacterCustomizationPartProduct>().Where(x=> x.set == setType && x.id.Contains(containInId)).FirstOrDefault();
		}
		public BusPremiumProduct GetPremiumProduct(string productId)
		{
			return FindProduct<BusPremiumProduct>(productId);
		}

		/// <summary>
		/// Returns premium coin packs, which reach products through InitializeIapProducts. Any pack
		/// whose id contains offer is skipped, and the rest are sorted by coin quantity, smallest
		/// first.
		/// </summary>
		public List<BusPremiumCoinsPackProduct> GetAllPremiumProducts()
		{
			return products.Where(x => x is BusPremiumCoinsPackProduct && !x.id.Contains("offer")).Cast<BusPremiumCoinsPackProduct>().OrderBy(x=> x.quantityCoins).ToList();
		}

		/// <summary>
		/// Takes the character type from the first head part in the set; First throws when no head
		/// part belongs to it. The result may carry several flags.
		/// </summary>
		public CharacterType GetCharacterTypeOfSet(CharacterCustomizationSet set)
		{
			return m_charactersCustomizationHead.Select(x => x).Where(x => x != null).Where(x => x.set == set).Select(x => x.characterType).First();
		}

		/// <summary>
		/// A part counts as bought when its stock is at least 1.
		/// </summary>
		public List<BusCharacterCustomizationPartProduct> GetSetPartsBought(CharacterCustomizationSet set)
		{
			return products.Select(x => x).Where(x => x is BusCharacterCustomizationPartProduct).Cast<BusCharacterCustomizationPartProduct>().Where(x => x.set == set && x.stock >= 1).ToList();
		}
		/// <summary>
		/// Same filter as GetSetPartsBought but without the stock test. The local name hides the
		/// inherited products, hence this.products.
		/// </summary>
		public List<BusCharacterCustomizationPartProduct> GetSetParts(CharacterCustomizationSet set)
		{
			var products = this.products.Select(x => x).Where(x => x is BusCharacterCustomizationPartProduct).Cast<BusCharacterCustomizationPartProduct>().Where(x => x.set == set).ToList();
			return products;
		}
		/// <summary>
		/// Each set with at least one unowned part appears once, because GroupBy merges the parts
		/// of that set before the keys are taken.
		/// </summary>
		public List<CharacterCustomizationSet> GetNotPurchasedSets()
		{
			return products.Select(x => x).Where(x => x is BusCharacterCustomizationPartProduct).Cast<BusCharacterCustomizationPartProduct>().Where(x => x.set != CharacterCustomizationSet.None && x.stock < 1).GroupBy(x => x.set).Select(x => x.Key).ToList();
		}

		public BusUpgradeProduct GetUpgradeProduct(PowerUpUpgradeType type)
		{
			return (m_upgrades.FirstOrDefault(x => x.type == type));
		}
		public BusConsumableProduct GetConsumableProduct(ConsumableType type)
		{
			return (m_consumables.FirstOrDefault(x => x.type == type));
        }
		public BusMultiplayerConsumableProduct GetMultiplayerConsumableProduct(MultiplayerConsumableType type)
		{
			return (m_multiplayerConsumables.FirstOrDefault(x => x.type == type));
		}
		/// <summary>
		/// Returns a new list copied from the serialized array.
		/// </summary>
		public List<BusMultiplayerConsumableProduct> GetMultiplayerConsumableProducts()
		{
			return (m_multiplayerConsumables.ToList());
		}
		#endregion

		#region METHODS: Currencies
		public BusCurrency GetCurrency(CurrencyType type)
		{
			return (m_currency.FirstOrDefault(x => x.type == type));
		}
		public BusCurrency GetCurrency(string id)
		{
			return (m_currency.FirstOrDefault(x => x.id == id));
		}
		/// <summary>
		/// A currency type with no entry reads as 0.
		/// </summary>
		public float GetCurrencyStock(CurrencyType type)
		{
			Currency curr = GetCurrency(type);
			return curr != null ? curr.stock : 0;
        }
		/// <summary>
		/// A zero amount is skipped and a negative one subtracts. Going through SetCurrencyStock
		/// means a real change broadcasts CurrencyStockChanged, but never CurrencyGifted.
		/// </summary>
		public void AddCurrencyStock(CurrencyType type, float add)
		{
			if (add != 0)
				SetCurrencyStock(type, GetCurrencyStock(type) + add);
		}
		/// <summary>
		/// Unlike AddCurrencyStock, only positive amounts are applied, and a successful change also
		/// broadcasts CurrencyGifted with the amount.
		/// </summary>
		public void GiveCurrency(CurrencyType type, float add)
		{
			GiveCurrency(GetCurrency(type), add);
		}
		/// <summary>
		/// For a positive amount, currency must be non-null, because its stock is read before
		/// SetCurrencyStock checks for null.
		/// </summary>
		public void GiveCurrency(Currency currency, float add)
		{
			if (add > 0 && SetCurrencyStock(currency, currency.stock + add))
			{
				Messenger.Broadcast<Currency, float>(BusEvent.InventoryEvents.CurrencyGifted, currency, add);
			}
		}
		public bool SetCurrencyStock(CurrencyType type, float stock)
		{
			return SetCurrencyStock(GetCurrency(type), stock);
		}
		/// <summary>
		/// Returns false without broadcasting for a null currency or an unchanged value. The
		/// broadcast casts to BusCurrency, so the currency must be of that type.
		/// </summary>
		public bool SetCurrencyStock(Currency currency, float stock)
		{
			if (currency != null && currency.stock != stock)
			{
				currency.stock = stock;
				Messenger.Broadcast<BusCurrency>(BusEvent.InventoryEvents.CurrencyStockChanged, (BusCurrency)currency);
				return true;
			}
			return false;
		}
		#endregion

		#region METHODS: Initializations
		/// <summary>
		/// The call order fixes the order of the products list, which the FirstOrDefault-style
		/// lookups follow. This must run only once, because each initializer appends.
		/// </summary>
		private void InitializeProducts()
		{
			//Initialize products
			this.InitializeBoards();
			this.InitializeCharacters();
			this.InitializeCharactersCustomization();
			this.InitializeUpgrades();
			this.InitializeConsumables();
			this.InitializeMultiplayerConsumables();
			this.InitializePremiumProduct();
		}
		private void InitializeCharacters()
		{
			products.AddRange(m_characters);
		}
		private void InitializeCharactersCustomization()
		{
			products.AddRange(m_charactersCustomizationHead);
			products.AddRange(m_charactersCustomizationChest);
			products.AddRange(m_charactersCustomizationLegs);
			products.AddRange(m_charactersCustomizationBoots);
		}
		private void InitializeBoards()
		{
			products.AddRange(m_boards);
		}
		private void InitializeUpgrades()
		{
			products.AddRange(m_upgrades);
		}
		private void InitializeConsumables()
		{
			products.AddRange(m_consumables);
		}
		private void InitializeMultiplayerConsumables()
		{
			products.AddRange(m_multiplayerConsumables);
			// Every run recreates the three slots as None; Load then refills them from saved
			// values.
			m_equippedMultiplayerConsumables = new MultiplayerConsumableType[3];
    }
		private void InitializeCurrencies()
		{
			//Initialize usables
			this.currencies.AddRange(m_currency);
		}
		/// <summary>
		/// Writes the backing fields directly, so the setters' unequip, equip and broadcast steps
		/// do not happen. The first equipped item in array order wins. When nothing is marked
		/// equipped, DefaultBoard and Roy are used.
		/// </summary>
		private void RefreshSelected()
		{
			//Initialize selected board
			this.m_selectedBoard = BoardType.DefaultBoard;
			for (int i = 0; i < m_boards.Length; i++)
			{
				if (m_boards[i].equipped)
				{
					this.m_selectedBoard = m_boards[i].type;
					break;
				}
			}
			//Initialize selected character
			this.m_selectedCharacter = CharacterType.Roy;
			for (int i = 0; i < m_characters.Length; i++)
			{
				if (m_characters[i].equipped)
				{
					this.m_selectedCharacter = m_characters[i].type;
					break;
				}
			}
		}

		#region Premium

		/// <summary>
		/// Called from InitializeProducts like the private initializers; it appends the premium
		/// products to products.
		/// </summary>
		public void InitializePremiumProduct()
		{
			products.AddRange(m_premiumProducts);
		}
		#endregion Premium
		#endregion

		#region METHODS: Remote Configuration
		/// <summary>
		/// The remote key price_&lt;id&gt; must hold exactly five semicolon-separated floats,
		/// parsed with the invariant culture, which become the prices for level indices 0 to 4 in
		/// virtual coins. A wrong count or any unparsable part applies nothing. For example,
		/// 100;200;400;800;1600 sets all five prices, while a four-part string is ignored.
		/// </summary>
		private bool TryParseUpgradeProductPrice(BusUpgradeProduct busUpgradeProduct)
		{
			if (busUpgradeProduct == null)
				return false;

			string strPirce = BxRemoteConfig.instance.GetStringProperty("price_" + busUpgradeProduct.id, string.Empty);
			if (!string.IsNullOrEmpty(strPirce))
			{
				string[] strPrices = strPirce.Split(';');
				if (strPrices.Length == 5)
				{
					var prices = new float[5];
					bool success = true;
					for (int i=0; i < 5; i++)
					{
						if (!float.TryParse(strPrices[i], NumberStyles.Float, CultureInfo.InvariantCulture, out prices[i]))
						{
							success = false;
							break;
						}
					}
						
					if (success)
					{
						for (int i = 0; i < 5; i++)
							busUpgradeProduct.SetPrice(i, prices[i], CurrencyType.virtualCoin);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// When coin_pack_quantity_&lt;id&gt; parses as an int, it replaces the pack's coins. Any
		/// multiplier other than 1 then scales whatever quantity is current, rounded to an int, so
		/// 500 coins with multiplier 1.5 become 750. Returns true if either step changed the pack.
		/// </summary>
		private bool TryParseBusCoinPackProduct(BusPackCoinsProduct busPackCoinsProduct, float globalMultiplier)
		{
			if (busPackCoinsProduct == null)
				return false;
			
			bool success = false;

			string strQuantity = BxRemoteConfig.instance.GetStringProperty("coin_pack_quantity_" + busPackCoinsProduct.id, string.Empty);
			if (!string.IsNullOrEmpty(strQuantity))
			{
				int quantity = 0;
				if (int.TryParse(strQuantity, out quantity))
				{
					busPackCoinsProduct.quantityCoins = quantity;
					success = true;
				}
			}

			if (globalMultiplier != 1f)
			{
				busPackCoinsProduct.quantityCoins = Mathf.RoundToInt(globalMultiplier * busPackCoinsProduct.quantityCoins);
				success = true;
			}
				
			return success;
		}
		/// <summary>
		/// Only the pack's virtual-coin entry is adjusted, using the same replace-then-multiply
		/// order as coin packs. A pack without a virtual-coin entry is left untouched and returns
		/// false.
		/// </summary>
		private bool TryParseBusStarterPackProduct(BusStarterPackProduct busStarterPackProduct, float globalMultiplier)
		{
			if (busStarterPackProduct == null)
				return false;

			var busStarterPackProductCurrency = busStarterPackProduct.GetCurrency(CurrencyType.virtualCoin);
			if (busStarterPackProductCurrency != null)
			{
				bool success = false;
				string strQuantity = BxRemoteConfig.instance.GetStringProperty("starter_pack_coin_quantity_" + busStarterPackProduct.id, string.Empty);
				if (!string.IsNullOrEmpty(strQuantity))
				{
					int quantity = 0;
					if (int.TryParse(strQuantity, out quantity))
					{
						busStarterPackProductCurrency.value = quantity;
						success = true;
					}
				}

				if (globalMultiplier != 1f)
				{
					busStarterPackProductCurrency.value = Mathf.RoundToInt(globalMultiplier * busStarterPackProductCurrency.value);
					success = true;
				}
				return success;
			}
			return false;
		}

		/// <summary>
		/// A single price from price_&lt;id&gt;, parsed with the invariant culture and set through
		/// the one-argument SetPrice.
		/// </summary>
		private bool TryParseBusProduct(BusProduct busProduct)
		{
			if (busProduct == null)
				return false;

			string strPirce = BxRemoteConfig.instance.GetStringProperty("price_" + busProduct.id, string.Empty);
			if (!string.IsNullOrEmpty(strPirce))
			{
				float price = 0;
				if (float.TryParse(strPirce, NumberStyles.Float, CultureInfo.InvariantCulture, out price))
				{
					busProduct.SetPrice(price);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The multiplier falls back to 1 when its key is missing or unparsable. Each product takes
		/// only the first matching branch, so upgrades receive five level prices instead of the
		/// single price read for other BusProduct items. This runs last in Start, after Load.
		/// </summary>
		private void LoadRemoteConfiguration()
		{
			float globalMultiplier = 1;
			if (!float.TryParse(BxRemoteConfig.instance.GetStringProperty("coin_pack_quantity_multiplier", "1"), NumberStyles.Float, CultureInfo.InvariantCulture, out globalMultiplier))
				globalMultiplier = 1;

			for (int i = products.Count-1; i > -1; i--)
			{
				if (products[i] is BusUpgradeProduct)
				{
					TryParseUpgradeProductPrice(products[i] as BusUpgradeProduct);
				}
				else if (products[i] is BusPackCoinsProduct)
				{
					TryParseBusCoinPackProduct(products[i] as BusPackCoinsProduct, globalMultiplier);
				}
				else if (products[i] is BusStarterPackProduct)
				{
					TryParseBusStarterPackProduct(products[i] as BusStarterPackProduct, globalMultiplier);
				}
				else if (products[i] is BusProduct)
				{
					TryParseBusProduct(products[i] as BusProduct);
				}
			}
        }
		#endregion

		#region METHODS: Buy Products
		private void SendCurrencyCallback(TransactionVirtual transaction, bool success)
		{
		}
		/// <summary>
		/// Treats any product id as a one-time purchase of quantity 1 through BuyPermanentProduct.
		/// </summary>
		public void BuyProductNoIAP(string id, CurrencyType curr, TransactionVirtual.ExcecuteDelegate callback)
		{
			var p = this.FindProduct<BusProduct>(id);
			this.BuyPermanentProduct(p, curr, 1, callback);
		}

		/// <summary>
		/// The pant, shirt, shoes and hat coin currencies price through GetPriceOrigi; every other
		/// currency uses GetPrice. The transaction gets true for the flag that GiveProduct exposes
		/// as onlyOnce. Because the lambda is appended with +=, the caller's callback runs first,
		/// then the stock broadcast, and on success the save and the ProductPurchased event.
		/// </summary>
		protected void BuyPermanentProduct(BusProduct p, CurrencyType c, float q, AlbeTix.Store.TransactionVirtual.ExcecuteDelegate callback)
		{
			float price = 0;
			if (c != CurrencyType.pantCoin && c != CurrencyType.shirtCoin && c != CurrencyType.shoesCoin && c != CurrencyType.hatCoin)
			{
				price = p.GetPrice(c);
			}
			else
			{
				price = p.GetPriceOrigi(c);
			}
			var b = new TransactionVirtual(price, q, p, this.GetCurrency(c), true);
			callback += (tr, s) =>
			{
				Messenger.Broadcast<BusCurrency>(BusEvent.InventoryEvents.CurrencyStockChanged, this.GetCurrency(c));

				if (s)
				{
					Save();
					Messenger.Broadcast<AlbeTix.Store.Product>(BusEvent.InventoryEvents.ProductPurchased, p);
				}
			};
			b.Excecute(this, callback);
		}

		/// <summary>
		/// Same flow as BuyPermanentProduct, but it always prices with GetPrice and passes false
		/// for the one-time flag.
		/// </summary>
		protected void BuyConsumableProduct(BusProduct p, CurrencyType c, float q, AlbeTix.Store.TransactionVirtual.ExcecuteDelegate callback)
		{
			var b = new TransactionVirtual(p.GetPrice(c), q, p, this.GetCurrency(c), false);
			callback += (tr, s) =>
			{
				Messenger.Broadcast<BusCurrency>(BusEvent.InventoryEvents.CurrencyStockChanged, this.GetCurrency(c));
				if (s)
				{
					Save();
					Messenger.Broadcast<AlbeTix.Store.Product>(BusEvent.InventoryEvents.ProductPurchased, p);
				}
			};
			b.Excecute(this, callback);
		}

		/// <summary>
		/// Runs a transaction priced at 0 against virtual coins, so the grant costs nothing.
		/// OnProductGive is appended after any caller callback and saves and broadcasts
		/// ProductGifted whatever result the transaction reports.
		/// </summary>
		public void GiveProduct(BusProduct p, float q, bool onlyOnce = false, TransactionVirtual.ExcecuteDelegate callback = null)
		{
			var t = new TransactionVirtual(0, q, p, this.GetCurrency(CurrencyType.virtualCoin), onlyOnce);
			callback += OnProductGive;
			t.Excecute(this, callback);
		}
		private void OnProductGive(TransactionVirtual tr, bool result)
		{
			Save();
			Messenger.Broadcast<AlbeTix.Store.Product, float>(BusEvent.InventoryEvents.ProductGifted, tr.product, tr.stock);
		}
		public void BuyCharacter(CharacterType charType, CurrencyType curr, TransactionVirtual.ExcecuteDelegate callback)
		{
			this.BuyPermanentProduct(this.GetCharacterProduct(charType), curr, 1, callback);
        }
		public void BuyBoard(BoardType boardType, CurrencyType curr, TransactionVirtual.ExcecuteDelegate callback)
		{
			this.BuyPermanentProduct(this.GetBoardProduct(boardType), curr, 1, callback);
		}
		public void BuyConsumable(ConsumableType consumableType, CurrencyType curr, TransactionVirtual.ExcecuteDelegate callback)
		{
			this.BuyConsumableProduct(this.GetConsumableProduct(consumableType), curr, 1, callback);
		}
		public void BuyConsumable(MultiplayerConsumableType multiplayerConsumableType, CurrencyType curr, TransactionVirtual.ExcecuteDelegate callback)
		{
			this.BuyConsumableProduct(this.GetMultiplayerConsumableProduct(multiplayerConsumableType), curr, 1, callback);
        }
		/// <summary>
		/// Upgrades go through the consumable path, so their transaction is not one-time.
		/// </summary>
		public void BuyUpgrade(PowerUpUpgradeType upgradeType, CurrencyType curr, TransactionVirtual.ExcecuteDelegate callback)
		{
			this.BuyConsumableProduct(this.GetUpgradeProduct(upgradeType), curr, 1, callback);
		}

		#endregion

		#region METHODS: MonoBehaviour callbacks
		/// <summary>
		/// A duplicate destroys itself before any initialization. Currencies and products must be
		/// in their lists before Load reads them by id. ManageVersionChanges and RefreshSelected
		/// work on the loaded values, and remote configuration is applied last.
		/// InitializeIapProducts also starts IAP setup, which answers later through
		/// OnIAPInitializedCallback.
		/// </summary>
		void Start()
		{
			if (GenerateSingletonInstance(this) != this)
			{
				Destroy(gameObject);
			}
			else
			{
				base.Start();

				//Initialize
				this.InitializeCurrencies();
				this.InitializeProducts();
				this.InitializeIapProducts();
				
				//Load Data
				this.Load();
				
				//Manage versions
				this.ManageVersionChanges();

				//Refresh current equipped
				this.RefreshSelected();

				//Remote Configuration
				this.LoadRemoteConfiguration();
			}
		}
		/// <summary>
		/// Saves only when pausing and only from the singleton, so a duplicate never writes stored
		/// data.
		/// </summary>
		public void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				if (_instance == this)
					Save();
			}
		}
		/// <summary>
		/// Duplicates destroyed in Start never became the instance, so they skip Save here as well.
		/// </summary>
		public virtual void OnDestroy()
		{
			base.OnDestroy();
			if (_instance == this)
				Save();
		}
		#endregion

		#region METHODS: Load & Save
		/// <summary>
		/// After every load, each character gets stock 1, so all characters count as owned. Any
		/// characterCoin balance is set to 0, which broadcasts a stock change.
		/// </summary>
		public void ManageVersionChanges()
		{
			for(int i=0; i < m_characters.Length; i++)
            {
				m_characters[i].stock = 1f;
            }

			//Remove Character Coins
			if (GetCurrencyStock(CurrencyType.characterCoin) > 0f)
			{
				SetCurrencyStock(CurrencyType.characterCoin, 0);
			}
		}
		/// <summary>
		/// Each product and currency passes its current serialized form as the fallback, so an id
		/// absent from storage keeps its inspector values. Slots are restored from
		/// EquippedConsumable0 to 2, defaulting to None, through EquipMultiplayerConsumable, so a
		/// saved type no longer covered by stock is not equipped.
		/// </summary>
		public void Load()
		{
			m_storage.Read();
			foreach (var product in this.products)
				product.Deserialize(m_storage.GetProduct(product.id, product.Serialize()));
			foreach (var currency in this.currencies)
				currency.Deserialize(m_storage.GetCurrency(currency.id, currency.Serialize()));

			//Multiplayer Consumabes
			for (int i = 0; i < m_equippedMultiplayerConsumables.Length; i++)
				EquipMultiplayerConsumable(i, (MultiplayerConsumableType)FilePlayerPrefs.GetInt(string.Format("EquippedConsumable{0}", i.ToString()), (int)MultiplayerConsumableType.None));
		}
		/// <summary>
		/// Writes currencies and products, then the three slots as the enum's byte value widened to
		/// int, and finally flushes to disk.
		/// </summary>
		public void Save()
		{
			foreach (var currency in this.currencies)
				m_storage.SetCurrency(currency.id, currency.Serialize());
			foreach (var product in this.products)
				m_storage.SetProduct(product.id, product.Serialize());

			//Multiplayer Consumabes
			for (int i = 0; i < m_equippedMultiplayerConsumables.Length; i++)
				FilePlayerPrefs.SetInt(string.Format("EquippedConsumable{0}", i.ToString()), (int)(byte)m_equippedMultiplayerConsumables[i]);
			FilePlayerPrefs.Save();
		}
		#endregion

		#region METHODS: IAP Products

		/// <summary>
		/// Linear search by id. The foreach casts each entry to BusIAPProduct, so every entry in
		/// m_listProductIAP must be of that type.
		/// </summary>
		public virtual BusIAPProduct FindProductIAP(string id)
		{
			foreach (BusIAPProduct product in this.m_listProductIAP)
			{
				if (product.id == id)
					return product;
			}
			return null;
		}

		/// <summary>
		/// Returns null both when no id matches and when the match is of another type.
		/// </summary>
		public virtual T FindProductIAP<T>(string id) where T : UnityIAPProduct
		{
			AlbeTix.Store.Product p = FindProductIAP(id);
			if (p is T)
				return (T)p;
			return null;
		}

		/// <summary>
		/// The IAP arrays are appended in a fixed order, and the same objects are added to products
		/// so Load, Save and remote configuration reach them. The handler is initialized with the
		/// list and reports back through OnIAPInitializedCallback.
		/// </summary>
		private void InitializeIapProducts()
		{
			m_listProductIAP.AddRange(m_packCoinsIAP);
			m_listProductIAP.AddRange(m_starterPacksIAP);
			m_listProductIAP.AddRange(m_premiumCoinsIAP);
			m_listProductIAP.AddRange(m_iapProducts);
			m_listProductIAP.AddRange(m_SubcriptionProducts);

			products.AddRange(m_listProductIAP.ToArray());

			m_iap.Initialize(m_listProductIAP, OnIAPInitializedCallback);
		}
		/// <summary>
		/// Runs only on success. It first reapplies purchases still pending, then starts the price
		/// download, then refreshes subscription data and re-checks every subscription.
		/// </summary>
		private void OnIAPInitializedCallback(bool success)
		{
			if (success)
			{
				ReapplyPendingPurchases(null);
				StartCoroutine(DownloadPricesIapProduct());
				UpdateSubscriptionProductData(CheckAllStateSubscription);
			}
		}
		// Get Price IAP Async from SDK IAP.
		IEnumerator DownloadPricesIapProduct()
		{
			yield return null;

			var listIds = m_listProductIAP.Select(x=> x.id).ToList();

			// Only products present in the returned data get the localized price, the ISO currency
			// code and the metadata, each followed by IapPriceProductUpdated; the others keep
			// their current prices.
			GetIAPProductPrice(listIds, (Dictionary<string, ProductMetadata> data) => {
				foreach (var product in m_listProductIAP)
				{
					if (data.ContainsKey(product.id))
					{
						product.price = (float)data[product.id].localizedPrice;
						product.currencyCode = data[product.id].isoCurrencyCode;
						product.metaData = data[product.id];
						Messenger.Broadcast<UnityIAPProduct>(BusEvent.InventoryEvents.IapPriceProductUpdated, product);
					}
				}
			});
		}
		#endregion

		#region Buy Products IAP 

		/// <summary>
		/// A null product or a zero quantity fails at once through the callback, without any
		/// broadcast. Otherwise IapTryBuyProduct is broadcast. On completion, ProductPurchased is
		/// broadcast only on success, ProcessPurchaseIAP is called either way, and the callback
		/// receives the result. Contents are granted by the calling Buy*IAP methods, not here.
		/// </summary>
		private void BuyProductIAP(BusIAPProduct product, float quantity = 1f, Action<bool> callback = null)
		{
			if (product == null || quantity == 0f)
			{
				if (callback != null)
					callback.Invoke(false);

				return;
			}
			Messenger.Broadcast<BusIAPProduct>(BusEvent.InventoryEvents.IapTryBuyProduct, product);
			UnityIAPTransaction transaction = new UnityIAPTransaction(quantity, product, m_iap, this);
			transaction.Excecute((t, success) =>
			{
				if (success)
					Messenger.Broadcast<AlbeTix.Store.Product>(BusEvent.InventoryEvents.ProductPurchased, t.product);

				ProcessPurchaseIAP(t.product);

				if (callback != null)
					callback.Invoke(success);
			});
		}
		#endregion

		#region Pack Coin 

		/// <summary>
		/// An unknown id or a product of another type gives null, which BuyProductIAP turns into an
		/// immediate false.
		/// </summary>
		public void BuyPackCoinsIAP(string productId, Action<bool> callback = null)
		{
			var product = this.FindProductIAP<BusPackCoinsProduct>(productId);
			BuyProductIAP(product, 1f, (success =>
			{
				if (success)
				{
						GivePackCoins(product);
				}
				if (callback != null)
					callback.Invoke(success);
			}));
		}
		/// <summary>
		/// Credits the pack's coin quantity, as adjusted by remote config, to virtual coins. It
		/// also grants one unit of the removeads product, turns ads off and saves. The same method
		/// serves both direct purchases and ProcessPurchase.
		/// </summary>
		private void GivePackCoins(AlbeTix.Store.Product product)
		{
			if (product != null && product is BusPackCoinsProduct)
			{
				var busPackCoinsProduct = product as BusPackCoinsProduct;
				this.AddCurrencyStock(CurrencyType.virtualCoin, busPackCoinsProduct.quantityCoins);
				this.FindProductIAP("removeads").Give(1f);
				AlbeTix.BxAds.instance.SetAdsEnabled(false);
				this.Save();
			}
		}
		private void GivePackCoins(string productTd)
		{
			var pack = FindProductIAP<BusPackCoinsProduct>(productTd);
			GivePackCoins(pack);
		}
		#endregion

		#region StarterPack 

		public void BuyStarterPackPackIAP(string productId, Action<bool> callback = null)
		{
			var product = this.FindProductIAP<BusStarterPackProduct>(productId);
			BuyProductIAP(product, 1f, (success =>
			{
				if (success)
				{
					GiveStarterPack(product);
				}
				if (callback != null)
					callback.Invoke(success);
			}));
		}
		/// <summary>
		/// Gives the pack one unit of itself, then adds each listed currency amount and gives each
		/// listed product by id, then grants removeads and turns ads off. Every listed product id
		/// must exist in products.
		/// </summary>
		private void GiveStarterPack(AlbeTix.Store.Product product)
		{
			if (product != null && product is BusStarterPackProduct)
			{
				var busStarterPackProduct = product as BusStarterPackProduct;
				Give(busStarterPackProduct, 1f);
				foreach (var c in busStarterPackProduct.currencies)
				{
					this.AddCurrencyStock(c.type, c.value);
				}
				foreach (var p in busStarterPackProduct.products)
				{
					var productStarterPack = FindProduct(p.productId);
					productStarterPack.Give(p.value);
				}
				this.FindProductIAP("removeads").Give(1f);
				AlbeTix.BxAds.instance.SetAdsEnabled(false);
				this.Save();
			}
		}
		private void GiveStarterPack(string productTd)
		{
			var pack = FindProductIAP<BusStarterPackProduct>(productTd);
			GiveStarterPack(pack);
		}
		#endregion

		#region Process Purchase IAP
		/// <summary>
		/// Only logs the id and returns true. BuyProductIAP ignores the return value.
		/// </summary>
		private bool ProcessPurchaseIAP(UnityIAPProduct p)
		{
			Debug.Log(string.Format("ProcessPurchaseIAP:productId{0}",p.id));
			
			return true;
		}
		private void GetIAPProductPrice(List<string> productId, Action<Dictionary<string, string>> callback)
		{
			if (callback == null)
			{
				callback(new Dictionary<string, string>());
			}
			
			UnityIAPGetProductPrices transaction = new UnityIAPGetProductPrices(productId);
			transaction.Excecute(m_iap, (Dictionary<string, string> result)=> {
				if (callback != null)
					callback(result);
			});
		}

		/// <summary>
		/// Differs from the overload above only in the type of the result dictionary. The price
		/// download uses this ProductMetadata version.
		/// </summary>
		private void GetIAPProductPrice(List<string> productId, Action<Dictionary<string, ProductMetadata>> callback)
		{
			if (callback == null)
			{
				callback(new Dictionary<string, ProductMetadata>());
			}

			UnityIAPGetProductPrices transaction = new UnityIAPGetProductPrices(productId);
			transaction.Excecute(m_iap, (Dictionary<string, ProductMetadata> result) => {
				if (callback != null)
					callback(result);
			});
		}
		#endregion

		#region Premium Coins
		public void BuyPremiumCoinsIAP(string productId, Action<bool> callback = null)
		{
			var product = this.FindProductIAP<BusPremiumCoinsPackProduct>(productId);
			BuyProductIAP(product, 1f, (success =>
			{
				if (success)
				{
					GivePremiumCoinsPack(product);
				}
				if (callback != null)
					callback.Invoke(success);
			}));
		}
		#endregion

		#region Enhance
		/// <summary>
		/// On success, activationTime becomes the local time now plus the product's hours, stored
		/// as ticks. For example, 24 hours bought at noon ends at noon the next day, which is the
		/// moment CheckTimeProduct compares against. It then grants removeads, disables ads and
		/// saves.
		/// </summary>
		public void BuyEnhancePremiumIAP(string productId, Action<bool> callback = null)
		{
			var productIAP = this.FindProductIAP<BusIAPProduct>(productId);
			BuyProductIAP(productIAP, 1f, (success =>
			{
				if (success)
				{
					productIAP.activationTime = DateTime.Now.AddHours(productIAP.hours).Ticks;

					//Give Extra Product
					this.FindProductIAP("removeads").Give(1f);
					AlbeTix.BxAds.instance.SetAdsEnabled(false);
					this.Save();
				}
				if (callback != null)
					callback.Invoke(success);
			}));
		}

		/// <summary>
		/// Grants without a purchase by setting stock to 1 and a fresh expiry of now plus hours,
		/// which replaces any time still running. An unknown id does nothing.
		/// </summary>
		public void GiveEnhancePremiumIAP(string productId)
		{
			var productIAP = this.FindProductIAP<BusIAPProduct>(productId);
			if (productIAP != null)
			{
				productIAP.stock = 1f;
				productIAP.activationTime = DateTime.Now.AddHours(productIAP.hours).Ticks;

				Save();
			}
		}
		#endregion

		#region Premium Coins
		/// <summary>
		/// Credits premiumCoin by the pack's coin quantity, then grants removeads, disables ads and
		/// saves.
		/// </summary>
		private void GivePremiumCoinsPack(AlbeTix.Store.Product product)
		{
			if (product != null && product is BusPremiumCoinsPackProduct)
			{
				var busPremiumCoinsPackProduct = product as BusPremiumCoinsPackProduct;
				this.AddCurrencyStock(CurrencyType.premiumCoin, busPremiumCoinsPackProduct.quantityCoins);
				// Give Remove ADS
				this.FindProductIAP("removeads").Give(1f);
				AlbeTix.BxAds.instance.SetAdsEnabled(false);
				this.Save();
			}
		}
		private void GivePremiumCoinsPack(string productTd)
		{
			var pack = FindProductIAP<BusPremiumCoinsPackProduct>(productTd);
			GivePremiumCoinsPack(pack);
		}

		#endregion

		#region Subcription
		/// <summary>
		/// On success, removeads, ads off and the save happen immediately. This subscription is
		/// only re-checked once the subscription data request calls back.
		/// </summary>
		public void BuySubcriptionIap(string productId, Action<bool> callback = null)
		{
			BuyProductIAP(this.FindProductIAP(productId), 1f, (success =>
			{
				if (success)
				{
					UpdateSubscriptionProductData(()=> {
						CheckStateSubscriptionIap(productId);
					});
					//Give Extra Product
					this.FindProductIAP("removeads").Give(1f);
					AlbeTix.BxAds.instance.SetAdsEnabled(false);
					this.Save();
				}
				if (callback != null)
					callback.Invoke(success);
			}));
		}

		/// <summary>
		/// productIDs and subscriptionInfos are parallel lists matched by index. Every returned id
		/// must be a known IAP product, because the lookup result is used directly.
		/// </summary>
		private void UpdateSubscriptionProductData(Action callback)
		{
			m_iap.GetSubscriptionData((productIDs, subscriptionInfos)=> {
				for (int i=0; i < productIDs.Count; i++)
				{
					BusIAPProduct product = FindProductIAP(productIDs[i]);
					product.subscriptionInfo = subscriptionInfos[i];
				}

				if (callback != null)
					callback();
			});
		}

		public void CheckAllStateSubscription()
		{
			for (int i = 0; i < m_SubcriptionProducts.Length; i++)
			{
				CheckStateSubscriptionIap(m_SubcriptionProducts[i].id);
			}
		}

		/// <summary>
		/// While the subscription is active, the first check snapshots the stock and activation
		/// time of every linked IAP product in iapIds, marks each one owned with activation time 0,
		/// and sets isGivePrice so this happens only once. Once the subscription is inactive, that
		/// snapshot is written back and cleared. Both paths save at the end.
		/// </summary>
		private void CheckStateSubscriptionIap(string productID)
		{
			BusSubscriptionProduct product = this.FindProductIAP<BusSubscriptionProduct>(productID);

			if(product.isSubscribed)
			{
				if(!product.extraData.isGivePrice)
				{
					for(int i=0; i < product.iapIds.Count; i++)
					{
						BusIAPProduct iapProduct = FindProductIAP(product.iapIds[i]);

						product.extraData.lastProductIapState.Add(new BusSubscriptionProduct.ExtraData.ProductIapState
						{
							id = iapProduct.id,
							stock = iapProduct.stock,
							activationTime = iapProduct.activationTime
						});

						iapProduct.stock = 1f;
						iapProduct.activationTime = 0;
					}
					product.extraData.isGivePrice = true;
				}

				// The first check ever gives one of each daily product and stores now. Later
				// checks give one per whole day elapsed and advance the stored time by exactly
				// those days, so partial days carry over. For example, after 2.5 days, 2 are given
				// and the stored time moves forward 2 days. Less than a day gives 0 and leaves the
				// stored time as it was.
				DateTime lastGiveTime = new DateTime(product.extraData.lastGiveTicks); 
				DateTime now = DateTimeUtils.Now;
				if (now > lastGiveTime)
				{
					TimeSpan timeUntilLastGive = now - lastGiveTime;
					if (product.extraData.lastGiveTicks == 0 || timeUntilLastGive.TotalDays > 0)
					{
						var dailyProductsGiven = 0;
						if (product.extraData.lastGiveTicks == 0)
						{
							dailyProductsGiven = 1;
							product.extraData.lastGiveTicks = now.Ticks;
						}
						else if (product.extraData.lastGiveTicks != 0)
						{
							dailyProductsGiven = (int)timeUntilLastGive.TotalDays;
							product.extraData.lastGiveTicks = lastGiveTime.AddDays(dailyProductsGiven).Ticks;
						}
						for (int i = 0; i < product.productIdsDaily.Count; i++)
						{
							var p = FindProduct<BusProduct>(product.productIdsDaily[i]);
							GiveProduct(p, dailyProductsGiven, false, null);
						}
						product.dailyProductsGiven = dailyProductsGiven;
					}
				}
			}
			else
			{
				if(product.extraData.isGivePrice)
				{
					var productsState = product.extraData.lastProductIapState;
					for(int i=0; i < productsState.Count; i++)
					{
						BusIAPProduct iapProduct = FindProductIAP(productsState[i].id);
						iapProduct.stock = productsState[i].stock;
						iapProduct.activationTime = productsState[i].activationTime;
					}
					product.extraData.lastProductIapState.Clear();
					product.extraData.isGivePrice = false;
				}
			}
			Save();
		}
		
		#endregion

		#region Serealize & Deserialize
		/// <summary>
		/// Packs every product and currency under its id into the serializer's byte form. It is
		/// read back by Deserialize(byte[]). The equipped slots are not included.
		/// </summary>
		public byte[] Serialize()
		{
			var dictSerializer = new StoreInventorySerializer();
			foreach (var product in products)
			{
				dictSerializer.SetProduct(product.id, product.Serialize());
			}
			
			foreach (var currency in currencies)
				dictSerializer.SetCurrency(currency.id, currency.Serialize());

			return dictSerializer.SerializeToByteArray();
		}

		/// <summary>
		/// Produces JSON with two top-level keys, productsDataStore and currencyDataStore, each
		/// mapping ids to the item's string dictionary. Dictionary.Add throws if two items share an
		/// id.
		/// </summary>
		public string SerializeToString()
		{
			var result = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

			var productsSerializedDict = new Dictionary<string, Dictionary<string, string>>();
			foreach (var product in products)
				productsSerializedDict.Add(product.id, product.Serialize());
			result.Add("productsDataStore", productsSerializedDict);

			var currenciesSerializedDict = new Dictionary<string, Dictionary<string, string>>();
			foreach (var curr in currencies)
				currenciesSerializedDict.Add(curr.id, curr.Serialize());
			result.Add("currencyDataStore", currenciesSerializedDict);

			var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(result);
			return jsonString;
		}

		/// <summary>
		/// Every id in the data must exist, because the lookup results are used directly. Each
		/// currency broadcasts CurrencyStockChanged, while products do not. Afterwards, ads are
		/// disabled if removeads has stock.
		/// </summary>
		public void Deserialize(byte[] data)
		{
			var dictSerializer = new StoreInventorySerializer();
			dictSerializer.DeserializeFromByteArray(data);

			foreach (var entryPair in dictSerializer.products)
				this.FindProduct(entryPair.Key).Deserialize(entryPair.Value);
			foreach (var entryPair in dictSerializer.currencies)
			{
				BusCurrency currency = this.GetCurrency(entryPair.Key);
				currency.Deserialize(entryPair.Value);
				Messenger.Broadcast<BusCurrency>(BusEvent.InventoryEvents.CurrencyStockChanged, currency);
			}

			// Check Remove Ads
			var prodRemoveAds = this.FindProductIAP("removeads");
			if(prodRemoveAds.stock > 0)
			{
				AlbeTix.BxAds.instance.SetAdsEnabled(false);
			}

		}

		/// <summary>
		/// Mirrors the byte version and needs both top-level keys that SerializeToString writes.
		/// </summary>
		public void Deserialize(string data)
		{
			Dictionary<string, Dictionary<string, Dictionary<string, string>>> results = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(data);

			Dictionary<string, Dictionary<string, string>> productRes = results["productsDataStore"];
			Dictionary<string, Dictionary<string, string>> currencyRes = results["currencyDataStore"];

			foreach (var entryPair in productRes)
				this.FindProduct(entryPair.Key).Deserialize(entryPair.Value);
		   
			foreach (var entryPair in currencyRes)
			{
				BusCurrency currency = this.GetCurrency(entryPair.Key);
				currency.Deserialize(entryPair.Value);
				Messenger.Broadcast<BusCurrency>(BusEvent.InventoryEvents.CurrencyStockChanged, currency);
			}
			// Check Remove Ads
			var prodRemoveAds = this.FindProductIAP("removeads");
			if (prodRemoveAds.stock > 0)
			{
				AlbeTix.BxAds.instance.SetAdsEnabled(false);
			}
		}
		#endregion

		#region Interface Restore Purchases
		/// <summary>
		/// Runs the same pending-purchase retry as IAP startup, passing the caller's callback
		/// through.
		/// </summary>
		public void RestorePurchase(Action<bool> callback = null)
		{
			ReapplyPendingPurchases(callback);
		}

		private void ReapplyPendingPurchases(Action<bool> callback)
		{
			UnityIAPRetryPendingPurchases transaction = new UnityIAPRetryPendingPurchases(this, m_iap);
			transaction.Excecute(callback, ProcessPurchase);
		}

		/// <summary>
		/// Returns Pending for ids not in m_listProductIAP and Complete for known ones. The
		/// starter-pack and coin-pack checks come before the general BusIAPProduct check, so those
		/// packs hand out their contents. Any other BusIAPProduct gets one unit plus removeads, ads
		/// off and a save.
		/// </summary>
		private PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			PurchaseProcessingResult result = PurchaseProcessingResult.Pending;
			Debug.LogFormat("ProcessPurchase: {0}", args.purchasedProduct.definition.id);
			AlbeTix.Store.Product productIAP = FindProductIAP(args.purchasedProduct.definition.id);
			if (productIAP != null)
			{
				Debug.LogFormat("ProcessPurchase Product: {0}", productIAP.name);
				if (productIAP is BusStarterPackProduct)
				{
					GiveStarterPack(productIAP.id);
				}
				else if (productIAP is BusPackCoinsProduct)
				{
					GivePackCoins(productIAP.id);
				}
				else if (productIAP is BusIAPProduct)
				{
					var busRemoveAdsIAPProduct = productIAP as BusIAPProduct;
					this.Give(productIAP, 1);
						// Give Remove Ads
						this.FindProductIAP("removeads").Give(1f);
						AlbeTix.BxAds.instance.SetAdsEnabled(false);
						this.Save();
				}
				result = PurchaseProcessingResult.Complete;
			}
			return result;
		}
		#endregion

		#region Premium
		/// <summary>
		/// Same virtual flow as BuyConsumableProduct, but success first unpacks the premium
		/// product's currencies and products through GivePremiumProduct, then saves and broadcasts.
		/// </summary>
		protected void BuyPremiumProduct(BusPremiumProduct p, CurrencyType c, float q, AlbeTix.Store.TransactionVirtual.ExcecuteDelegate callback)
		{
			var b = new TransactionVirtual(p.GetPrice(c), q, p, this.GetCurrency(c), false);
			callback += (tr, s) =>
			{
				Messenger.Broadcast<BusCurrency>(BusEvent.InventoryEvents.CurrencyStockChanged, this.GetCurrency(c));
				if (s)
				{
					GivePremiumProduct(p);
					Save();
					Messenger.Broadcast<AlbeTix.Store.Product>(BusEvent.InventoryEvents.ProductPurchased, p);
				}
			};
			b.Excecute(this, callback);
		}
		public void BuyPremiumProduct(string productId, CurrencyType c, float q, TransactionVirtual.ExcecuteDelegate callback)
		{
			BuyPremiumProduct(GetPremiumProduct(productId), c, q, callback);
		}
		private void GivePremiumProduct(string productTd)
		{
			var pack = GetPremiumProduct(productTd);
			GivePremiumProduct(pack);
		}
		/// <summary>
		/// Hands out the listed currencies and products by id, which must all exist. Unlike starter
		/// packs, it gives neither the premium product itself nor removeads.
		/// </summary>
		private void GivePremiumProduct(AlbeTix.Store.Product product)
		{
			if (product != null && product is BusPremiumProduct)
			{
				var busPremiumPackProduct = product as BusPremiumProduct;
				foreach (var c in busPremiumPackProduct.currencies)
				{
					this.AddCurrencyStock(c.type, c.value);
				}
				foreach (var p in busPremiumPackProduct.products)
				{
					var productPremiumPack = FindProduct(p.productId);
					productPremiumPack.Give(p.value);
				}
				this.Save();
			}
		}
		#endregion

		/// <summary>
		/// For each non-permanent, available timed product whose activationTime is now or earlier,
		/// sets stock to 0 and activationTime to -1. It saves whether or not anything expired.
		/// </summary>
		public void CheckTimeProduct()
		{
			DateTime now = DateTime.Now;
			for (int i=0; i < m_iapProducts.Length; i++)
			{
				var product = m_iapProducts[i];
				if (!product.isPermanent && product.isAvailable)
				{
					var difTime = new DateTime(product.activationTime) - now;

					if(difTime.TotalMinutes <= 0)
					{
						product.stock = 0;
						product.activationTime = -1;
					}
				}
			}

			Save();
		}
	}
}
