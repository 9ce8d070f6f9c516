using System.Linq;
using BR;
using BR.UI;
using Bridadex;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SettingsScenes;

public class SettingsTests : GameTest
{
	/// <summary>The remote config of the settings links: the store page and the privacy policy per language.</summary>
	const string Links = """
		{ "market_url": "https://store.example/app",
		  "privacy_policy_urls": "{\"privacy_policy\": [{\"language\": \"default\", \"url\": \"https://policy.example/privacy\"}, {\"language\": \"spanish\", \"url\": \"https://policy.example/es/privacy\"}]}" }
		""";

	static Toggle Toggle(Component screen, string name) => screen.GetComponentsInChildren<Toggle>(true).First(t => t.name == name);

	// ------------------------------------------------------------------ J25 settings

	[Fact]
	public void J25_Settings()
	{
		RemoteSettings(Links);
		FilePlayerPrefs.SetInt("musicEnabled", 0);
		BxAdsNativePlugin.ConsentAccepted = true;
		Boot();
		Managers((ConstGUI.config, Config()), (ConstGUI.pauseEndless, GameplayScreens.PauseEndless()));
		var config = Open<GUIConfig>(ConstGUI.config);

		// The saved switches: music off, sound on.
		Assert.False(Toggle(config, "ToggleMusic").isOn);
		Assert.True(Toggle(config, "ToggleSfx").isOn);
		Toggle(config, "ToggleSfx").isOn = false;
		Toggle(config, "ToggleMusic").isOn = true;
		Assert.False(SoundManager.Instance.sfxEnabled);
		Assert.True(SoundManager.Instance.musicEnabled);
		Assert.Equal(0, FilePlayerPrefs.GetInt("sfxEnabled", 1));
		Assert.Equal(1, FilePlayerPrefs.GetInt("musicEnabled", 0));

		// Links from the remote config.
		Press(config, "BtnRate");
		Press(config, "BtnPrivacy");
		Assert.Equal(new[] { "https://store.example/app", "https://policy.example/privacy" }, Engine.OpenedUrls);

		// The consent button asks first; "No" keeps the consent.
		Press(config, "BtnConsent");
		Assert.Equal(ConstGUI.popupGeneric, UI.GUIManager.instance.currentGUIId);
		Press(UI.GUIManager.instance.currentGUI.transform.Find("SelectOptionConsent"), "BtnNo");
		Assert.True(BxAdsNativePlugin.ConsentAccepted);
		Assert.Equal(ConstGUI.config, UI.GUIManager.instance.currentGUIId);

		// The pause screen shows the same switches, and its toggles save them too.
		var pause = Open<GUIPauseEndless>(ConstGUI.pauseEndless);
		Assert.False(Toggle(pause, "ToggleSfx").isOn);
		Assert.True(Toggle(pause, "ToggleMusic").isOn);
		Toggle(pause, "ToggleMusic").isOn = false;
		Assert.Equal(0, FilePlayerPrefs.GetInt("musicEnabled", 1));
	}

	[Fact]
	public void The_privacy_link_follows_the_language()
	{
		RemoteSettings(Links);
		PlayerPrefs.SetString("currentLanguage", "Spanish");
		Boot();
		Managers((ConstGUI.config, Config()));
		var config = Open<GUIConfig>(ConstGUI.config);

		Press(config, "BtnPrivacy");

		Assert.Equal(new[] { "https://policy.example/es/privacy" }, Engine.OpenedUrls);
	}

	[Fact]
	public void Settings_sign_in_and_cloud_save_go_through_the_social_manager()
	{
		Boot();
		Managers((ConstGUI.config, Config()));
		PlayGamesStandIn.SavedGames["SaveState"] = new SavedGameSlot { LastModifiedTimestamp = new System.DateTime(2024, 3, 7) };
		var config = Open<GUIConfig>(ConstGUI.config);
		Image google = config.transform.Find("PanelAndroid/BtnGoogle").GetComponent<Image>();
		Assert.Equal("SignedOut", google.sprite.name);
		Assert.False(config.transform.Find("BtnFacebook").gameObject.activeSelf);
		Assert.False(config.transform.Find("BtnConsent").gameObject.activeSelf);

		// Sign-in fails (the player cancels): no confirmation, the button stays signed out.
		Press(config, "BtnSaveCloud");
		Assert.Equal(ConstGUI.config, UI.GUIManager.instance.currentGUIId);
		Assert.Equal("SignedOut", google.sprite.name);

		PlayGamesStandIn.SignInSucceeds = true;
		Press(config, "BtnGoogle");
		Assert.True(BR.GPGS.SocialManager.Instance.authenticated);
		Assert.Equal("SignedIn", google.sprite.name);
		Assert.Equal("Last saved: 07-03-2024", Text(config, "LastSaved"));

		Press(config, "BtnSaveCloud");
		var popup = UI.GUIManager.instance.currentGUI;
		Assert.Equal("Save to the cloud", Text(popup.transform.Find("NoYesWithTitle"), "Title"));
		Press(popup.transform.Find("NoYesWithTitle"), "BtnYes");
		Assert.True(Engine.RunUntil(() => popup.transform.Find("AcceptNoTitle").gameObject.activeSelf, 1f));
		Engine.Frames(2);
		Assert.Equal("Game saved.", Text(popup.transform.Find("AcceptNoTitle"), "Description"));
		Assert.NotEmpty(PlayGamesStandIn.SavedGames["SaveState"].Data);
	}

	[Fact]
	public void Revoking_consent_signs_out_clears_the_nickname_and_stops_analytics()
	{
		BxAdsNativePlugin.ConsentAccepted = true;
		PlayGamesStandIn.SignInSucceeds = true;
		Configuration.nicknameUser = "Runner";
		Boot();
		Managers((ConstGUI.config, Config()));
		BR.GPGS.SocialManager.Instance.Authenticate(success => { });
		var config = Open<GUIConfig>(ConstGUI.config);
		Assert.True(BR.GPGS.SocialManager.Instance.authenticated);

		Press(config, "BtnConsent");
		Press(UI.GUIManager.instance.currentGUI.transform.Find("SelectOptionConsent"), "BtnYes");

		Assert.False(BR.GPGS.SocialManager.Instance.authenticated);
		Assert.Equal("", Configuration.nicknameUser);
		Assert.False(Firebase.Analytics.FirebaseAnalytics.CollectionEnabled);
		Assert.False(BxAdsNativePlugin.ConsentAccepted);
		Assert.Equal(ConstGUI.config, UI.GUIManager.instance.currentGUIId);
	}

	[Fact]
	public void The_sound_manager_reads_back_the_switches_the_missions_pause_saved()
	{
		Boot();
		var gui = Managers((ConstGUI.pauseMissions, GameplayScreens.PauseMissions()));
		var pause = Open<GUIPauseMissions>(ConstGUI.pauseMissions);
		Assert.True(Toggle(pause, "ToggleSfx").isOn);
		Toggle(pause, "ToggleSfx").isOn = false;
		Assert.Equal(0, FilePlayerPrefs.GetInt("sfxEnabled", 1));

		Object.Destroy(gui.transform.parent.gameObject);
		Engine.Frame();
		Managers();
		Engine.Frame();

		var sound = SoundManager.Instance;
		Assert.False(sound.sfxEnabled);
		Assert.True(sound.musicEnabled);
		((UnityEngine.Audio.AudioMixer)Field(sound, "m_audioMixer")).GetFloat("sfxVol", out float sfxVolume);
		Assert.Equal(-80f, sfxVolume);
	}

	static object Field(object target, string name) =>
		target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);

	// ------------------------------------------------------------------ J26 language

	[Fact]
	public void J26_Language()
	{
		Boot();
		Managers((ConstGUI.config, Config()), (ConstGUI.languageSelect, LanguageSelect()));
		var config = Open<GUIConfig>(ConstGUI.config);
		Assert.Equal("English", Text(config, "LanguageName"));
		Assert.Equal("Settings", Text(config, "Title"));
		Assert.Equal("Music", MusicLabel(config));

		Press(config, "BtnLanguage");
		var select = UI.GUIManager.instance.currentGUI;
		Assert.Equal("English", Text(LanguageButton(select, "English"), "Name"));
		Assert.Equal("Español", Text(LanguageButton(select, "Spanish"), "Name"));
		Assert.True(LanguageButton(select, "English").Find("BgSelected").gameObject.activeSelf);

		// A choice applies at once; closing instead of accepting puts the language of before back.
		LanguageButton(select, "Spanish").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("Ajustes", Text(config, "Title"));
		Assert.Equal("Idioma", Text(select, "Title"));
		Assert.True(LanguageButton(select, "Spanish").Find("BgSelected").gameObject.activeSelf);
		Press(select, "BtnClose");
		Assert.Equal(Language.SystemLanguage.English, Language.LanguageSettings.currentLanguage);
		Assert.Equal("Settings", Text(config, "Title"));

		Press(config, "BtnLanguage");
		select = UI.GUIManager.instance.currentGUI;
		LanguageButton(select, "Spanish").GetComponent<Button>().onClick.Invoke();
		Press(select, "BtnAccept");
		Assert.Equal(ConstGUI.config, UI.GUIManager.instance.currentGUIId);
		Assert.Equal("Español", Text(config, "LanguageName"));
		Assert.Equal("Ajustes", Text(config, "Title"));
		Assert.Equal("Música", MusicLabel(config));

		// The choice outlives the app: the next start reads it back.
		NewLaunch();
		Language.LanguageSettings.InitLanguage();
		Assert.Equal(Language.SystemLanguage.Spanish, Language.LanguageSettings.currentLanguage);
		Assert.Equal("¡A correr!", Language.LanguageSettings.GetString("notification_title"));
	}

	static string MusicLabel(Component config) => config.transform.Find("ToggleMusic/Label").GetComponent<Text>().text;

	static Transform LanguageButton(Component select, string language) =>
		select.GetComponentsInChildren<Button>(true).First(b => b.name.StartsWith("Language" + language)).transform;

	[Theory]
	[InlineData("es", Language.SystemLanguage.Spanish)]
	[InlineData("fr", Language.SystemLanguage.English)]
	[InlineData("xx", Language.SystemLanguage.English)]
	public void The_first_start_takes_the_device_language_when_supported_else_the_default(string device, Language.SystemLanguage expected)
	{
		BxLanguageNativePlugin.setDefaultLanguage(device);
		Boot();

		Assert.Equal(expected, Language.LanguageSettings.currentLanguage);
		Assert.Equal(expected.ToString(), PlayerPrefs.GetString("currentLanguage"));
	}

	[Fact]
	public void Strings_of_another_language_are_read_without_switching_and_a_missing_key_says_so()
	{
		Boot();

		Assert.Equal("Tu regalo diario te espera.", Language.LanguageSettings.GetString("notification_daily_gift", Language.SystemLanguage.Spanish));
		Assert.Equal("Your daily gift is waiting.", Language.LanguageSettings.GetString("notification_daily_gift"));
		Assert.Equal("KEY NOT FOUND", Language.LanguageSettings.GetString("no_such_key"));
		Assert.Equal("", Language.LanguageSettings.GetString("no_such_key", Language.SystemLanguage.Spanish));
	}

	[Theory]
	[InlineData(Language.SystemLanguage.English, "1,234,567")]
	[InlineData(Language.SystemLanguage.Spanish, "1.234.567")]
	public void Numbers_are_grouped_as_the_language_writes_them(Language.SystemLanguage language, string expected)
	{
		Assert.Equal(expected, Language.LanguageUtils.ConvertNumberToCurrency(1234567, language));
	}

	// ------------------------------------------------------------------ J27 rate

	static GUIRate ShownRate() => UI.GUIManager.instance.currentGUI as GUIRate;

	static string ShownPanel(GUIRate rate) => rate.GetComponentsInChildren<UI.GUIBase>().First(p => p != rate).name;

	static void RateSetUp(string remote)
	{
		RemoteSettings(remote);
		Boot();
		Managers((ConstGUI.config, Config()), (ConstGUI.rate, Rate()));
		Open<GUIConfig>(ConstGUI.config);
	}

	static void CheckRate(int playCount, string place = "GameOver")
	{
		Configuration.playCount = playCount;
		GUIRate.CheckShowRate(place);
		Engine.Frames(3);
	}

	[Fact]
	public void J27_Rate()
	{
		RateSetUp("{ \"rate_show_popup\": 1, \"rate_game_quantity_to_show\": 3, \"market_url\": \"https://store.example/app\" }");

		CheckRate(2, GUIRate.Place.GameOver.ToString());
		Assert.Null(ShownRate());
		CheckRate(3, "Store");
		Assert.Null(ShownRate());

		CheckRate(3, GUIRate.Place.GameOver.ToString());
		var rate = ShownRate();
		Assert.Equal("RateStars", ShownPanel(rate));
		var stars = rate.GetComponentInChildren<GUIRateStars>();
		Assert.False(stars.transform.Find("BtnRate").gameObject.activeSelf);
		stars.StarButtonOnClick(5);
		Press(stars, "BtnRate");
		Assert.Equal("RateGooglePlay", ShownPanel(rate));
		Press(rate.transform.Find("RateGooglePlay"), "BtnAccept");

		Assert.Equal(new[] { "https://store.example/app" }, Engine.OpenedUrls);
		Assert.Equal(ConstGUI.config, UI.GUIManager.instance.currentGUIId);
		Assert.Equal(1, FilePlayerPrefs.GetInt("rateApp"));

		// Rated: no later session asks again.
		NewLaunch();
		CheckRate(30);
		Assert.Null(ShownRate());
	}

	[Theory]
	[InlineData(3, 4, "ThanksFeedback")]
	[InlineData(3, 3, "RateGooglePlay")]
	public void Stars_below_the_remote_minimum_thank_the_player_and_others_lead_to_the_store(int stars, int minimum, string panel)
	{
		RateSetUp("{ \"rate_show_popup\": 1, \"rate_min_stars\": " + minimum + " }");
		CheckRate(4);
		var rate = ShownRate();

		rate.GetComponentInChildren<GUIRateStars>().StarButtonOnClick(stars);
		Press(rate.transform.Find("RateStars"), "BtnRate");

		Assert.Equal(panel, ShownPanel(rate));
		Assert.Empty(Engine.OpenedUrls);
	}

	[Theory]
	[InlineData(2, "RateSingleGooglePlay")]
	[InlineData(3, "RateGooglePlay")]
	[InlineData(0, null)]
	public void The_remote_popup_kind_picks_the_first_panel(int kind, string panel)
	{
		RateSetUp("{ \"rate_show_popup\": " + kind + " }");
		CheckRate(4);

		Assert.Equal(panel, ShownRate() == null ? null : ShownPanel(ShownRate()));
	}

	[Theory]
	[InlineData(1, false)]
	[InlineData(0, true)]
	public void The_prompt_comes_once_a_session_unless_the_remote_config_allows_more(int oncePerSession, bool again)
	{
		RateSetUp("{ \"rate_show_popup\": 1, \"rate_game_quantity_to_show\": 2, \"rate_ask_once_per_session\": " + oncePerSession + " }");
		CheckRate(2);
		Press(ShownRate().transform.Find("RateStars"), "BtnClose");

		CheckRate(4);

		Assert.Equal(again, ShownRate() != null);
	}

	[Fact]
	public void Later_puts_the_next_prompt_off_by_the_remote_later_count()
	{
		RateSetUp("{ \"rate_show_popup\": 3, \"rate_game_quantity_to_show_later\": 2 }");
		CheckRate(4);
		Press(ShownRate().transform.Find("RateGooglePlay"), "BtnLater");
		Assert.Null(ShownRate());

		NewLaunch();
		CheckRate(5);
		Assert.Null(ShownRate());
		CheckRate(6);
		Assert.NotNull(ShownRate());
	}

	[Fact]
	public void A_check_on_a_screen_the_remote_list_leaves_out_does_not_use_up_the_prompt()
	{
		RateSetUp("{ \"rate_show_popup\": 1, \"rate_show_interfaces\": \"GameOver\" }");

		CheckRate(4, "MainMenu");
		Assert.Null(ShownRate());
		CheckRate(4, "GameOver");

		Assert.NotNull(ShownRate());
	}

	// ------------------------------------------------------------------ J28 notifications

	const int Day = 24 * 60 * 60 * 1000;

	static NotificationScheduler Scheduler()
	{
		var scheduler = Engine.Build(() => new GameObject("HomeManagers").AddComponent<NotificationScheduler>());
		Engine.Frame();
		return scheduler;
	}

	static (string, int)[] Scheduled() => BxAdsNativePlugin.Notifications.Select(n => (n.description, n.time / Day)).OrderBy(n => n.Item2).ToArray();

	[Fact]
	public void J28_Notifications()
	{
		Boot();
		Scheduler();
		Assert.True(BxAdsNativePlugin.NotificationsActive);
		var inactivity = Assert.Single(BxAdsNativePlugin.Notifications);
		Assert.Equal(("Time to run!", "We miss you! Come back and run.", 3 * Day, "icon_notification"),
			(inactivity.title, inactivity.description, inactivity.time, inactivity.iconName));

		Messenger.Broadcast(BusEvent.NotificationEvents.DailyGift);
		Messenger.Broadcast((uint)BusEvent.NotificationEvents.StarterPack, 1);
		Messenger.Broadcast((uint)BusEvent.NotificationEvents.StarterPack, 3);
		Assert.Equal(new[] { ("Your daily gift is waiting.", 1), ("The starter pack is on offer.", 2), ("We miss you! Come back and run.", 3) }, Scheduled());

		Messenger.Broadcast(BusEvent.InventoryEvents.ProductPurchased, new AlbeTix.Store.Product("starterpack1", "Starter pack", "", 1));
		Assert.Equal(new[] { ("Your daily gift is waiting.", 1), ("We miss you! Come back and run.", 3) }, Scheduled());
	}

	[Theory]
	[InlineData("{ \"DaysToInactivityNotification\": 5 }", 5)]
	[InlineData("{ \"NotificationsCategoriesActive\": \"DailyGift,StarterPack\" }", 0)]
	public void The_remote_config_sets_the_inactivity_delay_and_the_kinds_scheduled(string remote, int inactivityDays)
	{
		RemoteSettings(remote);
		Boot();
		Scheduler();

		Assert.Equal(inactivityDays == 0 ? new (string, int)[0] : new[] { ("We miss you! Come back and run.", inactivityDays) }, Scheduled());
	}

	[Theory]
	[InlineData(3, 1, 2)]
	[InlineData(3, 5, 1)]
	public void The_starter_pack_reminder_comes_its_lead_before_the_end_but_at_least_a_day_away(int daysLeft, int lead, int afterDays)
	{
		RemoteSettings("{ \"DaysToStarterPackEndNotification\": " + lead + ", \"NotificationsCategoriesActive\": \"StarterPack\" }");
		Boot();
		Scheduler();

		Messenger.Broadcast((uint)BusEvent.NotificationEvents.StarterPack, daysLeft);

		Assert.Equal(new[] { ("The starter pack is on offer.", afterDays) }, Scheduled());
	}

	[Theory]
	[InlineData("StarterPack", true)]
	[InlineData("DailyGift", false)]
	[InlineData(null, false)]
	public void A_start_from_a_starter_pack_notification_opens_the_store_once(string type, bool store)
	{
		if (type != null) UnityEngine.LaunchIntentStandIn.Extras["notification_type"] = type;
		Boot();
		Managers((ConstGUI.config, Config()), (ConstGUI.inapStore, IAPStore()));
		Singleton<OfferManager>.Instance.StartOffer("starterpack1", 3 * 24 * 60);
		Open<GUIConfig>(ConstGUI.config);
		var scheduler = Scheduler();
		var accesses = new System.Collections.Generic.List<string>();
		Messenger.AddListener<string>((uint)BusEvent.NotificationEvents.AccessByNotification, accesses.Add);

		Assert.Equal(store, scheduler.CheckAccessByNotification());
		Engine.Frames(3);
		Assert.False(scheduler.CheckAccessByNotification());
		Engine.Frames(3);

		Assert.Equal(store ? ConstGUI.inapStore : ConstGUI.config, UI.GUIManager.instance.currentGUIId);
		Assert.Equal(type == null ? new string[0] : new[] { type, type }, accesses);
	}

	[Fact]
	public void Cloud_messaging_relays_the_token_and_the_messages()
	{
		var manager = Engine.Build(() => new GameObject("FirebaseMessaging").AddComponent<FirebaseCloudMessagingManager>());
		Engine.Frame();
		string token = null;
		var messages = new System.Collections.Generic.List<string>();
		manager.OnTokenReceived = e => token = e.Token;
		manager.OnMessageReceived = e => messages.Add(e.Message.Notification.Body);

		Firebase.Messaging.FirebaseMessaging.DeliverToken("token-1");
		Firebase.Messaging.FirebaseMessaging.DeliverMessage(new Firebase.Messaging.FirebaseMessage { Notification = new Firebase.Messaging.FirebaseNotification { Body = "New levels!" } });

		Assert.Equal("token-1", token);
		Assert.Equal(new[] { "New levels!" }, messages);
	}
}
