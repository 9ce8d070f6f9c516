using System.Collections.Generic;
using System.Linq;
using AlbeTix;
using AlbeTix.CrossPromotion;
using BR.Facebook;
using BR.GPGS;
using BR.Store;
using Bus.Achievement;
using GooglePlayGames;
using Bridadex;
using Firebase.Analytics;
using Facebook.Unity;
using Firebase.Crashlytics;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UI;
using Xunit;

public class ServicesTests : GameTest
{
	public override void Dispose()
	{
		base.Dispose();
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	// ------------------------------------------------------------------ J33 ads

	[Fact]
	public void J33_Ads()
	{
		var ads = ServicesScenes.BootAds();

		// End of a run: the game-over screens ask for the interstitial and go on when the native side says it closed.
		int closed = 0;
		ads.OnLose(() => closed++);
		Assert.Equal(new[] { "OnWin" }, BxAdsNativePlugin.Calls);
		Assert.Equal(0, closed);
		Engine.Frame();
		Assert.Equal(1, closed);

		// Rewarded: nothing to show until an ad is filled; the result comes back through the native "receive" message.
		Assert.False(ads.IsRewardedAdAvailableToShow());
		BxAdsNativePlugin.FillRewarded();
		Assert.True(ads.IsRewardedAdAvailableToShow());
		var results = new List<bool>();
		ads.ShowRewardedAd(watched => results.Add(watched));
		Engine.RunFor(1f);
		Assert.Empty(results);
		Assert.False(ads.IsRewardedAdAvailableToShow());
		BxAdsNativePlugin.CompleteRewardedAd(watched: true);
		Engine.Frame();
		Assert.Equal(new[] { true }, results);

		// Banner: shown, placed, hidden; the position is what the native side keeps.
		ads.ShowBanner();
		ads.SetBannerPosition(BxBanner.TOP_CENTER);
		Assert.Equal(BxBanner.TOP_CENTER, ads.GetBannerPosition());
		ads.HideBanner();
		Assert.Equal(new[] { "showBanner", "hideBanner" }, BxAdsNativePlugin.Calls.Where(c => c.EndsWith("Banner")));

		// Load and exit ads.
		int loaded = 0, exited = 0;
		ads.OnLoaded(() => loaded++);
		Engine.Frame();
		ads.OnApplicationExit(() => exited++);
		Engine.Frame();
		Assert.Equal((1, 1), (loaded, exited));
		Assert.Equal(new[] { "OnLoaded", "OnApplicationExit" }, BxAdsNativePlugin.Calls.TakeLast(2));

		// Consent: asked of the native side; revoking it takes back the accepted consent.
		BxAdsNativePlugin.ConsentRequired = true;
		BxAdsNativePlugin.ConsentAccepted = true;
		Assert.True(ads.shouldConsent());
		Assert.True(ads.isConsentAccepted());
		ads.RevokeConsent();
		Assert.False(ads.isConsentAccepted());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void A_rewarded_ad_pays_only_when_the_native_side_reports_it_watched(bool watched)
	{
		var ads = ServicesScenes.BootAds();
		BxAdsNativePlugin.FillRewarded();
		var results = new List<bool>();
		ads.ShowRewardedAd(result => results.Add(result));

		BxAdsNativePlugin.CompleteRewardedAd(watched);
		Engine.RunFor(12f);

		Assert.Equal(new[] { watched }, results);
	}

	[Fact]
	public void An_unfilled_rewarded_ad_answers_once_that_nothing_was_watched()
	{
		var ads = ServicesScenes.BootAds();
		var results = new List<bool>();
		ads.ShowRewardedAd(result => results.Add(result));

		// Past the forced-callback time too: the native answer already settled it.
		Engine.RunFor(12f);

		Assert.Equal(new[] { false }, results);
	}

	[Theory]
	[InlineData(null, 9.5f, new bool[0])]
	[InlineData(null, 10.5f, new[] { false })]
	[InlineData(0, 30f, new bool[0])]
	public void A_rewarded_ad_the_native_side_never_ends_is_closed_unpaid_after_the_forced_callback_time(int? remoteSwitch, float seconds, bool[] expected)
	{
		if (remoteSwitch.HasValue) RemoteSettings("{\"show_feedback_load_ad\": " + remoteSwitch + "}");
		var ads = ServicesScenes.BootAds();
		BxAdsNativePlugin.FillRewarded();
		var results = new List<bool>();
		ads.ShowRewardedAd(result => results.Add(result));

		Engine.RunFor(seconds);

		Assert.Equal(expected, results);
	}

	[Fact]
	public void Back_from_a_rewarded_ad_without_a_native_answer_pays_after_a_second()
	{
		var ads = ServicesScenes.BootAds();
		BxAdsNativePlugin.FillRewarded();
		var results = new List<bool>();
		ads.ShowRewardedAd(result => results.Add(result));

		Engine.ApplicationFocus(false);
		Engine.RunFor(20f);
		Assert.Empty(results);
		Engine.ApplicationFocus(true);
		Engine.RunFor(1.1f);

		Assert.Equal(new[] { true }, results);
	}

	[Fact]
	public void With_a_zero_ad_frequency_the_run_end_goes_on_without_asking_the_native_side()
	{
		var ads = ServicesScenes.BootAds();
		ads.SetAdFrecuency(0f);
		int closed = 0;

		ads.OnLose(() => closed++);

		Assert.Equal(1, closed);
		Assert.Empty(BxAdsNativePlugin.Calls);
	}

	// ------------------------------------------------------------------ J34 cross-promotion

	const string StoreOne = "https://play.google.com/store/apps/details?id=com.example.one&hl=en";

	[Fact]
	public void J34_CrossPromotion()
	{
		using var server = new ServicesScenes.ImageServer();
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
			["games_in_double_ad"] = "COW;CAR",
		}.ToString());
		ServicesScenes.BootRemoteConfigs();
		var manager = ServicesScenes.BuildCrossPromotion();

		// The proxy hands over the remote ads; the one whose image is missing drops out.
		Assert.True(ServicesScenes.RunUntilAnswered(() => manager.proxy != null && manager.proxy.GetCrossPromotionAds().Count == 1 && WebRequestStandIn.InFlight == 0));
		var view = manager.InstantiateAd();
		Assert.IsType<InterstitialCPView>(view);
		Assert.Null(manager.InstantiateAd());
		Engine.Frame();

		// A portrait image on a portrait screen: the portrait panel of the portrait layout; install opens the store.
		var panel = view.transform.Find("SmallVertical/Vertical");
		Assert.True(panel.gameObject.activeInHierarchy);
		Assert.False(view.transform.Find("SmallHorizontal").gameObject.activeSelf);
		panel.Find("InstallButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { StoreOne }, Engine.OpenedUrls);
		Engine.Frame();
		Assert.False(manager.ExistAdsShown());
		Assert.True(ServicesScenes.RunUntilAnswered(() => server.Requests.Any(r => r.StartsWith("/event"))));
		Assert.Contains("/event?originpkg=" + Application.identifier + "&destpkg=com.example.one&icon=300x500.png&crossmode=0&", server.Requests.Last());
		Assert.Contains("&exp=2&", server.Requests.Last());
		Assert.EndsWith("&type=is", server.Requests.Last());

		// The load-screen splash: the two games remote config names; a click opens the second one and closes it.
		var splash = (DoubleView)manager.InstantiateAd(AdType.LoadScreen);
		bool closed = false;
		splash.onClose += () => closed = true;
		Engine.Frame();
		Assert.Equal(2, splash.GetComponentsInChildren<Button>().Length);
		splash.transform.Find("Position2").GetComponentInChildren<Button>().onClick.Invoke();
		Assert.Equal("https://play.google.com/store/apps/details?id=com.example.car", Engine.OpenedUrls.Last());
		Assert.True(closed);
		var clicked = FirebaseAnalytics.LoggedEvents.Single(e => e.Name == "bx_splash_clicked");
		Assert.Equal("Game CAR", clicked.Parameters["game_clicked"]);
		Assert.True(ServicesScenes.RunUntilAnswered(() => server.Requests.Count(r => r.StartsWith("/event")) == 2));
		Assert.EndsWith("&type=LoadScreen", server.Requests.Last());
	}

	[Theory]
	[InlineData(1, "2#https://a.example/one#http://img.example/one.png#https://a.example/two#http://img.example/two.png#", true)]
	[InlineData(0, "2#https://a.example/one#http://img.example/one.png#https://a.example/two#http://img.example/two.png#", false)]
	[InlineData(1, "3#https://a.example/one#http://img.example/one.png#", false)]
	public void The_starter_hands_the_remote_bubble_ads_to_the_manager_when_enabled(int enabled, string line, bool initialized)
	{
		RemoteSettings(new JObject { ["cross_promotion_enabled"] = enabled, ["crosspromotion"] = line }.ToString());
		ServicesScenes.BootAds();
		var manager = Engine.Build(() =>
		{
			var go = new GameObject("CrossPromotion");
			var m = go.AddComponent<CrossPromotionManager>();
			Engine.SetField(go.AddComponent<CrossPromotionStarter>(), "m_crossPromotionManager", m);
			return m;
		});

		Engine.Frame();

		Assert.Equal(initialized, manager.IsInitialized);
	}

	// ------------------------------------------------------------------ J35 analytics

	static string Analytics(int firebase, int custom, int screens) =>
		"\"bxAnalyticsEnabled\": 1, \"firebaseAnalyticsEnabled\": " + firebase + ", \"bx_custom_events_enabled\": " + custom + ", \"bxScreenEventsEnabled\": " + screens;

	static List<string> EventNames() => FirebaseAnalytics.LoggedEvents.Select(e => e.Name).ToList();

	[Fact]
	public void J35_Analytics()
	{
		RemoteSettings("{" + Analytics(1, 1, 1) + ", \"experiment_id\": \"B\"}");
		Crashlytics.IsCrashlyticsCollectionEnabled = false;

		ServicesScenes.BootToMainMenu();

		Assert.True(Crashlytics.IsCrashlyticsCollectionEnabled);
		Assert.Contains("App_started", EventNames());
		Assert.Contains("main_menu", EventNames());
		Assert.Equal(new[] { "SaveEnterScreen(Loading)", "SaveEnterScreen(MainMenu)" }, BxAdsNativePlugin.Calls.Where(c => c.StartsWith("SaveEnterScreen")));
		Assert.Equal("MainMenu", AnalyticsEventSender.Instance.lastScreen);
		Assert.Equal("B", FilePlayerPrefs.GetString("Analytics_CD_Dim_3", ""));

		// A board bought with coins (at the remote price multiplier): the item and price paid to the native analytics,
		// the coins spent to Firebase.
		var inventory = BusInventory.Instance;
		float price = inventory.GetBoardProduct(BoardType.Tiki).GetPrice(CurrencyType.virtualCoin);
		inventory.AddCurrencyStock(CurrencyType.virtualCoin, price);
		bool bought = false;
		inventory.BuyBoard(BoardType.Tiki, CurrencyType.virtualCoin, (transaction, success) => bought = success);
		Assert.True(bought);
		Assert.Contains("SaveItemBuy(brdTiki,1," + price + ")", BxAdsNativePlugin.Calls);
		var spent = FirebaseAnalytics.LoggedEvents.Single(e => e.Name == FirebaseAnalytics.EventSpendVirtualCurrency);
		Assert.Equal(("brdTiki", "virtualCoin"), ((string)spent.Parameters["item_name"], (string)spent.Parameters["virtual_currency_name"]));

		// A gift of premium coins names the amount given.
		inventory.AddCurrencyStock(CurrencyType.premiumCoin, 5);
		inventory.GiveCurrency(CurrencyType.premiumCoin, 20);
		var gift = FirebaseAnalytics.LoggedEvents.Last(e => e.Name == FirebaseAnalytics.EventSelectContent);
		Assert.Equal(("Gifts", "premiumCoin_20"), ((string)gift.Parameters["content_type"], (string)gift.Parameters["item_id"]));
	}

	[Theory]
	[InlineData(1, 1, 1, true, true)]
	[InlineData(0, 1, 1, false, true)]
	[InlineData(1, 0, 1, true, false)]
	[InlineData(1, 1, 0, true, false)]
	public void Remote_switches_decide_which_analytics_are_sent(int firebase, int custom, int screens, bool firebaseSent, bool screenSent)
	{
		RemoteSettings("{" + Analytics(firebase, custom, screens) + "}");

		ServicesScenes.BuildAnalytics();

		Assert.Equal(firebaseSent, FirebaseAnalytics.CollectionEnabled);
		Assert.Equal(firebaseSent, EventNames().Contains("App_started"));
		Assert.Equal(screenSent, BxAdsNativePlugin.Calls.Contains("SaveEnterScreen(Loading)"));
	}

	[Fact]
	public void A_game_opened_by_a_notification_is_counted_once_per_notification()
	{
		RemoteSettings("{" + Analytics(1, 1, 1) + "}");
		ServicesScenes.BuildAnalytics();

		foreach (var id in new[] { "n1", "n1", "", "n2" })
			Messenger.Broadcast((uint)BusEvent.NotificationEvents.AccessByNotification, id);

		Assert.Equal(2, EventNames().Count(n => n == "gameopened_by_notification"));
	}

	// ------------------------------------------------------------------ J36 Google Play Games

	[Fact]
	public void J36_PlayGames()
	{
		var social = ServicesScenes.BuildPlayGames("CgkIachievement_buy");
		var achievement = PlayGamesStandIn.DefineAchievement("CgkIachievement_buy");
		var inventory = BusInventory.Instance;

		// First launch: sign-in is tried and fails; the next launch does not ask again.
		var answers = new List<bool>();
		social.FirstAuthenticate(answers.Add);
		Engine.Frame();
		social.FirstAuthenticate(answers.Add);
		Assert.Equal(new[] { false, false }, answers);
		Assert.False(social.authenticated);

		// Signed in on request: the achievement starts listening and unlocks with the first purchase with coins.
		PlayGamesStandIn.SignInSucceeds = true;
		social.Authenticate(answers.Add);
		Engine.Frames(3);
		Assert.True(social.authenticated);
		Assert.Equal(PlayGamesStandIn.PlayerName, social.localUserName);
		var unlocked = new List<Achievement>();
		Messenger.AddListener<Achievement>((uint)BusEvent.SocialEvents.achievementUnlock, unlocked.Add);
		inventory.AddCurrencyStock(CurrencyType.virtualCoin, inventory.GetBoardProduct(BoardType.Tiki).GetPrice(CurrencyType.virtualCoin));
		inventory.BuyBoard(BoardType.Tiki, CurrencyType.virtualCoin, null);
		Engine.Frames(3);
		Assert.True(achievement.completed);
		Assert.Equal("buy_any_product", Assert.Single(unlocked).achievementID);

		// An endless run that beats the high score reports it to the leaderboard.
		Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameStart);
		Messenger.Broadcast((uint)BusEvent.CharacterEvents.DistanceUpdated, 1234.6f);
		Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameOver);
		Engine.Frame();
		Assert.Equal(1234L, Assert.Single(PlayGamesStandIn.Scores).Value);

		// Cloud save, then load: the inventory and the progress come back; what was only local is gone.
		inventory.SetCurrencyStock(CurrencyType.virtualCoin, 777);
		FilePlayerPrefs.SetString("nickname", "Rider");
		FilePlayerPrefs.SetInt("FacebookLogin", 1);
		FilePlayerPrefs.SetFloat("LevelData_A001_Progress", 2f);
		var cloud = new List<string>();
		Messenger.AddListener<bool>((uint)BusEvent.CloudEvents.SaveOnCloud, ok => cloud.Add("save " + ok));
		Messenger.AddListener<bool>((uint)BusEvent.CloudEvents.LoadFromCloud, ok => cloud.Add("load " + ok));
		social.SaveOnCloud();
		Engine.Frames(3);
		inventory.SetCurrencyStock(CurrencyType.virtualCoin, 5);
		FilePlayerPrefs.SetString("nickname", "Someone");
		FilePlayerPrefs.SetInt("rateApp", 1);
		social.LoadFromCloud();
		Engine.Frames(3);

		Assert.Equal(new[] { "save True", "load True" }, cloud);
		Assert.Equal(777, inventory.GetCurrencyStock(CurrencyType.virtualCoin));
		Assert.True(inventory.GetBoardProduct(BoardType.Tiki).IsBought());
		Assert.Equal(("Rider", 1, 2f, 1234.6f), (FilePlayerPrefs.GetString("nickname", ""), FilePlayerPrefs.GetInt("FacebookLogin", 0),
			FilePlayerPrefs.GetFloat("LevelData_A001_Progress", 0f), FilePlayerPrefs.GetFloat("HighScore", 0f)));
		Assert.False(FilePlayerPrefs.HasKey("rateApp"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void A_launch_signs_in_on_its_own_only_after_a_successful_sign_in(bool firstSucceeds)
	{
		var social = ServicesScenes.BuildPlayGames("CgkIachievement_buy");
		PlayGamesStandIn.SignInSucceeds = firstSucceeds;
		var answers = new List<bool>();
		social.FirstAuthenticate(answers.Add);
		Engine.Frame();

		PlayGamesStandIn.SignInSucceeds = true;
		social.FirstAuthenticate(answers.Add);
		Engine.Frame();

		Assert.Equal(new[] { firstSucceeds, firstSucceeds }, answers);
	}

	[Fact]
	public void Loading_an_empty_cloud_save_keeps_the_local_progress()
	{
		var social = ServicesScenes.BuildPlayGames("CgkIachievement_buy");
		PlayGamesStandIn.SignInSucceeds = true;
		social.Authenticate(ok => { });
		Engine.Frame();
		BusInventory.Instance.SetCurrencyStock(CurrencyType.virtualCoin, 321);
		FilePlayerPrefs.SetString("nickname", "Rider");
		var loaded = new List<bool>();
		Messenger.AddListener<bool>((uint)BusEvent.CloudEvents.LoadFromCloud, loaded.Add);

		social.LoadFromCloud();
		Engine.Frames(3);

		Assert.Equal(new[] { false }, loaded);
		Assert.Equal(321, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));
		Assert.Equal("Rider", FilePlayerPrefs.GetString("nickname", ""));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void The_sign_in_component_shares_the_platform_sign_in(bool accepted)
	{
		var social = ServicesScenes.BuildPlayGames("CgkIachievement_buy");
		var auth = Engine.Build(() => new GameObject("Authentication").AddComponent<GPGSAuthentication>());
		PlayGamesStandIn.SignInSucceeds = accepted;
		var answers = new List<bool>();

		auth.Authenticate(answers.Add);
		Engine.Frame();

		Assert.Equal(new[] { accepted }, answers);
		Assert.Equal((accepted, accepted), (auth.authenticated, social.authenticated));
		auth.Signout();
		Assert.False(social.authenticated);
	}

	// ------------------------------------------------------------------ J37 Facebook

	[Fact]
	public void J37_Facebook()
	{
		// The SDK would let the player in; the game's own switch (off from Start) decides.
		FacebookStandIn.LoginSucceeds = true;
		FacebookStandIn.ShareSucceeds = true;
		var facebook = ServicesScenes.BuildFacebook();
		var inventory = BusInventory.Instance;
		float tickets = inventory.GetConsumableProduct(ConsumableType.PrizeTicket).stock;

		Assert.True(FB.IsInitialized);
		Assert.Equal(1, FacebookStandIn.ActivateAppCount);
		Assert.False(BusFacebookManager.isFacebookActive);
		Assert.Equal(1, FilePlayerPrefs.GetInt("FacebookSessionCount", 0));

		// Login (connect screens, store card, settings): refused at once, the SDK is not asked, no first-login gifts.
		var answers = new List<bool>();
		facebook.Login(answers.Add);
		Engine.Frames(2);
		Assert.Equal(new[] { false }, answers);
		Assert.False(FB.IsLoggedIn);
		Assert.False(BusFacebookManager.LoginOnce());
		Assert.Equal(tickets, inventory.GetConsumableProduct(ConsumableType.PrizeTicket).stock);

		// Friends and share need a logged-in player: no friends, no Graph call, nothing shared.
		IList<BusUserData> friends = null;
		facebook.GetUserFriendsData(list => friends = list);
		facebook.Share(new System.Uri("https://play.google.com/store/apps/details?id=com.example.game"), "title", "text", null, ok => answers.Add(ok));
		Engine.Frames(2);
		Assert.Empty(friends);
		Assert.Empty(FacebookStandIn.ApiCalls);
		Assert.Empty(FacebookStandIn.Shares);

		// No Facebook popup on the menu, and the store's Facebook card took itself out of the scroll.
		FilePlayerPrefs.SetInt("FacebookSessionCount", 5);
		Assert.False(BusFacebookManager.IsFacebookPopUpAvailable(1));
		Assert.Null(Object.FindObjectOfType<BR.UI.ButtonStoreFacebook>());
		Assert.Equal(3, GameObject.Find("StoreScroll/Content").transform.childCount);
	}

	// ------------------------------------------------------------------ J38 screenshot sharing

	[Fact]
	public void J38_ScreenshotSharing()
	{
		RemoteSettings("{\"firebaseAnalyticsEnabled\": 1}");
		ServicesScenes.BootToMainMenu();
		ServicesScenes.AddScreens(ServicesScenes.ShareScreenPrefab(), ServicesScenes.ImageSavePrefab());
		var camera = ServicesScenes.BuildPodiumView();

		// The multiplayer game over opens the screenshot screen on its podium panel: the podium camera renders to the screen.
		GUIManager.instance.ShowPopup(ConstGUI.shareScreenshot, "index", ConstGUI.shareScreen.shareMultiplayer);
		Engine.Frames(3);
		var share = Object.FindObjectOfType<GUIShareMultiplayer>();
		Assert.True(camera.enabled);
		Assert.NotNull(camera.targetTexture);
		Assert.Same(camera.targetTexture, share.GetComponentInChildren<RawImage>().texture);
		Assert.True(BxAdsNativePlugin.InGame);

		// Share: the picture is taken at the camera's next render and shown in the picture popup, written as a PNG.
		share.ShareScreenShot();
		Assert.Null(Object.FindObjectOfType<BR.UI.GUI_imageSave>());
		camera.Render();
		Engine.RunFor(1.5f);
		var popup = Object.FindObjectOfType<BR.UI.GUI_imageSave>();
		Assert.Equal(ConstGUI.shareImage, GUIManager.instance.currentGUIId);
		string path = System.IO.Path.Combine(Application.persistentDataPath, "Screenshot.png");
		var png = System.IO.File.ReadAllBytes(path);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
		Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
		Assert.False(popup.transform.Find("FacebookShare").gameObject.activeSelf);

		// The native share sheet gets the file with the multiplayer caption.
		popup.ShareImage();
		Engine.Frames(2);
		var shared = Assert.Single(NativeShare.Shared);
		Assert.Equal((path, "image/png", Language.LanguageSettings.GetString("gui_gameovermultiplayer_sharedescription")), (shared.FilePath, shared.MimeType, shared.Body));
		Assert.Equal(1L, FirebaseAnalytics.LoggedEvents.Single(e => e.Name == "share").Parameters["mode"]);
	}

	// ------------------------------------------------------------------ J39 menu experiments

	[Fact]
	public void J39_MenuExperiments()
	{
		RemoteSettings("{\"order_button_menu\": \"Multiplayer;Snake;Levels;Endless\", \"multiplayer_enabled\": true, \"endless_enabled\": 0}");

		ServicesScenes.BootToMainMenu();

		// The main menu's mode buttons in the server's order, the modes switched by remote config; the order is kept.
		var modes = Object.FindObjectOfType<GUIMainMenuButtonsTest>().transform;
		Assert.Equal(new[] { "BtnModeMultiplayer", "BtnMiniGameSnake", "BtnModeLevels", "BtnModeEndless" }, ServicesScenes.Order(modes));
		Assert.Equal(new[] { true, true, true, false }, Enumerable.Range(0, 4).Select(i => modes.GetChild(i).gameObject.activeSelf));
		Assert.Equal("Multiplayer;Snake;Levels;Endless", FilePlayerPrefs.GetString("order_button_menu", ""));
	}

	[Theory]
	[InlineData("Levels;Snake;Endless;Multiplayer")]
	[InlineData(null)]
	public void Without_a_server_order_the_menu_keeps_the_saved_order_or_saves_a_random_one(string saved)
	{
		if (saved != null) FilePlayerPrefs.SetString("order_button_menu", saved);
		ServicesScenes.BootRemoteConfigs();
		var (row, _) = ServicesScenes.BuildButtonRow<GUIMainMenuButtonsTest>("BtnModeEndless", "BtnModeLevels", "BtnModeMultiplayer", "BtnMiniGameSnake");
		Engine.SetField(row, "m_menuButtons", Enumerable.Range(0, 4).Select(i => row.transform.GetChild(i)).ToArray());

		Engine.Frame();

		var kept = FilePlayerPrefs.GetString("order_button_menu", "").Split(';');
		var order = ServicesScenes.Order(row.transform);
		if (saved != null) Assert.Equal(saved.Split(';'), kept);
		else Assert.Equal(order.OrderBy(n => n), kept.OrderBy(n => n));
		Assert.All(Enumerable.Range(0, order.Length), i => Assert.Contains(kept[i], order[i]));
		Assert.False(row.transform.Find("BtnModeMultiplayer").gameObject.activeSelf);
	}

	[Theory]
	[InlineData(true, new[] { "C", "A", "B" })]
	[InlineData(false, new[] { "A", "B", "C" })]
	public void Random_button_positions_apply_the_saved_order_only_when_switched_on(bool on, string[] expected)
	{
		RemoteSettings("{\"mainmenu_buttons_random_pos\": " + on.ToString().ToLower() + "}");
		FilePlayerPrefs.SetString("order_button_menu", "C;A;B");
		ServicesScenes.BootRemoteConfigs();
		var (row, buttons) = ServicesScenes.BuildButtonRow<GUIRandomPositionButtons>("A", "B", "C");
		Engine.SetField(row, "m_menuButtons", buttons);

		Engine.Frame();

		Assert.Equal(expected, ServicesScenes.Order(row.transform));
	}

	[Theory]
	[InlineData("\"true;2\"", new[] { "B", "C", "A" }, true)]
	[InlineData("\"\"", new[] { "A", "B", "C" }, true)]
	public void Server_positions_order_the_buttons_only_when_every_button_has_one(string keyA, string[] expected, bool aShown)
	{
		RemoteSettings("{\"pos_a\": " + keyA + ", \"pos_b\": \"false;0\", \"pos_c\": \"true;1\"}");
		ServicesScenes.BootRemoteConfigs();
		var (row, buttons) = Engine.Build(() =>
		{
			var built = ServicesScenes.BuildButtonRow<GUIOrderButtons>("A", "B", "C");
			foreach (var button in built.buttons)
				Engine.SetField(button.gameObject.AddComponent<ChangeStateMenuButton>(), "m_VarServer", "pos_" + button.name.ToLower());
			return built;
		});

		Engine.Frames(3);

		Assert.Equal(expected, ServicesScenes.Order(row.transform));
		Assert.Equal((aShown, false, true), (buttons[0].gameObject.activeSelf, buttons[1].gameObject.activeSelf, buttons[2].gameObject.activeSelf));
	}

	[Theory]
	[InlineData(false, 3, 3)]
	[InlineData(true, 3, 0)]
	public void The_multiplayer_only_threshold_is_kept_from_its_first_read_and_off_for_players_who_already_raced(bool raced, long remote, int expected)
	{
		RemoteSettings("{\"multiplayer_only_enabled\": " + remote + "}");
		if (raced) FilePlayerPrefs.SetInt("MultiplayerFirstIngameEntry", 1);
		ServicesScenes.BootRemoteConfigs();

		Assert.Equal(expected, GUILevelsEndlessLockTest.ServerValue);
		Assert.Equal(expected, FilePlayerPrefs.GetInt("multiplayer_only_value", -1));
	}

	[Theory]
	[InlineData(0, false, true, false)]
	[InlineData(2, false, false, true)]
	[InlineData(2, true, false, false)]
	public void Multiplayer_home_hints_follow_the_matches_played_and_what_was_pressed(int matches, bool namePressed, bool quickMatchHint, bool nameHint)
	{
		FilePlayerPrefs.SetInt("number_match_multiplayer_completed", matches);
		if (namePressed) FilePlayerPrefs.SetInt("UserNameFeedbackPressed", 1);
		var hints = Engine.Build(() =>
		{
			var go = new GameObject("MultiplayerHome", typeof(RectTransform));
			var feedback = go.AddComponent<BR.FeedbackHomeMultiplayer>();
			BR.FeedbackHomeMultiplayer.PhaseConditions Phase(BR.FeedbackHomeMultiplayer.Feedback type, params (BR.FeedbackHomeMultiplayer.Condition, int)[] conditions)
			{
				var hint = new GameObject(type + "Hint");
				hint.transform.SetParent(go.transform);
				hint.SetActive(false);
				var animation = hint.AddComponent<Animation>();
				animation.enabled = false;
				return new BR.FeedbackHomeMultiplayer.PhaseConditions
				{
					m_feedback = type, m_animationObj = new[] { hint }, m_animation = animation,
					m_conditions = conditions.Select(c => new BR.FeedbackHomeMultiplayer.Conditions { m_compareMethod = c.Item1, m_value = c.Item2 }).ToArray(),
				};
			}
			feedback.m_PhaseCondition = new[]
			{
				Phase(BR.FeedbackHomeMultiplayer.Feedback.QuickMatch, (BR.FeedbackHomeMultiplayer.Condition.Lower, 1)),
				Phase(BR.FeedbackHomeMultiplayer.Feedback.UserName, (BR.FeedbackHomeMultiplayer.Condition.Upper, 0), (BR.FeedbackHomeMultiplayer.Condition.Pressed, 0)),
			};
			return go.transform;
		});

		Engine.Frame();

		Assert.Equal((quickMatchHint, nameHint), (hints.Find("QuickMatchHint").gameObject.activeSelf, hints.Find("UserNameHint").gameObject.activeSelf));
	}
}
