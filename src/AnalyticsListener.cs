/*
 * Forwards gameplay, store, UI and social events from the message bus to AnalyticsEventSender.
 * Start subscribes one handler per bus event and OnDestroy unsubscribes them. Each handler turns
 * its payload into sender calls, Firebase-style parameter dictionaries, or both. Mode-specific
 * handlers choose a branch by checking which game-rules singleton (endless, mission, online or
 * offline multiplayer) is current. Many end-of-game logs are deferred through WaitAndCall with a
 * 0.1 delay, so their closures read gameTimeFinal after the rules object has written it. A flag
 * set at multiplayer start makes the completion event fire at most once per match.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Bus.Achievement;
using System.Collections;
using System.Collections.Generic;

public class AnalyticsListener : MonoBehaviour
{
	/// <summary>
	/// Cached from the AnalyticsEventSender singleton in Start. Handlers use it and
	/// AnalyticsEventSender.Instance interchangeably, so it is null until Start has run.
	/// </summary>
	private AnalyticsEventSender m_sender;
	/// <summary>
	/// Only the most recent notification ID is kept. A repeat is ignored only when it follows
	/// itself: the sequence A, A, B, A logs three events.
	/// </summary>
	private string LastNotificationID = string.Empty;
    /// <summary>
    /// Set true when a multiplayer match starts and cleared when multiplayer_completed is logged. A
    /// second GameOver in the same match therefore finds it false inside its deferred callback and
    /// logs nothing.
    /// </summary>
    private bool m_multiplayerInCourse = false;
    /// <summary>
    /// Handle of the coroutine waiting for the tutorial phase. It lets a new endless start stop the
    /// previous wait instead of running two waits at once.
    /// </summary>
    private Coroutine m_waitSendEndlessCoroutine = null;

	/// <summary>
	/// Registers every handler with the Messenger using the uint event ids. It then reports the
	/// first screen and stores the remote-config experiment as a custom dimension.
	/// </summary>
	private void Start()
	{
		m_sender = AnalyticsEventSender.Instance;

		// The generic type arguments must match the types the bus broadcasts with. A different
		// signature registers a separate listener that the event never reaches.
		Messenger.AddListener<global::UI.GUIBase>((uint)BusEvent.GUIManagerEvents.FocusUI, OnGUIFocus);
		
		Messenger.AddListener((uint)BusEvent.GameStateEvents.GameStart, OnGameStart);
		Messenger.AddListener<Level>((uint)BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
        Messenger.AddListener<Level>((uint)BusEvent.MissionModeEvents.MissionUnlocked, OnLevelUnlocked);
		Messenger.AddListener((uint)BusEvent.GameStateEvents.GameAborted, OnGameAborted);
		Messenger.AddListener((uint)BusEvent.GameStateEvents.GameOver, OnGameOver);
        Messenger.AddListener<ReviveType>((uint)BusEvent.GameStateEvents.Revive, OnRevive);
        Messenger.AddListener<string, global::UI.GUIBase>((uint)BusEvent.AdsEvents.RewardedAd, OnGiveReward);
        Messenger.AddListener<BR.Store.BusIAPProduct>((uint)BusEvent.InventoryEvents.IapTryBuyProduct, OnIapTryBuy);
        Messenger.AddListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
        Messenger.AddListener<AlbeTix.Store.Product, float>((uint)BusEvent.InventoryEvents.ProductGifted, OnProductGifted);
        Messenger.AddListener<BR.Store.BusConsumableProduct>((uint)BusEvent.InventoryEvents.ConsumableUsed, OnConsumableUsed);
        Messenger.AddListener<MultiplayerConsumableType>((uint)BusEvent.InventoryEvents.MultiplayerConsumableUsed, OnMultiplayerConsumableUsed);
        Messenger.AddListener<CharacterType>((uint)BusEvent.InventoryEvents.SelectedCharacterChanged, OnSelectedCharacterChanged);
        Messenger.AddListener<BoardType>((uint)BusEvent.InventoryEvents.SelectedBoardChanged, OnSelectedBoardChanged);
        Messenger.AddListener<string>((uint)BusEvent.NotificationEvents.AccessByNotification, OnAccessByNotification);

		Messenger.AddListener<int>((uint)BusEvent.DailyGifts.DailyGiftClaimed, OnDailyGiftClaimed);
		Messenger.AddListener<string>((uint)MultiplayerEvents.GameRulesEvents.PlayerDisconnected, OnPlayerDisconnect);
		Messenger.AddListener<AlbeTix.Store.Currency, float>((uint)BusEvent.InventoryEvents.CurrencyGifted, OnCurrencyGifted);
        Messenger.AddListener<Achievement>((uint)BusEvent.SocialEvents.achievementUnlock, OnAchievementUnlock);

        // Reported directly here rather than through OnGUIFocus, because no GUI has focus yet
        // while the game is loading.
        m_sender.SendScreenChange("Loading");

		// Falls back to the literal "default" when the remote config has no experiment_id value.
		string experimentVariant = AlbeTix.BxRemoteConfig.instance.GetStringProperty ("experiment_id", "default");
		AnalyticsEventSender.Instance.SaveCustomDimension (3, experimentVariant);
    }

    /// <summary>
    /// Unregisters the handlers with the same event ids and delegate signatures used in Start, so a
    /// destroyed listener is not invoked by later broadcasts.
    /// </summary>
    private void OnDestroy()
    {
		Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GameStart, OnGameStart);
        Messenger.RemoveListener<Level>((uint)BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
        Messenger.RemoveListener<Level>((uint)BusEvent.MissionModeEvents.MissionUnlocked, OnLevelUnlocked);
        Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GameAborted, OnGameAborted);
        Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GameOver, OnGameOver);
        Messenger.RemoveListener<ReviveType>((uint)BusEvent.GameStateEvents.Revive, OnRevive);
        Messenger.RemoveListener<BR.Store.BusIAPProduct>((uint)BusEvent.InventoryEvents.IapTryBuyProduct, OnIapTryBuy);
        Messenger.RemoveListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
        Messenger.RemoveListener<BR.Store.BusConsumableProduct>((uint)BusEvent.InventoryEvents.ConsumableUsed, OnConsumableUsed);
        Messenger.RemoveListener<MultiplayerConsumableType>((uint)BusEvent.InventoryEvents.MultiplayerConsumableUsed, OnMultiplayerConsumableUsed);
        Messenger.RemoveListener<CharacterType>((uint)BusEvent.InventoryEvents.SelectedCharacterChanged, OnSelectedCharacterChanged);
        Messenger.RemoveListener<BoardType>((uint)BusEvent.InventoryEvents.SelectedBoardChanged, OnSelectedBoardChanged);
        Messenger.RemoveListener<string, global::UI.GUIBase>((uint)BusEvent.AdsEvents.RewardedAd, OnGiveReward);
        Messenger.RemoveListener<string>((uint)BusEvent.NotificationEvents.AccessByNotification, OnAccessByNotification);

		Messenger.RemoveListener<int>((uint)BusEvent.DailyGifts.DailyGiftClaimed, OnDailyGiftClaimed);
		Messenger.RemoveListener<string>((uint)MultiplayerEvents.GameRulesEvents.PlayerDisconnected, OnPlayerDisconnect);
		Messenger.RemoveListener<AlbeTix.Store.Currency, float>((uint)BusEvent.InventoryEvents.CurrencyGifted, OnCurrencyGifted);
        Messenger.RemoveListener<Achievement>((uint)BusEvent.SocialEvents.achievementUnlock, OnAchievementUnlock);
    }

    private void Update()
    {
        // Unity reports the Android back button as KeyCode.Escape, so this covers both the
        // hardware back key and Escape on desktop.
        if (Input.GetKeyDown(KeyCode.Escape))
            m_sender.BackButtonPress();
    }

    /// <summary>
    /// Logs a game-open-by-notification event. Null or empty IDs, and an ID equal to the last one
    /// logged, are dropped.
    /// </summary>
    private void OnAccessByNotification(string notificationID)
	{
		if(string.IsNullOrEmpty(notificationID) || string.Equals (LastNotificationID, notificationID))
			return;
		
		AnalyticsEventSender.Instance.LogEvent("gameopened_by_notification");
		// Remembered only after the event is logged, so a rejected ID never replaces the stored
		// one.
		LastNotificationID = string.Copy(notificationID);
	}

	private void OnButtonPress(string buttonName)
	{
		m_sender.ButtonPress(buttonName);
	}

    private void OnSelectedBoardChanged(BoardType b)
    {
        BR.Store.BusBoardProduct prod = BR.Store.BusInventory.Instance.GetBoardProduct(b);

        if (prod != null)
        {
        }
    }

    private void OnSelectedCharacterChanged(CharacterType c)
    {
        BR.Store.BusCharacterProduct prod = BR.Store.BusInventory.Instance.GetCharacterProduct(c);

        if (prod != null)
        {
        }
    }

    /// <summary>
    /// Reports one unit of the consumable as spent, keyed by its id. A null product sends nothing.
    /// </summary>
    private void OnConsumableUsed(BR.Store.BusConsumableProduct consumableProd)
    {
        if (consumableProd == null)
            return;

        m_sender.ItemSpend(consumableProd.id, 1);
    }

    /// <summary>
    /// Resolves the enum to its inventory product to get an id. When the inventory has no product
    /// for that type, nothing is sent.
    /// </summary>
    private void OnMultiplayerConsumableUsed(MultiplayerConsumableType type)
    {
        BR.Store.BusMultiplayerConsumableProduct prod = BR.Store.BusInventory.Instance.GetMultiplayerConsumableProduct(type);

        if (prod != null)
        {
            m_sender.ItemSpend(prod.id, 1);
        }
	}

    /// <summary>
    /// Maps the GUI that granted a rewarded ad to a reward label: the IAP store gives Store_Coins
    /// and the endless game-over screen gives Duplicate_Coins. The checks run in order and the
    /// first type match wins. Any other GUI logs nothing, and status is not read.
    /// </summary>
    private void OnGiveReward(string status, global::UI.GUIBase gui)
    {
        if (gui is BR.UI.GUIIAPStore) {
			AnalyticsEventSender.Instance.LogEvent ("rewarded_view", "reward", "Store_Coins");
        } else if (gui is BR.UI.GUINoCoins) {
			AnalyticsEventSender.Instance.LogEvent ("rewarded_view", "reward", "More_Coins");
        } else if (gui is BR.UI.AGUIRevive) {
			AnalyticsEventSender.Instance.LogEvent ("rewarded_view", "reward", "Continue");
        } else if (gui is BR.UI.GUIGameOverEndless) {
			AnalyticsEventSender.Instance.LogEvent ("rewarded_view", "reward", "Duplicate_Coins");
		}
    }

	private void OnCurrencyGifted(AlbeTix.Store.Currency c, float q)
    {
		// Builds the item id from the currency id and the float quantity. For example, a currency
		// id "coin" with q = 250 becomes "coin_250".
		AnalyticsEventSender.Instance.LogEvent (
			Firebase.Analytics.FirebaseAnalytics.EventSelectContent,
			new Dictionary<string, object>
			{
				{ Firebase.Analytics.FirebaseAnalytics.ParameterContentType, "Gifts" },
				{ Firebase.Analytics.FirebaseAnalytics.ParameterItemId, c.id + "_" + q}
			}
		);
    }

    /// <summary>
    /// Reports a gifted product through ItemWin, then logs a Gifts select_content event. Products
    /// of any type not listed below send nothing at all.
    /// </summary>
    private void OnProductGifted(AlbeTix.Store.Product p, float q)
    {
        string logContentId = string.Empty;

        // Each branch casts to the concrete product type to reach its id. ItemWin receives the
        // quantity truncated to int, so a q of 2.7 is sent as 2.
        if (p is BR.Store.BusCharacterProduct)
        {
            BR.Store.BusCharacterProduct prod = (BR.Store.BusCharacterProduct)p;

            m_sender.ItemWin(prod.id, (int)q);

            logContentId = prod.id;
        }
        else if (p is BR.Store.BusBoardProduct)
        {
            BR.Store.BusBoardProduct prod = (BR.Store.BusBoardProduct)p;

            m_sender.ItemWin(prod.id, (int)q);

            logContentId = prod.id;
        }
        else if (p is BR.Store.BusCharacterCustomizationPartProduct)
        {
            BR.Store.BusCharacterCustomizationPartProduct prod = (BR.Store.BusCharacterCustomizationPartProduct)p;

            m_sender.ItemWin(prod.id, (int)q);

            logContentId = prod.id;
        }
        else if (p is BR.Store.BusConsumableProduct)
        {
            BR.Store.BusConsumableProduct prod = (BR.Store.BusConsumableProduct)p;

            m_sender.ItemWin(prod.id, (int)q);

            // Only the two consumable kinds append the quantity to the logged id. For example, id
            // "shield" with q = 3 gives "shield_3", while characters, boards, parts and upgrades
            // log the bare id.
            logContentId = prod.id + "_" + q;
        }
        else if (p is BR.Store.BusMultiplayerConsumableProduct)
        {
            BR.Store.BusMultiplayerConsumableProduct prod = (BR.Store.BusMultiplayerConsumableProduct)p;

            m_sender.ItemWin(prod.id, (int)q);

            logContentId = prod.id + "_" + q;
        }
        else if (p is BR.Store.BusUpgradeProduct)
        {
            BR.Store.BusUpgradeProduct prod = (BR.Store.BusUpgradeProduct)p;

            m_sender.ItemWin(prod.id, (int)q);

            logContentId = prod.id;
        }

        // Analytics.
        if (!string.IsNullOrEmpty(logContentId)) {
			// An empty logContentId means no branch matched, so the Gifts event is skipped.
			AnalyticsEventSender.Instance.LogEvent (
				Firebase.Analytics.FirebaseAnalytics.EventSelectContent,
				new Dictionary<string, object> {
					{ Firebase.Analytics.FirebaseAnalytics.ParameterContentType, "Gifts" },
					{ Firebase.Analytics.FirebaseAnalytics.ParameterItemId, logContentId }
				}
			);
		}
    }

    /// <summary>
    /// Logs the attempt before the purchase result is known, always with a quantity of 1 and the
    /// product's listed price.
    /// </summary>
    private void OnIapTryBuy(BR.Store.BusIAPProduct p)
	{
		m_sender.InAppItemTryBuy(p.id, 1, p.price);
	}

    /// <summary>
    /// Reports a completed purchase through ItemBuy or InAppItemBuy. It then logs
    /// spend_virtual_currency when the product was paid with virtual or premium coins.
    /// </summary>
    private void OnProductPurchased(AlbeTix.Store.Product p)
    {
        string logContentId = string.Empty;

		float virtualCurrencyValue = 0.0f;
		// CurrencyType.max serves as a "no currency" marker. It fails both comparisons below, so
		// branches that never set it produce no spend event.
		BR.Store.CurrencyType virtualCurrencyType = BR.Store.CurrencyType.max;

        if (p is BR.Store.BusCharacterProduct)
        {
            BR.Store.BusCharacterProduct prod = (BR.Store.BusCharacterProduct)p;
			// ItemBuy gets the virtualCoin price, but the spend event below uses the first price
			// definition's own price and currency. A product priced in premium coins is therefore
			// logged with its premium price there.
			m_sender.ItemBuy(prod.id, 1, prod.GetPrice(BR.Store.CurrencyType.virtualCoin));
			
			logContentId = prod.id;
			virtualCurrencyValue = prod.priceDefinitions [0].price;
			virtualCurrencyType = prod.priceDefinitions [0].currencyType;
        }
        else if (p is BR.Store.BusBoardProduct)
        {
            BR.Store.BusBoardProduct prod = (BR.Store.BusBoardProduct)p;
            m_sender.ItemBuy(prod.id, 1, prod.GetPrice(BR.Store.CurrencyType.virtualCoin));

			logContentId = prod.id;
			virtualCurrencyValue = prod.priceDefinitions [0].price;
			virtualCurrencyType = prod.priceDefinitions [0].currencyType;
        }
        else if (p is BR.Store.BusIAPProduct)
        {
            // Real-money purchases leave logContentId empty, so they reach InAppItemBuy only and
            // never the virtual-currency event.
            BR.Store.BusIAPProduct prod = (BR.Store.BusIAPProduct)p;
			m_sender.InAppItemBuy(prod.id, 1, prod.price);
        }
        else if (p is BR.Store.BusCharacterCustomizationPartProduct)
        {
            BR.Store.BusCharacterCustomizationPartProduct prod = (BR.Store.BusCharacterCustomizationPartProduct)p;
			m_sender.ItemBuy(prod.id, 1, prod.GetPrice(BR.Store.CurrencyType.virtualCoin));
			
			logContentId = prod.id;
			virtualCurrencyValue = prod.priceDefinitions [0].price;
			virtualCurrencyType = prod.priceDefinitions [0].currencyType;
        }
        else if (p is BR.Store.BusConsumableProduct)
        {
            BR.Store.BusConsumableProduct prod = (BR.Store.BusConsumableProduct)p;
			m_sender.ItemBuy(prod.id, 1, prod.GetPrice(BR.Store.CurrencyType.virtualCoin));

			logContentId = prod.id;
			virtualCurrencyValue = prod.priceDefinitions [0].price;
			virtualCurrencyType = prod.priceDefinitions [0].currencyType;
        }
        else if (p is BR.Store.BusUpgradeProduct)
        {
            BR.Store.BusUpgradeProduct prod = (BR.Store.BusUpgradeProduct)p;
            // Upgrades read their price from the entry matching the level just reached. This
            // requires currentLevel to be at least 1 and within priceDefinitions.
            m_sender.ItemBuy(prod.id, 1, ((BR.Store.BusProduct)prod).GetPrice(BR.Store.CurrencyType.virtualCoin));

			// The level is appended with no separator. For example, id "magnet" at currentLevel 2
			// gives "magnet2", and the price comes from priceDefinitions[1].
			logContentId = prod.id + prod.currentLevel;
            virtualCurrencyValue = prod.priceDefinitions[prod.currentLevel - 1].price;
			virtualCurrencyType = prod.priceDefinitions [prod.currentLevel - 1].currencyType;
        }
        else if (p is BR.Store.BusPremiumProduct)
        {
            BR.Store.BusPremiumProduct prod = (BR.Store.BusPremiumProduct)p;

			// Premium products send no ItemBuy call. Only the spend event below records them.
			logContentId = prod.id;
			virtualCurrencyValue = prod.priceDefinitions[0].price;
			virtualCurrencyType = prod.priceDefinitions[0].currencyType;
        }

		if (!string.IsNullOrEmpty (logContentId)) {
			// Only spending of the two in-game currencies is logged, and the value is converted to
			// double for the Firebase ParameterValue.
			if ((virtualCurrencyType == BR.Store.CurrencyType.virtualCoin) || (virtualCurrencyType == BR.Store.CurrencyType.premiumCoin)) {
				AnalyticsEventSender.Instance.LogEvent (
					Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency, new Dictionary<string, object> {
						{ Firebase.Analytics.FirebaseAnalytics.ParameterItemName, logContentId }, 
						{ Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, virtualCurrencyType.ToString() }, 
						{ Firebase.Analytics.FirebaseAnalytics.ParameterValue, System.Convert.ToDouble (virtualCurrencyValue) }
					}
				);
			}
		}
    }

    private void OnLevelUnlocked(Level level)
    {
        // Stores the unlocked level as a zero-padded three-digit string, so level 7 is sent as
        // "007".
        m_sender.SaveCustomDimension(1, level.levelNumber.ToString("D3"));
    }

    /// <summary>
    /// Sends LevelComplete immediately, then builds a level_completed event that is posted after
    /// the deferred time read.
    /// </summary>
    private void OnLevelCompleted(Level level)
    {
       	m_sender.LevelComplete(level.levelNumber.ToString("D3"));

		// Score, coins and gems are read from the current mission rules, not from the Level
		// argument. They are cast to int, so a distance of 152.9 is sent as 152.
		BR.MissionGameRules mgr = BR.MissionGameRules.current;

		Dictionary<string, object> parameters = new Dictionary<string, object> {
			{ "level_number", mgr.currentLevel.levelNumber.ToString ("D3") }, 
			{ "score", (int)mgr.character.currentDistance }, 
			{ "coins", (int)mgr.coinValue }, 
			{ "gems", (int)mgr.premiumCoin },
			{ "boads_used", (int)mgr.boardsUsed }
		};

		// Only Coins and RewardedAd revives become parameters, and other types are skipped. Each
		// revive type may appear once in reviveStats, because Dictionary.Add throws on a repeated
		// key.
		foreach (GameRules.ReviveStat t in mgr.reviveStats)
		{
			string param = string.Empty;

			switch (t.reviveType)
			{
			case ReviveType.Coins:
				param = "revive_virtualCurrency";
				break;
			case ReviveType.RewardedAd:
				param = "revive_rewardedAd";
				break;
			}

			if(!string.IsNullOrEmpty (param))
				parameters.Add (param, t.numberRevive);
		}

		// Let update time played in GameRules.
		this.WaitAndCall (() => {
			// The closure captures parameters and mgr, so time_played is read only when the
			// delayed call runs.
			parameters.Add ("time_played", (int)mgr.gameTimeFinal);
			AnalyticsEventSender.Instance.LogEvent ("level_completed", parameters);
		}, 0.1f);
    }

    /// <summary>
    /// Tags the revive with "Endless" or the mission's three-digit level number, checking endless
    /// first. With neither rules object current, nothing is sent.
    /// </summary>
    private void OnRevive(ReviveType type)
    {
		BR.EndlessGameRules egr = BR.EndlessGameRules.current;
		if (egr != null) {
			m_sender.LevelRevive("Endless", type.ToString());
			return;
		}
		
		BR.MissionGameRules mgr = BR.MissionGameRules.current;
		if (mgr != null) {
			m_sender.LevelRevive(mgr.currentLevel.levelNumber.ToString("D3"), type.ToString());
			return;
		}
    }

    /// <summary>
    /// Unlike OnGameStart, no branch returns, so each game-rules singleton that is current gets its
    /// own report.
    /// </summary>
    private void OnGameOver()
    {
		// The endless report sends LevelDie right away. The endless event with action "finalized"
		// and the revive counts follows after the delay.
		BR.EndlessGameRules egr = BR.EndlessGameRules.current;
		if (egr != null) {

			m_sender.LevelDie ("Endless");

			// Need wait time played variable setted up.
			Dictionary<string, object> parameters = new Dictionary<string, object> { 
				{ "action", "finalized" }, 
				{ "score", (int)egr.character.currentDistance }, 
				{ "coins", (int)egr.coinValue }, 
				{ "gems", (int)egr.premiumCoin },
				{ "boads_used", (int)egr.boardsUsed }
			};

			// Same revive mapping as in OnLevelCompleted, so the same one-entry-per-type rule
			// applies.
			foreach (GameRules.ReviveStat t in egr.reviveStats)
			{
				string param = string.Empty;

				switch (t.reviveType)
				{
				case ReviveType.Coins:
					param = "revive_virtualCurrency";
					break;
				case ReviveType.RewardedAd:
					param = "revive_rewardedAd";
					break;
				}

				if(!string.IsNullOrEmpty (param))
					parameters.Add (param, t.numberRevive);
			}

			// Let update time played in GameRules.
			this.WaitAndCall (() => {
				parameters.Add("time_played", (int)egr.gameTimeFinal);
				AnalyticsEventSender.Instance.LogEvent ("endless", parameters);
			}, 0.1f);
		}

		// Mission game over is split by level progress. Below 1 it is reported as a loss, from 1
		// up to but not including 3 as a pass. At 3 or more neither the sender call nor an event
		// is made here.
		BR.MissionGameRules mgr = BR.MissionGameRules.current;

		if (mgr != null) {

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "level_number", mgr.currentLevel.levelNumber.ToString ("D3") },
				{ "score", (int)mgr.character.currentDistance }, 
				{ "coins", (int)mgr.coinValue }, 
				{ "gems", (int)mgr.premiumCoin },
				{ "boads_used", (int)mgr.boardsUsed }
			};

			foreach (GameRules.ReviveStat t in mgr.reviveStats)
			{
				string param = string.Empty;

				switch (t.reviveType)
				{
				case ReviveType.Coins:
					param = "revive_virtualCurrency";
					break;
				case ReviveType.RewardedAd:
					param = "revive_rewardedAd";
					break;
				}

				if(!string.IsNullOrEmpty (param))
					parameters.Add (param, t.numberRevive);
			}

			// For example, progress 0.4 logs level_lost and progress 2.0 logs level_passed with
			// LevelComplete, while progress 3.0 falls through both tests.
			if(mgr.currentLevel.progress < 1f)
			{
				m_sender.LevelDie(mgr.currentLevel.levelNumber.ToString("D3"));

				// Need wait time played variable setted up.
				// Let update time played in GameRules.
				this.WaitAndCall (() => {
					parameters.Add("time_played", (int)mgr.gameTimeFinal);
					AnalyticsEventSender.Instance.LogEvent ("level_lost", parameters);
				}, 0.1f);
			}
			else if(mgr.currentLevel.progress < 3f)
			{
				m_sender.LevelComplete(mgr.currentLevel.levelNumber.ToString("D3"));
			
				// Need wait time played variable setted up.
				// Let update time played in GameRules.
				this.WaitAndCall (() => {
					parameters.Add("time_played", (int)mgr.gameTimeFinal);
					AnalyticsEventSender.Instance.LogEvent ("level_passed", parameters);
				}, 0.1f);
			}
		}

		// The online branch records completion, increments a persisted match counter, buckets the
		// ping and logs pickups when the local player finished first.
		BR.Multiplayer.MultiplayerGameRulesOnline ngr = BR.Multiplayer.MultiplayerGameRulesOnline.current;

		if (ngr != null) {

			AnalyticsEventSender.Instance.SaveEvent ("Multiplayer", "Completed", "Completed", 1);

			// The counter is read, incremented and written back under a key that the offline
			// branch also uses. Both modes therefore add to one running total.
			int numberMatchesCompleted = FilePlayerPrefs.GetInt ("number_match_multiplayer_completed", 0) + 1;

			FilePlayerPrefs.SetInt ("number_match_multiplayer_completed", numberMatchesCompleted);

			// Ping.
			BR.Multiplayer.NetworkPlayerInfo localPlayerInfo = BR.Multiplayer.MultiplayerSessionManager.currentSession.GetPlayerInfo (PrinoNex.UNet.UNetwork.current.localClientId);

			// Integer division picks a 50-wide bucket. For example, averageRTT 137 gives 2 and the
			// label "[100-150]", and the raw 137 is passed as the event value.
			long averageRTT = PrinoNex.UNet.UNetwork.current.averageRTT / 50;
			m_sender.SaveEvent ("Multiplayer", "Ping", string.Format ("[{0}-{1}]", averageRTT * 50, (averageRTT + 1) * 50), PrinoNex.UNet.UNetwork.current.averageRTT);


			// Position 0 is compared against playerPosition as the winning place. One Pickups_win
			// event is logged per equipped pickup, and none when the array is empty.
			if (localPlayerInfo.playerPosition == 0) {
				for (int i = 0; i < localPlayerInfo.equippedPickups.Length; ++i)
				AnalyticsEventSender.Instance.LogEvent (
					Firebase.Analytics.FirebaseAnalytics.EventSelectContent,
					new Dictionary<string, object> {
						{ Firebase.Analytics.FirebaseAnalytics.ParameterContentType, "Pickups_win" },
						{ Firebase.Analytics.FirebaseAnalytics.ParameterItemId, localPlayerInfo.equippedPickups[i].ToString() }
					}
				);
			}

			// This label pads with D3 while the SaveEvent label does not. The same bucket 0 reads
			// "[000-050]" here and "[0-50]" there.
			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "ping", string.Format ("[{0}-{1}]", (averageRTT * 50).ToString("D3"), ((averageRTT + 1) * 50).ToString("D3"))}
			};

			// Let update time played in GameRules.
			this.WaitAndCall (() => {
				parameters.Add ("time_played", (int)ngr.gameTimeFinal);
				// The flag is tested inside the delayed call, so only the first game over after a
				// multiplayer start logs multiplayer_completed.
				if(m_multiplayerInCourse)
				{
					AnalyticsEventSender.Instance.LogEvent ("multiplayer_completed", parameters);
					m_multiplayerInCourse = false;
				}
			}, 0.1f);
		}

		BR.Multiplayer.MultiplayerGameRulesOffline mgro = BR.Multiplayer.MultiplayerGameRulesOffline.current;

		if (mgro != null) {

			int numberMatchesCompleted = FilePlayerPrefs.GetInt ("number_match_multiplayer_completed", 0) + 1;

			FilePlayerPrefs.SetInt ("number_match_multiplayer_completed", numberMatchesCompleted);

			// Ping.
			long averageRTT = 0;

			// Offline matches have no network round trip, so the bucket is always 0 and the ping
			// label is "[000-050]".
			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "ping", string.Format ("[{0}-{1}]", (averageRTT * 50).ToString("D3"), ((averageRTT + 1) * 50).ToString("D3"))}
			};

			// Let update time played in GameRules.
			this.WaitAndCall (() => {
				parameters.Add ("time_played", (int)mgro.gameTimeFinal);
				if(m_multiplayerInCourse)
				{
					AnalyticsEventSender.Instance.LogEvent ("multiplayer_completed", parameters);
					m_multiplayerInCourse = false;
				}
			}, 0.1f);
		}
	}

    /// <summary>
    /// Only mission games produce a report: level_left with the level number and the time played.
    /// </summary>
    private void OnGameAborted()
    {
		BR.EndlessGameRules egr = BR.EndlessGameRules.current;
		if (egr != null) {
		}

		BR.MissionGameRules mgr = BR.MissionGameRules.current;
		if (mgr != null) {
			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "level_number", mgr.currentLevel.levelNumber.ToString ("D3") }
			};
			
			// Need wait time played variable setted up.
			// Let update time played in GameRules.
			this.WaitAndCall (() => {
				// The extra true argument is passed to WaitAndCall here only, unlike the other
				// deferred logs.
				parameters.Add("time_played", (int)mgr.gameTimeFinal);
				AnalyticsEventSender.Instance.LogEvent ("level_left", parameters);
			}, 0.1f, true);
		}
    }

    /// <summary>
    /// Checks the game-rules singletons in a fixed order (endless, mission, online, offline) and
    /// logs the start event for the first one that is current.
    /// </summary>
    private void OnGameStart()
    {
		BR.EndlessGameRules egr = BR.EndlessGameRules.current;

		if (egr != null) {

			// Once lastCompletedBasicTutorialPhase has reached 4, the endless start is logged at
			// once. Otherwise logging waits for the tutorial in a coroutine.
			if((int)Configuration.lastCompletedBasicTutorialPhase >= 4)
			{
				AnalyticsEventSender.Instance.LogEvent ("endless", "action", "initialized");
				AnalyticsEventSender.Instance.LogEvent ("endless_initialized");
			}
			else
			{
				// Stopping the previous wait first keeps at most one pending coroutine, so one
				// start is logged even if several endless starts happen during the tutorial.
				if(m_waitSendEndlessCoroutine != null)
					StopCoroutine(m_waitSendEndlessCoroutine);

				// When tutorialGameMode is not 0, no wait is started and this endless start is not
				// logged.
				if(Configuration.tutorialGameMode == 0)
					m_waitSendEndlessCoroutine = StartCoroutine(WaitSendEndlessInitialized());
			}
			
			return;
		}

		BR.MissionGameRules mgr = BR.MissionGameRules.current;
		if (mgr != null) {
			// The level number is read from the prefab loaded via Resources at "Levels/" plus the
			// last selected mission id. This path must resolve to an object with a Level
			// component.
			GameObject goLevel = Resources.Load("Levels/" + Configuration.lastSelectedMissionLevelId) as GameObject;

			Level level = goLevel.GetComponent<Level>();

			string levelNumber = level.levelNumber.ToString("D3");

			m_sender.LevelStart(levelNumber);
			AnalyticsEventSender.Instance.LogEvent ("level_initialized", "level_number", level.levelNumber.ToString ("D3"));
			return;
		}

		BR.Multiplayer.MultiplayerGameRulesOnline ngr = BR.Multiplayer.MultiplayerGameRulesOnline.current;
        if (ngr != null)
        {
			AnalyticsEventSender.Instance.SaveEvent ("Multiplayer", "Initialized", "Initialized", 1);
			AnalyticsEventSender.Instance.LogEvent (
				"multiplayer_initialized", 
				new Dictionary<string, object>{
					{ "country", AlbeTix.BxAds.instance.GetCountry("default") },
					{ "server_connected", ngr.ServerCountry }
				}
			);
			// Arms the once-per-match completion log checked in OnGameOver.
			m_multiplayerInCourse = true;

			// Logs one Pickups select_content event per equipped multiplayer consumable, using
			// each enum value's name as the item id.
			for (int i = 0; i < BR.Store.BusInventory.Instance.equippedMultiplayerConsumables.Length; ++i)
				AnalyticsEventSender.Instance.LogEvent (
					Firebase.Analytics.FirebaseAnalytics.EventSelectContent,
					new Dictionary<string, object> {
						{ Firebase.Analytics.FirebaseAnalytics.ParameterContentType, "Pickups" },
						{ Firebase.Analytics.FirebaseAnalytics.ParameterItemId, BR.Store.BusInventory.Instance.equippedMultiplayerConsumables[i].ToString() } 
					}
				);
			return;
		}

		// The offline start mirrors the online one but reports "offline" as the server and sends
		// no SaveEvent.
		BR.Multiplayer.MultiplayerGameRulesOffline mgro = BR.Multiplayer.MultiplayerGameRulesOffline.current;
		if (mgro != null) {
			AnalyticsEventSender.Instance.LogEvent (
				"multiplayer_initialized", 
				new Dictionary<string, object>{
					{ "country", AlbeTix.BxAds.instance.GetCountry("default") },
					{ "server_connected", "offline" }
				}
			);
			m_multiplayerInCourse = true;

			for (int i = 0; i < BR.Store.BusInventory.Instance.equippedMultiplayerConsumables.Length; ++i)
				AnalyticsEventSender.Instance.LogEvent (
					Firebase.Analytics.FirebaseAnalytics.EventSelectContent,
					new Dictionary<string, object> {
						{ Firebase.Analytics.FirebaseAnalytics.ParameterContentType, "Pickups" },
						{ Firebase.Analytics.FirebaseAnalytics.ParameterItemId, BR.Store.BusInventory.Instance.equippedMultiplayerConsumables[i].ToString() } 
					}
				);
			return;
		}
    }

	/// <summary>
	/// Polls once per frame until the tutorial phase reaches 4, then sends the same two endless
	/// events as the immediate path.
	/// </summary>
	private IEnumerator WaitSendEndlessInitialized()
	{
		while((int)Configuration.lastCompletedBasicTutorialPhase < 4)
			yield return null;
		
		AnalyticsEventSender.Instance.LogEvent ("endless", "action", "initialized");
		AnalyticsEventSender.Instance.LogEvent ("endless_initialized");

		// Clears the handle so the next OnGameStart does not try to stop a coroutine that has
		// already finished.
		m_waitSendEndlessCoroutine = null;
	}
    
    private void OnNetworkPlayerConnected(BR.Multiplayer.NetworkPlayerInfo playerInfo)
    {
    }

    private void OnNetworkPlayerInfoUpdate(BR.Multiplayer.NetworkPlayerInfo playerInfo)
    {
    }

    /// <summary>
    /// Matches the GUI object's name against substrings, ignoring case, and reports the first
    /// matching screen label. Order matters, because a name containing two keys reports whichever
    /// is tested first.
    /// </summary>
    private void OnGUIFocus(global::UI.GUIBase gui)
    {
		string guiName = gui.name;

		// For example, "GUIGameOverMissions" skips every earlier key and reports
		// "GameOverMission". A focused GUI whose name contains no key reports nothing.
		if (guiName.Contains ("MainMenu", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("MainMenu");
		} else if (guiName.Contains ("LoadIngame", System.StringComparison.OrdinalIgnoreCase)) {
		} else if (guiName.Contains ("MultiplayerHome", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("MultiplayerHome");
		} else if (guiName.Contains ("MultiplayerLobby", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("MultiplayerLobby");
		} else if (guiName.Contains ("InGameEndless", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("InGameEndless");
		} else if (guiName.Contains ("InGameMissions", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("InGameMission");
		} else if (guiName.Contains ("InGameMultiplayer", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("InGameMultiplayer");
		} else if (guiName.Contains ("ConsumableStore", System.StringComparison.OrdinalIgnoreCase)) {
			// The power-up store screen is reported only while no GUIBuyPickups exists in the
			// scene.
			if (GameObject.FindObjectOfType<BR.UI.GUIBuyPickups>() == null)
				m_sender.SendScreenChange ("StorePowerUps");
		} else if (guiName.Contains ("CustomStore", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("StoreCustomization");
		} else if (guiName.Contains ("IAPStore", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("StoreIAP");
		} else if (guiName.Contains ("Revive", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("Revive");
		} else if (guiName.Contains ("LevelsMenu", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("LevelsMenu");
		} else if (guiName.Contains ("GameOverEndless", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("GameOverEndless");
		} else if (guiName.Contains ("GameOverMissions", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("GameOverMission");
		} else if (guiName.Contains ("MultiplayerGameOver", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("GameOverMultiplayer");
		} else if (guiName.Contains ("HighScore", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("HighScore");
		} else if (guiName.Contains ("Pause", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("Pause");
		} else if (guiName.Contains ("Config", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("Config");
		} else if (guiName.Contains ("NicknameMultiplayer", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("NickNameMultiplayer");
		} else if (guiName.Contains ("DailyGift", System.StringComparison.OrdinalIgnoreCase)) {
			m_sender.SendScreenChange ("DailyGift");
		} else if (guiName.Contains ("Push", System.StringComparison.OrdinalIgnoreCase)) {
			// "Push" is tested last, so it only applies to names that contain none of the earlier
			// keys.
			m_sender.SendScreenChange ("PushIAP");
		}
    }

	/// <summary>
	/// Stores the claimed day as its plain decimal string, without padding, in custom dimension 4.
	/// </summary>
	private void OnDailyGiftClaimed(int day)
	{
		m_sender.SaveCustomDimension (4, day.ToString ());
	}

	/// <summary>
	/// Records the disconnect twice: once as an event with the error as a parameter, and once as a
	/// Multiplayer/Disconnected SaveEvent with the error as its label and a value of 1.
	/// </summary>
	private void OnPlayerDisconnect(string error)
	{
		AnalyticsEventSender.Instance.LogEvent ("multiplayer_disconnected", "error", error);
		AnalyticsEventSender.Instance.SaveEvent ("Multiplayer", "Disconnected", error, 1);
	}
	
	/// <summary>
	/// Uses the Firebase unlock_achievement event name and achievement_id parameter, with the
	/// unlocked achievement's ID as the value.
	/// </summary>
	private void OnAchievementUnlock(Achievement achievement)
	{
		AnalyticsEventSender.Instance.LogEvent (
			Firebase.Analytics.FirebaseAnalytics.EventUnlockAchievement, 
			Firebase.Analytics.FirebaseAnalytics.ParameterAchievementId,
			achievement.achievementID
		);
	}
}
