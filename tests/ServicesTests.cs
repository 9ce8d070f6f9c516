using System.Collections.Generic;
using System.Linq;
using AlbeTix;
using AlbeTix.CrossPromotion;
using BR.Facebook;
using BR.GPGS;
using BR.Store;
using BR.UI;
using Bridadex;
using Bus.Achievement;
using Facebook.Unity;
using Firebase.Analytics;
using Firebase.Crashlytics;
using GooglePlayGames;
using Newtonsoft.Json.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ServicesInput;

public class ServicesTests : GameTest
{
	// ------------------------------------------------------------------ J33 ads

	/// <summary>
	/// The start asks for the load ad; a run tells the ads the player is in play; leaving the run (pause → home) plays the interstitial
	/// and goes home once the native side says it closed; the menu puts the banner on top; the in-app store's free coins
	/// play a rewarded ad: the player comes back from it without a native answer and is paid a second later, once (the native
	/// answer that comes after pays nothing more); the back key on the menu plays the exit ad and quits once it closes.
	/// </summary>
	[Fact]
	public void J33_Ads()
	{
		RemoteSettings("{\"rewarded_ad_coins\": 250}");
		GiftClaimedToday();
		RunInput.StartEndlessRun();
		Assert.Contains("OnLoaded", BxAdsNativePlugin.Calls);
		Assert.True(BxAdsNativePlugin.InGame);

		Press(Pause(), "BtnHome");
		Assert.Equal("OnWin", BxAdsNativePlugin.Calls.Last());
		Assert.True(Engine.RunUntil(Program.MainMenuOnStack, 10f));
		Engine.Frames(3);
		Assert.False(BxAdsNativePlugin.InGame);
		Assert.Equal(BxBanner.TOP_CENTER, BxAdsNativePlugin.BannerPosition);

		BxAdsNativePlugin.FillRewarded();
		var store = OpenInAppStore();
		Press(store, "BtnFreeCoins");
		Engine.ApplicationFocus(false);
		Engine.RunFor(20f);
		Assert.Equal(0, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));
		Engine.ApplicationFocus(true);
		Engine.RunFor(1.1f);
		Top<GUITransactionInfo>(ConstGUI.transactionInfo);
		Assert.Equal(250, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));
		BxAdsNativePlugin.CompleteRewardedAd(true);
		Engine.Frames(3);
		Assert.Equal(250, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));
		Press(GUIManager.instance.currentGUI, "BtnAccept");
		Press(store, "BtnClose");

		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Engine.ReleaseKey(KeyCode.Escape);
		Engine.Frames(3);
		Assert.Equal("OnApplicationExit", BxAdsNativePlugin.Calls.Last());
		Assert.True(Engine.QuitRequested);
		AssertNoExceptions();
	}

	/// <summary>A rewarded ad the native side never ends is closed unpaid after the forced-callback time (10 s), not before.</summary>
	[Fact]
	public void A_rewarded_ad_the_native_side_never_ends_is_closed_unpaid_after_the_forced_callback_time()
	{
		HomeScenes.StartToMainMenu();
		BxAdsNativePlugin.FillRewarded();
		Press(OpenInAppStore(), "BtnFreeCoins");

		Engine.RunFor(9.5f);
		Assert.Equal(ConstGUI.inapStore, GUIManager.instance.currentGUIId);
		Engine.RunFor(1f);

		Top<GUIPopupsGenerics>(ConstGUI.popupGeneric);
		Assert.Equal(0, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));
	}

	// ------------------------------------------------------------------ J34 cross-promotion

	const string StoreOne = "https://play.google.com/store/apps/details?id=com.example.one&hl=en";

	/// <summary>
	/// Cross-promotion from remote config, its servers on this machine: the load screen's splash shows the two games
	/// remote config names, a click opens the second one's store page and reports it; the main menu shows the
	/// interstitial whose image arrived (the one whose image is missing drops out), portrait on a portrait screen;
	/// install opens its store page and reports the click with the experiment.
	/// </summary>
	[Fact]
	public void J34_CrossPromotion()
	{
		using var server = new ImageServer();
		var interstitials = new JObject
		{
			["insterstitials"] = new JArray(
				new JObject { ["url"] = StoreOne, ["imageUrl"] = server.Url + "/300x500.png" },
				new JObject { ["url"] = "https://play.google.com/store/apps/details?id=com.example.two", ["imageUrl"] = server.Url + "/gone.png" })
		};
		RemoteSettings(new JObject
		{
			["crosspromotion_insterstitial_list"] = interstitials.ToString(Newtonsoft.Json.Formatting.None),
			["cross_promo_event_url"] = server.Url + "/event", ["cross_promo_exp"] = 2, ["firebaseAnalyticsEnabled"] = 1,
			["double_crosspromotion_active"] = true, ["games_in_double_ad"] = "COW;CAR",
		}.ToString());

		Program.RegisterScenes();
		Engine.LoadSceneNow(0);
		Assert.True(RunUntilAnswered(() => Object.FindObjectOfType<DoubleView>() != null, 2000));
		var splash = Object.FindObjectOfType<DoubleView>();
		Engine.Frame();
		Assert.Equal(2, splash.transform.Find("Position1").GetComponentsInChildren<Button>().Length + splash.transform.Find("Position2").GetComponentsInChildren<Button>().Length);
		splash.transform.Find("Position2").GetComponentInChildren<Button>().onClick.Invoke();
		Assert.Equal("https://play.google.com/store/apps/details?id=com.example.car", Engine.OpenedUrls.Last());
		Assert.Equal("Game CAR", FirebaseAnalytics.LoggedEvents.Single(e => e.Name == "bx_splash_clicked").Parameters["game_clicked"]);
		Assert.True(RunUntilAnswered(() => server.Requests.Any(r => r.StartsWith("/event"))));
		Assert.EndsWith("&type=LoadScreen", server.Requests.Last(r => r.StartsWith("/event")));

		Assert.True(RunUntilAnswered(Program.MainMenuOnStack, 2000));
		Engine.Frames(3);
		var view = Assert.IsType<InterstitialCPView>(Object.FindObjectOfType<ACPView>());
		var panel = view.transform.Find("SmallVertical/Vertical");
		Assert.True(panel.gameObject.activeInHierarchy);
		Assert.False(view.transform.Find("SmallHorizontal").gameObject.activeSelf);
		Press(panel, "InstallButton");
		Assert.Equal(StoreOne, Engine.OpenedUrls.Last());
		Assert.False(CrossPromotionManager.Instance.ExistAdsShown());
		Assert.True(RunUntilAnswered(() => server.Requests.Count(r => r.StartsWith("/event")) == 2));
		string clicked = server.Requests.Last(r => r.StartsWith("/event"));
		Assert.Contains("/event?originpkg=" + Application.identifier + "&destpkg=com.example.one&icon=300x500.png&crossmode=0&", clicked);
		Assert.Contains("&exp=2&", clicked);
		Assert.EndsWith("&type=is", clicked);
		AssertNoExceptions();
	}

	/// <summary>A splash whose first named game is unknown shows the other one, and a click on it opens that game's store page.</summary>
	[Fact]
	public void A_splash_naming_an_unknown_game_first_opens_the_known_ones_store_page()
	{
		RemoteSettings("{\"double_crosspromotion_active\": true, \"games_in_double_ad\": \"NEW;CAR\"}");
		Program.RegisterScenes();
		Engine.LoadSceneNow(0);
		Assert.True(RunUntilAnswered(() => Object.FindObjectOfType<DoubleView>() != null, 2000));
		Engine.Frame();
		Object.FindObjectOfType<DoubleView>().transform.Find("Position2").GetComponentInChildren<Button>().onClick.Invoke();
		Assert.Equal("https://play.google.com/store/apps/details?id=com.example.car", Engine.OpenedUrls.LastOrDefault());
		AssertNoExceptions();
	}

	// ------------------------------------------------------------------ J35 analytics

	static string Analytics(int firebase, int custom, int screens) =>
		"\"bxAnalyticsEnabled\": 1, \"firebaseAnalyticsEnabled\": " + firebase + ", \"bx_custom_events_enabled\": " + custom + ", \"bxScreenEventsEnabled\": " + screens;

	static List<string> EventNames() => FirebaseAnalytics.LoggedEvents.Select(e => e.Name).ToList();

	/// <summary>
	/// The start: Crashlytics on, the start and menu events, the screens entered, the remote experiment kept as a custom
	/// dimension; a hoverboard bought with coins reports the item and price paid to the native analytics and the coins
	/// spent to Firebase.
	/// </summary>
	[Fact]
	public void J35_Analytics()
	{
		RemoteSettings("{" + Analytics(1, 1, 1) + ", \"experiment_id\": \"B\"}");
		Crashlytics.IsCrashlyticsCollectionEnabled = false;

		HomeScenes.StartToMainMenu();

		Assert.True(Crashlytics.IsCrashlyticsCollectionEnabled);
		Assert.Contains("App_started", EventNames());
		Assert.Contains("main_menu", EventNames());
		Assert.Equal(new[] { "SaveEnterScreen(Loading)", "SaveEnterScreen(MainMenu)" }, BxAdsNativePlugin.Calls.Where(c => c.StartsWith("SaveEnterScreen")));
		Assert.Equal("MainMenu", AnalyticsEventSender.Instance.lastScreen);
		Assert.Equal("B", FilePlayerPrefs.GetString("Analytics_CD_Dim_3", ""));

		BuyCoinPack();
		BuyHoverboard();
		Assert.Contains("SaveItemBuy(csmBoard,1,450)", BxAdsNativePlugin.Calls);
		var spent = FirebaseAnalytics.LoggedEvents.Single(e => e.Name == FirebaseAnalytics.EventSpendVirtualCurrency);
		Assert.Equal(("csmBoard", "virtualCoin"), ((string)spent.Parameters["item_name"], (string)spent.Parameters["virtual_currency_name"]));
		AssertNoExceptions();
	}

	/// <summary>Remote switches decide which analytics are sent: Firebase's, and the native screen events (custom events and screens both on).</summary>
	[Theory]
	[InlineData(0, 1, 1, false, true)]
	[InlineData(1, 0, 1, true, false)]
	[InlineData(1, 1, 0, true, false)]
	public void Remote_switches_decide_which_analytics_are_sent(int firebase, int custom, int screens, bool firebaseSent, bool screenSent)
	{
		RemoteSettings("{" + Analytics(firebase, custom, screens) + "}");

		HomeScenes.StartToMainMenu();

		Assert.Equal(firebaseSent, FirebaseAnalytics.CollectionEnabled);
		Assert.Equal(firebaseSent, EventNames().Contains("App_started"));
		Assert.Equal(screenSent, BxAdsNativePlugin.Calls.Contains("SaveEnterScreen(MainMenu)"));
	}

	// ------------------------------------------------------------------ J36 Google Play Games

	const string CloudSlot = "Bus_Rush_Save_State";

	/// <summary>
	/// Signed in by the load on a first launch: a first endless run's record goes to the leaderboard; back home, the
	/// first purchase with coins unlocks the achievement; the settings screen shows the player signed in, its achievements
	/// and leaderboard buttons open the platform's screens. The player saves to the cloud from the settings; on a later
	/// launch, after the progress changed, the cloud load (the platform's picker, the slot picked, confirmed) brings the
	/// saved progress back, the play count with it, and the next launch keeps it. A cloud save that cannot be read is
	/// refused and leaves the progress as it is.
	/// </summary>
	[Fact]
	public void J36_PlayGames()
	{
		PlayGamesStandIn.SignInSucceeds = true;
		var achievement = PlayGamesStandIn.DefineAchievement("achievement_buy_any_product");
		FilePlayerPrefs.SetString("nickname", "Rider");
		GiftClaimedToday();
		var rules = RunInput.StartEndlessRun();
		Assert.True(SocialManager.Instance.authenticated);
		LoseRun(rules);
		float highScore = FilePlayerPrefs.GetFloat("HighScore", 0f);
		Assert.Equal(new KeyValuePair<string, long>("YOUR_LEADERBOARD_ID", (long)highScore), Assert.Single(PlayGamesStandIn.Scores));
		ScreenInput.Press("BtnHome");
		Assert.True(Engine.RunUntil(Program.MainMenuOnStack, 10f));
		Engine.Frames(3);

		var unlocked = new List<Achievement>();
		Messenger.AddListener<Achievement>((uint)BusEvent.SocialEvents.achievementUnlock, unlocked.Add);
		BuyCoinPack();
		BuyHoverboard();
		Assert.True(achievement.completed);
		Assert.Equal("buy_any_product", Assert.Single(unlocked).achievementID);

		HomeScenes.Press("BtnConfig");
		var config = Top<GUIConfig>(ConstGUI.config);
		Assert.Equal("SignedIn", config.transform.Find("PanelAndroid/BtnGoogle").GetComponent<Image>().sprite.name);
		Press(config, "BtnAchievements");
		Press(config, "BtnLeaderboard");
		Assert.Equal(new[] { "achievements", "leaderboard:YOUR_LEADERBOARD_ID" }, PlayGamesStandIn.ShownUIs);

		Press(config, "BtnSaveCloud");
		Assert.Equal("Save to the cloud", Text(GUIManager.instance.currentGUI.transform.Find("NoYesWithTitle"), "Title"));
		Press("NoYesWithTitle/BtnYes");
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI.transform.Find("AcceptNoTitle").gameObject.activeSelf, 1f));
		Engine.Frames(2);
		Assert.Equal("Game saved.", Text(GUIManager.instance.currentGUI.transform.Find("AcceptNoTitle"), "Description"));
		Press("AcceptNoTitle/BtnAccept");
		Press(config, "BtnClose");
		float coins = BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin);

		// A later launch, the player's progress changed since (a hoverboard bought); the platform kept the cloud save.
		var cloud = PlayGamesStandIn.SavedGames[CloudSlot];
		BuyHoverboard();
		Relaunch();
		PlayGamesStandIn.SavedGames[CloudSlot] = cloud;
		PlayGamesStandIn.SignInSucceeds = true;
		Assert.Equal(coins - 450, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));

		HomeScenes.Press("BtnConfig");
		config = Top<GUIConfig>(ConstGUI.config);
		Press(config, "BtnLoadCloud");
		Assert.Equal(ConstGUI.config, GUIManager.instance.currentGUIId);
		PlayGamesStandIn.PickSavedGame = CloudSlot;
		Press(config, "BtnLoadCloud");
		Engine.Frames(2);
		Press("NoYesWithTitle/BtnYes");
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI.transform.Find("AcceptNoTitle").gameObject.activeSelf, 1f));

		Assert.Equal("Rider", FilePlayerPrefs.GetString("nickname", ""));
		Assert.Equal(highScore, FilePlayerPrefs.GetFloat("HighScore", 0f));
		Assert.Equal(coins, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));
		Assert.Equal(1, Configuration.playCount);
		Relaunch();
		Assert.Equal(1, Configuration.playCount);

		PlayGamesStandIn.SavedGames[CloudSlot] = new GooglePlayGames.BasicApi.SavedGame.SavedGameSlot { Data = System.Text.Encoding.UTF8.GetBytes("{\"store\":\"") };
		PlayGamesStandIn.SignInSucceeds = true;
		HomeScenes.Press("BtnConfig");
		PlayGamesStandIn.PickSavedGame = CloudSlot;
		Press(Top<GUIConfig>(ConstGUI.config), "BtnLoadCloud");
		Engine.Frames(2);
		Press("NoYesWithTitle/BtnYes");
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI.transform.Find("AcceptNoTitle").gameObject.activeSelf, 1f));
		Engine.Frames(2);
		Assert.Equal("The game could not be loaded.", Text(GUIManager.instance.currentGUI.transform.Find("AcceptNoTitle"), "Description"));
		Assert.Equal("Rider", FilePlayerPrefs.GetString("nickname", ""));
		Assert.Equal(highScore, FilePlayerPrefs.GetFloat("HighScore", 0f));
		AssertNoExceptions();
	}

	// ------------------------------------------------------------------ J37 Facebook

	/// <summary>
	/// Facebook is not offered: Main's Facebook manager initialises the SDK and counts the session, but switches Facebook
	/// off whatever remote config says. The game over's share button asks for a login, which is refused even where the
	/// SDK would let the player in; back home no Facebook popup comes; the settings screen has no Facebook button.
	/// </summary>
	[Fact]
	public void J37_Facebook()
	{
		RemoteSettings("{\"facebook_active\": 1, \"facebook_popup_mainmenu_sessions\": 1}");
		FacebookStandIn.LoginSucceeds = true;
		FilePlayerPrefs.SetInt("FacebookSessionCount", 4);
		GiftClaimedToday();
		var rules = RunInput.StartEndlessRun();
		Assert.True(FB.IsInitialized);
		Assert.False(BusFacebookManager.isFacebookActive);
		Assert.Equal(5, FilePlayerPrefs.GetInt("FacebookSessionCount", 0));

		LoseRun(rules);
		ScreenInput.Press("BtnShare");
		Engine.Frames(3);
		Assert.False(FB.IsLoggedIn);
		Assert.Equal(ConstGUI.gameoverEndless, GUIManager.instance.currentGUIId);

		ScreenInput.Press("BtnHome");
		Assert.True(Engine.RunUntil(Program.MainMenuOnStack, 10f));
		Engine.Frames(3);
		Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());
		HomeScenes.Press("BtnConfig");
		Assert.False(Top<GUIConfig>(ConstGUI.config).transform.Find("BtnFacebook").gameObject.activeSelf);
		AssertNoExceptions();
	}

	// ------------------------------------------------------------------ J38 screenshot sharing

	/// <summary>
	/// An endless run's game over: the screenshot button opens the share screen on its endless stage (the runner on the
	/// stage's pivot, the stage camera rendering to the screen), the board button puts the board under the runner; share
	/// takes the picture at the camera's next render, writes it as a PNG and shows it in the picture popup (no Facebook
	/// button); its share hands the file to the native share sheet with the run's distance, and coming back from the
	/// sheet returns to the game over.
	/// </summary>
	[Fact]
	public void J38_ScreenshotSharing()
	{
		RemoteSettings("{\"firebaseAnalyticsEnabled\": 1}");
		GiftClaimedToday();
		var rules = RunInput.StartEndlessRun();
		LoseRun(rules);
		int distance = (int)rules.character.currentDistance;

		ScreenInput.Press("BtnShareScreen");
		var share = Top<GUI_ShareScreen>(ConstGUI.shareScreenshot);
		Assert.Equal("ShareEndless", ShownPanel(share));
		var stage = Object.FindObjectOfType<CameraShare>();
		var runner = stage.transform.parent.Find("Pivot").GetComponentInChildren<BusRushCharacter>();
		Assert.Equal(LayerMask.NameToLayer("UI3D"), runner.gameObject.layer);
		Assert.Same(stage.CameraRender.targetTexture, share.transform.Find("ShareEndless/Render").GetComponent<RawImage>().texture);
		Assert.True(BxAdsNativePlugin.InGame);
		Assert.Null(stage.transform.parent.GetComponentInChildren<Board>());
		Press(share, "BtnBoard");
		Assert.Equal(BusInventory.Instance.selectedBoard, stage.transform.parent.GetComponentInChildren<Board>().boardType);

		Press(share, "BtnShare");
		Assert.Equal(ConstGUI.shareScreenshot, GUIManager.instance.currentGUIId);
		// The engine renders the stage's camera (the stand-in draws nothing on its own).
		stage.CameraRender.Render();
		var popup = Top<GUI_imageSave>(ConstGUI.shareImage);
		string path = System.IO.Path.Combine(Application.persistentDataPath, "Screenshot.png");
		var png = System.IO.File.ReadAllBytes(path);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
		Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
		Assert.False(popup.transform.Find("BtnFacebookShare").gameObject.activeSelf);

		Press(popup, "BtnShare");
		var shared = Assert.Single(NativeShare.Shared);
		Assert.Equal((path, "image/png"), (shared.FilePath, shared.MimeType));
		Assert.Contains(distance.ToString(), shared.Body);
		Assert.Equal(0L, FirebaseAnalytics.LoggedEvents.Single(e => e.Name == "share").Parameters["mode"]);

		Engine.ApplicationPause(true);
		Engine.ApplicationPause(false);
		Top<GUIGameOverEndless>(ConstGUI.gameoverEndless);
		AssertNoExceptions();
	}

	// ------------------------------------------------------------------ J39 menu experiments

	static string[] Order(Transform parent) => Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).name).ToArray();

	/// <summary>The main menu's mode buttons in the server's order (kept for later), the modes switched by remote config.</summary>
	[Fact]
	public void J39_MenuExperiments()
	{
		RemoteSettings("{\"order_button_menu\": \"Multiplayer;Snake;Levels;Endless\", \"multiplayer_enabled\": true, \"endless_enabled\": 0}");

		HomeScenes.StartToMainMenu();

		var modes = Object.FindObjectOfType<GUIMainMenuButtonsTest>().transform;
		Assert.Equal(new[] { "BtnModeMultiplayer", "BtnMiniGameSnake", "BtnModeLevels", "BtnModeEndless" }, Order(modes));
		Assert.Equal(new[] { true, true, true, false }, Enumerable.Range(0, 4).Select(i => modes.GetChild(i).gameObject.activeSelf));
		Assert.Equal("Multiplayer;Snake;Levels;Endless", FilePlayerPrefs.GetString("order_button_menu", ""));
		AssertNoExceptions();
	}

	/// <summary>A server order that names a button the menu lacks still switches the modes by remote config.</summary>
	[Fact]
	public void A_server_order_naming_an_unknown_button_still_switches_the_modes()
	{
		RemoteSettings("{\"order_button_menu\": \"Multiplayer;Tournament;Snake;Levels;Endless\", \"endless_enabled\": 0}");

		HomeScenes.StartToMainMenu();

		Assert.False(HomeScenes.MenuButton("BtnModeEndless").gameObject.activeSelf);
		AssertNoExceptions();
	}

	/// <summary>Without a server order the menu keeps the saved order, or saves a random one; multiplayer stays off by default.</summary>
	[Theory]
	[InlineData("Levels;Snake;Endless;Multiplayer")]
	[InlineData(null)]
	public void Without_a_server_order_the_menu_keeps_the_saved_order_or_saves_a_random_one(string saved)
	{
		if (saved != null) FilePlayerPrefs.SetString("order_button_menu", saved);

		HomeScenes.StartToMainMenu();

		var modes = Object.FindObjectOfType<GUIMainMenuButtonsTest>().transform;
		var kept = FilePlayerPrefs.GetString("order_button_menu", "").Split(';');
		var order = Order(modes);
		if (saved != null) Assert.Equal(saved.Split(';'), kept);
		else Assert.Equal(new[] { "Endless", "Levels", "Multiplayer", "Snake" }, kept.Select(n => n.Replace("BtnMode", "").Replace("BtnMiniGame", "")).OrderBy(n => n));
		Assert.All(Enumerable.Range(0, order.Length), i => Assert.Contains(kept[i], order[i]));
		Assert.False(modes.Find("BtnModeMultiplayer").gameObject.activeSelf);
	}
}
