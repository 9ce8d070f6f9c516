using System;
using System.Linq;
using BR;
using BR.GPGS;
using BR.UI;
using Bridadex;
using GooglePlayGames;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ServicesInput;

public class SettingsTests : GameTest
{
	/// <summary>The remote config of the settings links: the store page and the privacy policy per language.</summary>
	const string Links = """
		{ "market_url": "https://store.example/app",
		  "privacy_policy_urls": "{\"privacy_policy\": [{\"language\": \"default\", \"url\": \"https://policy.example/privacy\"}, {\"language\": \"spanish\", \"url\": \"https://policy.example/es/privacy\"}]}" }
		""";

	/// <summary>From the main menu, the settings button: the settings screen on top.</summary>
	static GUIConfig OpenSettings()
	{
		HomeScenes.Press("BtnConfig");
		return Top<GUIConfig>(ConstGUI.config);
	}

	// ------------------------------------------------------------------ J25 settings

	/// <summary>
	/// The sound switches: saved music off, the pause screen of a run shows them and the player mutes the sound effects
	/// there; back home (pause → home), the settings screen shows the same and the player turns the music on; the next
	/// launch reads them back. The settings screen's store and privacy links of the remote config; sharing the game; the
	/// Google button signs in once the platform lets the player in, and shows the last cloud save; the consent button
	/// asks first, "No" keeps the consent, "Yes" revokes it, signs out, clears the nickname and stops analytics.
	/// </summary>
	[Fact]
	public void J25_Settings()
	{
		RemoteSettings(Links);
		FilePlayerPrefs.SetInt("musicEnabled", 0);
		FilePlayerPrefs.SetString("nickname", "Runner");
		GiftClaimedToday();
		BxAdsNativePlugin.ConsentAccepted = true;
		RunInput.StartEndlessRun();
		var pause = Pause();
		Assert.False(Toggle(pause, "ToggleMusic").isOn);
		Assert.True(Toggle(pause, "ToggleSfx").isOn);
		Toggle(pause, "ToggleSfx").isOn = false;
		Assert.False(SoundManager.Instance.sfxEnabled);
		Press(pause, "BtnHome");
		Assert.True(Engine.RunUntil(Program.MainMenuOnStack, 10f));
		Engine.Frames(3);
		PlayGamesStandIn.SavedGames["Bus_Rush_Save_State"] = new GooglePlayGames.BasicApi.SavedGame.SavedGameSlot { LastModifiedTimestamp = new DateTime(2024, 3, 7) };
		var config = OpenSettings();

		Assert.False(Toggle(config, "ToggleMusic").isOn);
		Assert.False(Toggle(config, "ToggleSfx").isOn);
		Toggle(config, "ToggleMusic").isOn = true;
		Assert.True(SoundManager.Instance.musicEnabled);

		Press(config, "BtnRate");
		Press(config, "BtnPrivacy");
		Assert.Equal(new[] { "https://store.example/app", "https://policy.example/privacy" }, Engine.OpenedUrls);
		Press(config, "BtnShare");
		Assert.EndsWith("\nhttps://play.google.com/store/apps/details?id=com.example.app", Assert.Single(NativeShare.Shared).Body);
		Assert.False(config.transform.Find("BtnFacebook").gameObject.activeSelf);

		// Sign-in: refused by the platform, then let in.
		var google = config.transform.Find("PanelAndroid/BtnGoogle").GetComponent<Image>();
		Assert.Equal("SignedOut", google.sprite.name);
		Press(config, "BtnGoogle");
		Assert.Equal("SignedOut", google.sprite.name);
		PlayGamesStandIn.SignInSucceeds = true;
		Press(config, "BtnGoogle");
		Assert.True(SocialManager.Instance.authenticated);
		Assert.Equal("SignedIn", google.sprite.name);
		Assert.Equal("Last saved: 07-03-2024", Text(config, "LastSaved"));

		Press(config, "BtnConsent");
		Press("SelectOptionConsent/BtnNo");
		Assert.True(BxAdsNativePlugin.ConsentAccepted);
		Assert.Equal(ConstGUI.config, GUIManager.instance.currentGUIId);
		Press(config, "BtnConsent");
		Press("SelectOptionConsent/BtnYes");
		Assert.False(BxAdsNativePlugin.ConsentAccepted);
		Assert.False(SocialManager.Instance.authenticated);
		Assert.Equal("", Configuration.nicknameUser);
		Assert.False(Firebase.Analytics.FirebaseAnalytics.CollectionEnabled);

		Press(config, "BtnClose");
		Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());

		// The next launch reads the switches back: sound effects muted in the mixer, music on.
		Relaunch();
		Assert.False(SoundManager.Instance.sfxEnabled);
		Assert.True(SoundManager.Instance.musicEnabled);
		var mixer = (UnityEngine.Audio.AudioMixer)typeof(SoundManager).GetField("m_audioMixer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(SoundManager.Instance);
		mixer.GetFloat("sfxVol", out float sfxVolume);
		Assert.Equal(-80f, sfxVolume);
		Assert.Equal("", Configuration.nicknameUser);
		AssertNoExceptions();
	}

	// ------------------------------------------------------------------ J26 language

	/// <summary>
	/// Settings → language: the list of languages with the current one marked; a choice applies at once, closing puts the
	/// language of before back, accepting keeps it (labels of the settings screen follow, the privacy link too); the next
	/// choice is kept in the player's preferences.
	/// </summary>
	[Fact]
	public void J26_Language()
	{
		RemoteSettings(Links);
		HomeScenes.StartToMainMenu();
		var config = OpenSettings();
		Assert.Equal("English", Text(config, "LanguageName"));
		Assert.Equal("Settings", Text(config, "Title"));
		Assert.Equal("Music", MusicLabel(config));

		Press(config, "BtnLanguage");
		var select = Top<GUILanguageSelect>(ConstGUI.languageSelect);
		Assert.Equal("English", Text(LanguageButton(select, "English"), "Name"));
		Assert.Equal("Español", Text(LanguageButton(select, "Spanish"), "Name"));
		Assert.True(LanguageButton(select, "English").Find("BgSelected").gameObject.activeSelf);

		Press(LanguageButton(select, "Spanish"), LanguageButton(select, "Spanish").name);
		Assert.Equal("Ajustes", Text(config, "Title"));
		Assert.Equal("Idioma", Text(select, "Title"));
		Assert.True(LanguageButton(select, "Spanish").Find("BgSelected").gameObject.activeSelf);
		Press(select, "BtnClose");
		Assert.Equal(Language.SystemLanguage.English, Language.LanguageSettings.currentLanguage);
		Assert.Equal("Settings", Text(config, "Title"));

		Press(config, "BtnLanguage");
		select = Top<GUILanguageSelect>(ConstGUI.languageSelect);
		Press(LanguageButton(select, "Spanish"), LanguageButton(select, "Spanish").name);
		Press(select, "BtnAccept");
		Assert.Equal(ConstGUI.config, GUIManager.instance.currentGUIId);
		Assert.Equal("Español", Text(config, "LanguageName"));
		Assert.Equal("Ajustes", Text(config, "Title"));
		Assert.Equal("Música", MusicLabel(config));
		Press(config, "BtnPrivacy");
		Assert.Equal("https://policy.example/es/privacy", Engine.OpenedUrls.Last());

		Assert.Equal("Spanish", PlayerPrefs.GetString("currentLanguage"));
		AssertNoExceptions();
	}

	static string MusicLabel(Component config) => config.transform.Find("ToggleMusic/Label").GetComponent<Text>().text;

	static Transform LanguageButton(Component select, string language) =>
		select.GetComponentsInChildren<Button>(true).First(b => b.name.StartsWith("Language" + language)).transform;

	/// <summary>The first start speaks the device's language when the game has it, else English.</summary>
	[Theory]
	[InlineData("es", Language.SystemLanguage.Spanish)]
	[InlineData("fr", Language.SystemLanguage.English)]
	public void The_first_start_takes_the_device_language_when_supported_else_the_default(string device, Language.SystemLanguage expected)
	{
		BxLanguageNativePlugin.setDefaultLanguage(device);
		HomeScenes.StartToMainMenu();

		Assert.Equal(expected, Language.LanguageSettings.currentLanguage);
		Assert.Equal(expected.ToString(), PlayerPrefs.GetString("currentLanguage"));
	}

	// ------------------------------------------------------------------ J27 rate

	/// <summary>A player with four games played whose daily gift was claimed today (no other popup comes first).</summary>
	static void Played(int games)
	{
		FilePlayerPrefs.SetInt("PlayCount", games);
		GiftClaimedToday();
	}

	/// <summary>
	/// A later session's main menu asks for a rating once the remote number of games is played: five stars lead to the
	/// store's rating panel, whose accept opens the remote store page; rated, no later launch asks again.
	/// </summary>
	[Fact]
	public void J27_Rate()
	{
		RemoteSettings("{ \"rate_show_popup\": 1, \"rate_game_quantity_to_show\": 4, \"market_url\": \"https://store.example/app\" }");
		Played(4);
		Assert.True(Program.StartToMainMenu());

		var rate = Top<GUIRate>(ConstGUI.rate);
		Assert.Equal("RateStars", ShownPanel(rate));
		Assert.False(rate.transform.Find("RateStars/BtnRate").gameObject.activeSelf);
		Press(rate, "Star5");
		Press(rate, "BtnRate");
		Assert.Equal("RateGooglePlay", ShownPanel(rate));
		Press("RateGooglePlay/BtnAccept");

		Assert.Equal(new[] { "https://store.example/app" }, Engine.OpenedUrls);
		Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());

		// Four more games before a later launch (saved as the game counts them): a prompt would be due again, but rated, none comes.
		Engine.ApplicationPause(true);
		FilePlayerPrefs.SetInt("PlayCount", 8);
		Relaunch();
		Engine.Frames(5);
		Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());
		AssertNoExceptions();
	}

	/// <summary>Fewer stars than the remote minimum thank the player instead of sending them to the store.</summary>
	[Fact]
	public void Stars_below_the_remote_minimum_thank_the_player()
	{
		RemoteSettings("{ \"rate_show_popup\": 1, \"rate_min_stars\": 4 }");
		Played(4);
		Assert.True(Program.StartToMainMenu());
		var rate = Top<GUIRate>(ConstGUI.rate);

		Press(rate, "Star3");
		Press(rate, "BtnRate");

		Assert.Equal("ThanksFeedback", ShownPanel(rate));
		Assert.Empty(Engine.OpenedUrls);
	}

	/// <summary>The remote kind 3 opens on the store's panel; "later" puts the next prompt off by the remote later count.</summary>
	[Fact]
	public void Later_puts_the_prompt_off_by_the_remote_later_count()
	{
		RemoteSettings("{ \"rate_show_popup\": 3, \"rate_game_quantity_to_show_later\": 2 }");
		Played(4);
		Assert.True(Program.StartToMainMenu());
		var rate = Top<GUIRate>(ConstGUI.rate);
		Assert.Equal("RateGooglePlay", ShownPanel(rate));

		Press("RateGooglePlay/BtnLater");

		Assert.Equal(6, FilePlayerPrefs.GetInt("GUINextShowRate"));
		Relaunch();
		Engine.Frames(5);
		Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());
	}

	// ------------------------------------------------------------------ J28 notifications

	const int Day = 24 * 60 * 60 * 1000;

	static (string, int)[] Scheduled() => BxAdsNativePlugin.Notifications.Select(n => (n.description, (int)Math.Round(n.time / (double)Day))).OrderBy(n => n.Item2).ToArray();

	/// <summary>
	/// The start schedules the inactivity reminder (3 days); after a first run (pause → home) the menu offers the daily
	/// gift, whose claim adds tomorrow's reminder; a token from cloud messaging reaches the game. At the next launch the
	/// gift's reminder is still scheduled, for the time it was due, beside a new inactivity reminder.
	/// </summary>
	[Fact]
	public void J28_Notifications()
	{
		RunInput.StartEndlessRun();
		Assert.True(BxAdsNativePlugin.NotificationsActive);
		var inactivity = Assert.Single(BxAdsNativePlugin.Notifications);
		Assert.Equal(("Time to run!", "We miss you! Come back and run.", 3 * Day, "icon_notification"),
			(inactivity.title, inactivity.description, inactivity.time, inactivity.iconName));

		Press(Pause(), "BtnHome");
		var gift = Top<GUIDailyGift>(ConstGUI.dailyGift, 10f);
		Press(gift, "BtnAccept");
		Assert.Equal(new[] { ("Your daily gift is waiting.", 1), ("We miss you! Come back and run.", 3) }, Scheduled());

		Firebase.Messaging.FirebaseMessaging.DeliverToken("token-1");
		Assert.Contains("=============== TOKEN received", Engine.Log);

		Relaunch();
		Assert.Equal(new[] { ("Your daily gift is waiting.", 1), ("We miss you! Come back and run.", 3) }, Scheduled());
		Assert.InRange(BxAdsNativePlugin.Notifications.Single(n => n.description.Contains("gift")).time, Day - 60000, Day - 1);
		AssertNoExceptions();
	}

	/// <summary>The remote config sets the inactivity delay and the kinds of reminder scheduled.</summary>
	[Theory]
	[InlineData("{ \"DaysToInactivityNotification\": 5 }", 5)]
	[InlineData("{ \"NotificationsCategoriesActive\": \"DailyGift,StarterPack\" }", 0)]
	public void The_remote_config_sets_the_inactivity_delay_and_the_kinds_scheduled(string remote, int inactivityDays)
	{
		RemoteSettings(remote);
		HomeScenes.StartToMainMenu();

		Assert.Equal(inactivityDays == 0 ? new (string, int)[0] : new[] { ("We miss you! Come back and run.", inactivityDays) }, Scheduled());
	}

	/// <summary>A start from a tapped starter-pack notification opens the in-app store over the menu; another kind does not.</summary>
	[Theory]
	[InlineData("StarterPack", true)]
	[InlineData("DailyGift", false)]
	public void A_start_from_a_starter_pack_notification_opens_the_store(string type, bool store)
	{
		LaunchIntentStandIn.Extras["notification_type"] = type;
		Assert.True(Program.StartToMainMenu());
		Engine.Frames(5);

		Assert.Equal(store, HomeScenes.Stack().Contains(ConstGUI.inapStore));
	}
}
