using System.Linq;
using Bridadex;
using BR;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DebugToolsInput;

public class DebugToolsTests : GameTest
{
	static (string, int)[] Scheduled() => BxAdsNativePlugin.Notifications.Select(n => (n.description, (int)System.Math.Round(n.time / (24 * 60 * 60 * 1000.0)))).OrderBy(n => n.Item2).ToArray();

	// ------------------------------------------------------------------ J40 debug tools

	[Fact]
	public void J40_DebugTools()
	{
		StartDebugBuild();
		Assert.False(OverlayPart("DebugBase/PanelContent").activeSelf);

		// The overlay's button opens the panel and stops the game's time.
		Press("BtnDebug");
		Assert.True(OverlayPart("DebugBase/PanelContent").activeSelf);
		Assert.Equal(0f, Time.timeScale);

		// Coins: each press adds its grant.
		Press("BtnAddCoins");
		Press("BtnAddCoins");
		Assert.Equal(750000f, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));
		Assert.Equal(10000f, BusInventory.Instance.GetCurrencyStock(CurrencyType.premiumCoin));

		// Every level and bus station of city 1 unlocked.
		Press("BtnUnlockLevels");
		Assert.All(Enumerable.Range(0, Catalogue.LevelCount), i => Assert.True(Level.Load("City1/Level" + i).unlocked));
		Assert.True(new BusStationData("BS001", true).unlocked && new BusStationData("BS002", true).unlocked);

		// The reminders are scheduled now.
		Press("BtnDailyGiftNotification");
		Press("BtnStarterPackNotification");
		Assert.Contains(("Your daily gift is waiting.", 1), Scheduled());
		Assert.Contains(("The starter pack is on offer.", DebugScenes.StarterPackDays - 1), Scheduled());

		// The on-screen log shows the tools' own lines: sign-in fails here.
		Press("BtnLog");
		Assert.True(OverlayPart("DebugBase/PanelContent/ContainerButtons/Panel Log").activeSelf);
		Press("BtnLogin");
		Engine.Frames(2);
		Assert.Contains(" Error en el Logeo", LogText());

		// The language button cycles the supported languages; after the last comes the first.
		Assert.Equal("LangChan English", Caption("BtnLanguage"));
		Press("BtnLanguage");
		Assert.Equal(Language.SystemLanguage.Spanish, Language.LanguageSettings.currentLanguage);
		Assert.Equal("LangChan Spanish", Caption("BtnLanguage"));
		Press("BtnLanguage");
		Assert.Equal(Language.SystemLanguage.English, Language.LanguageSettings.currentLanguage);

		// On the main menu the push shows the starter pack; pressed again on the push, nothing more is pushed.
		Press("BtnForcePush");
		Engine.Frames(2);
		Assert.Equal(ConstGUI.push, GUIManager.instance.currentGUIId);
		Assert.True(GUIManager.instance.currentGUI.GetComponentsInChildren<GUI_PushStarterPack>().Single().gameObject.activeSelf);
		Assert.Equal(1, FilePlayerPrefs.GetInt("Push_index", 0));
		Press("BtnForcePush");
		Engine.Frames(2);
		Assert.Equal(new[] { ConstGUI.mainMenu, ConstGUI.push }, GUIManager.instance.guiStack.ToArray());
		Assert.Equal(1, FilePlayerPrefs.GetInt("Push_index", 0));

		// The crash buttons report to Crashlytics.
		Press("BtnCrash");
		Press("BtnException");
		Assert.Equal(new[] { "crash", "non-fatal" }, Fabric.Crashlytics.Crashlytics.Reports);

		// Closed again: the game's time runs on.
		Press("BtnDebug");
		Assert.False(OverlayPart("DebugBase/PanelContent").activeSelf);
		Assert.Equal(1f, Time.timeScale);
		AssertNoExceptions();
	}

	// ------------------------------------------------------------------ the overlay's own state

	[Theory]
	[InlineData(null, false)]
	[InlineData("1", true)]
	public void The_saved_switches_show_the_fps_counter_and_the_log_at_start(string saved, bool shown)
	{
		if (saved != null)
		{
			PlayerPrefs.SetString("isShowFPS", saved);
			PlayerPrefs.SetString("isShowLog", saved);
		}
		StartDebugBuild();

		Assert.Equal(shown, OverlayPart("DebugBase/FPS").activeSelf);
		Assert.Equal(shown, OverlayPart("DebugBase/Log").activeSelf);
		Assert.Equal(shown, OverlayPart("DebugBase/PanelContent/ContainerButtons/Panel Log").activeSelf);
		Assert.False(OverlayPart("DebugBase/PanelContent").activeSelf);
	}

	/// <summary>The counter shows the frames per real second, also while the overlay stops the game's time.</summary>
	[Fact]
	public void The_fps_counter_shows_the_real_frame_rate()
	{
		StartDebugBuild();
		Press("BtnDebug");
		Press("BtnFps");
		Assert.Equal("1", PlayerPrefs.GetString("isShowFPS", "0"));
		Engine.RunFor(1f, 1f / 30);

		var readings = new System.Collections.Generic.HashSet<string>();
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame(1f / 30);
			readings.Add(OverlayPart("DebugBase/FPS").GetComponent<Text>().text);
		}
		Assert.Equal(new[] { "FPS: 30" }, readings);
	}

	[Fact]
	public void The_log_filters_collapses_and_clears()
	{
		PlayerPrefs.SetString("isShowLog", "1");
		StartDebugBuild();
		Press("BtnDebug");
		Press("BtnLogin");
		Press("BtnLogin");
		Engine.Frames(2);

		// Only the lines marked for the log, without the mark, in their type's colour.
		Assert.Equal("- <color=White> Error en el Logeo</color>\n- <color=White> Error en el Logeo</color>\n", LogText());
		Assert.Equal("Show All Logs", Caption("BtnFilter"));

		Press("BtnFilter");
		Assert.Contains("- <color=White>LogScreen Error en el Logeo</color>\n", LogText());
		Assert.Contains("Show Only Custom (LogScreen)", Caption("BtnFilter"));

		// Collapsed: one line per message with its repeats after the first.
		Press("BtnCollapse");
		Assert.Contains("- <color=White>LogScreen Error en el Logeo     1</color>\n", LogText());
		Assert.Equal("No Collapse Logs", Caption("BtnCollapse"));

		Press("BtnClear");
		Engine.Frame();
		Assert.Equal("", LogText());
		AssertNoExceptions();
	}

	// ------------------------------------------------------------------ the handlers' services

	[Fact]
	public void Signed_in_the_tools_show_achievements_and_leaderboard_and_log_the_sign_in()
	{
		PlayerPrefs.SetString("isShowLog", "1");
		StartDebugBuild();
		GooglePlayGames.PlayGamesStandIn.SignInSucceeds = true;
		Press("BtnDebug");

		Press("BtnLogin");
		Engine.Frames(2);
		Press("BtnAchievements");
		Press("BtnLeaderboard");

		Assert.Contains(" Se logeo correctamente", LogText());
		Assert.True(BR.GPGS.SocialManager.Instance.authenticated);
		Assert.Equal(new[] { "achievements", "leaderboard" }, GooglePlayGames.PlayGamesStandIn.ShownUIs);
	}

	/// <summary>Main's Facebook manager keeps Facebook off (J37), so the tools' login is refused even where the SDK would let the player in; each button closes the overlay.</summary>
	[Fact]
	public void The_facebook_buttons_are_refused_while_facebook_is_off_and_close_the_overlay()
	{
		StartDebugBuild();
		var facebook = Singleton<Facebook.FacebookManagerBase<BR.Facebook.BusUserData>>.Instance;
		Facebook.Unity.FacebookStandIn.LoginSucceeds = true;

		Press("BtnDebug");
		Press("BtnFacebookLogin");
		Engine.Frames(2);
		Assert.False(facebook.isPlayerLogged);
		Assert.False(OverlayPart("DebugBase/PanelContent").activeSelf);
		Assert.Equal(1f, Time.timeScale);

		Press("BtnDebug");
		Press("BtnFacebookScore");
		Engine.Frames(3);
		Assert.Empty(Facebook.Unity.FacebookStandIn.ApiCalls);

		Press("BtnDebug");
		Press("BtnFacebookLogout");
		Assert.False(facebook.isPlayerLogged);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>The push ignoring the server goes back to the default order (the starter pack first) and its timings.</summary>
	[Fact]
	public void The_push_ignoring_the_server_shows_the_default_order()
	{
		RemoteSettings("{ \"push_order\": \"coinspack\", \"iap_offer_packs\": \"\" }");
		StartDebugBuild();
		Press("BtnDebug");

		// The server's order has only the coins pack, and the server offers no coins pack: nothing is pushed.
		Press("BtnForcePush");
		Engine.Frames(2);
		Assert.Equal(ConstGUI.mainMenu, GUIManager.instance.currentGUIId);
		Assert.Equal("coinspack", FilePlayerPrefs.GetString("Push_order"));

		Press("BtnForcePushIgnoreServer");
		Engine.Frames(2);
		Assert.Equal(ConstGUI.push, GUIManager.instance.currentGUIId);
		Assert.Equal("starterpack1;coinspack;coinspack", FilePlayerPrefs.GetString("Push_order"));
		Assert.Equal(1, FilePlayerPrefs.GetInt("Push_index", 0));
	}

	// ------------------------------------------------------------------ in a game

	[Fact]
	public void In_a_run_the_tools_drop_power_ups_ahead_of_the_runner_and_set_its_lane_switch_animation()
	{
		Engine.IsDebugBuild = true;
		var rules = RunInput.StartEndlessRun();
		Press("BtnDebug");
		var runner = rules.character.transform;
		Vector3 ahead = runner.position + runner.forward;
		bool Dropped(string name) => Object.FindObjectsOfType<PowerUp>().Any(p => p.name == name + "(Clone)" && p.transform.position == ahead);

		// The panel's button and the keys J, K, L drop their pickup ahead (the game's time stands still while the overlay is open).
		Press("BtnPowerUp");
		Assert.True(Dropped("Jetpack"));
		foreach (var key in new[] { KeyCode.J, KeyCode.K, KeyCode.L })
		{
			Engine.PressKey(key);
			Engine.ReleaseKey(key);
		}
		Engine.Frame();
		Assert.True(Dropped("Magnet"));
		Assert.True(Dropped("Boots"));
		Assert.True(Dropped("CoinMultiplier"));
		Press("BtnSkatePark");
		Assert.Contains(Object.FindObjectsOfType<BonusStateSpring>(), s => s.name == "BonusSpring(Clone)" && s.transform.position == runner.position + runner.forward * 6f);

		// The lane switch plays the animation chosen.
		Press("BtnLaneSwitch");
		Press("BtnDebug");
		RunInput.SwipeLeft();
		Assert.Equal(DebugScenes.LaneSwitchAnimation, rules.character.armature.animationId);
		AssertNoExceptions();
	}

	[Fact]
	public void In_a_mission_complete_missions_gives_the_level_its_three_stars()
	{
		RemoteSettings("{\"sets_try_popup_levels_probability\": -1}");
		Engine.IsDebugBuild = true;
		RunInput.OpenLevelsMenu();
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel, 10f));
		ScreenInput.Press("BtnContinue");
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameMissions && GUIManager.instance.currentGUI.inputActive
			&& MissionGameRules.current != null && MissionGameRules.current.character != null, 10f));
		var level = MissionGameRules.current.currentLevel;
		Press("BtnDebug");

		Press("BtnCompleteMissions");
		Assert.Equal(3, level.GetNumberStars());
		Assert.Equal(3f, level.progress);

		// Closed: the game goes on to the level's end, which saves the level's three stars.
		Press("BtnDebug");
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverMissions, 3f), "on top: " + GUIManager.instance.currentGUI);
		Assert.Equal(3f, new LevelData(level.levelId).progress);
		AssertNoExceptions();
	}

	// ------------------------------------------------------------------ the saved-values screen

	static DebugUtils.PlayerPrefsElement Row(string key) =>
		OverlayPart("PlayerPrefsPanel/Content").GetComponentsInChildren<DebugUtils.PlayerPrefsElement>(true).Single(e => e.key == key);

	static InputField Field(string key) => Row(key).transform.Find("InputField").GetComponent<InputField>();

	static Toggle Switch(string key) => Row(key).transform.Find("ToggleField").GetComponent<Toggle>();

	static void PressRow(string key, string button) => Row(key).transform.Find(button).GetComponent<Button>().onClick.Invoke();

	[Fact]
	public void The_saved_values_screen_shows_edits_deletes_and_finds_each_saved_key_by_its_type()
	{
		FilePlayerPrefs.SetString("nickname", "Runner");
		FilePlayerPrefs.SetInt("PlayCount", 4);
		FilePlayerPrefs.SetFloat("HighScore", 12.5f);
		FilePlayerPrefs.SetBool("PlayerIsLogged", true);
		StartDebugBuild();
		Press("BtnDebug");
		Press("BtnPlayerPrefs");
		Engine.Frame();
		Assert.False(OverlayPart("DebugBase").activeSelf);

		// Each key shows in the field of its type.
		Assert.Equal(("Runner", InputField.ContentType.Standard), (Field("nickname").text, Field("nickname").contentType));
		Assert.Equal(("4", InputField.ContentType.IntegerNumber), (Field("PlayCount").text, Field("PlayCount").contentType));
		Assert.Equal(("12.5", InputField.ContentType.DecimalNumber), (Field("HighScore").text, Field("HighScore").contentType));
		Assert.True(Switch("PlayerIsLogged").isOn);
		Assert.False(Field("PlayerIsLogged").gameObject.activeSelf);
		Assert.Equal("PlayCount", Row("PlayCount").transform.Find("KeyText").GetComponent<Text>().text);

		// Edited and saved, each in its type.
		Field("PlayCount").text = "7";
		PressRow("PlayCount", "SaveButton");
		Field("HighScore").text = "30.25";
		PressRow("HighScore", "SaveButton");
		Switch("PlayerIsLogged").isOn = false;
		PressRow("PlayerIsLogged", "SaveButton");
		Assert.Equal(7, FilePlayerPrefs.GetInt("PlayCount", 0));
		Assert.Equal(30.25f, FilePlayerPrefs.GetFloat("HighScore", 0f));
		Assert.False(FilePlayerPrefs.GetBool("PlayerIsLogged", true));

		// Reload shows a value changed elsewhere; delete removes the key and shows the type's default.
		FilePlayerPrefs.SetString("nickname", "Other");
		PressRow("nickname", "ReloadButton");
		Assert.Equal("Other", Field("nickname").text);
		PressRow("PlayCount", "DeleteButton");
		Assert.False(FilePlayerPrefs.HasKey("PlayCount"));
		Assert.Equal("0", Field("PlayCount").text);

		// The search keeps the rows whose key holds the text, in any case.
		OverlayPart("PlayerPrefsPanel/Search").GetComponent<InputField>().text = "playc";
		Assert.Equal(new[] { "PlayCount" }, OverlayPart("PlayerPrefsPanel/Content").GetComponentsInChildren<DebugUtils.PlayerPrefsElement>()
			.Select(e => e.key));

		Press("BtnClose");
		Assert.True(OverlayPart("DebugBase").activeSelf);
		Assert.False(OverlayPart("PlayerPrefsPanel").activeSelf);
	}

	// ------------------------------------------------------------------ the customization scene

	static CharacterCustomization Outfit(CharacterType type) =>
		Object.FindObjectsOfType<BusRushCharacter>(true).Single(c => c.characterType == type).GetComponentInChildren<CharacterCustomization>(true);

	[Fact]
	public void The_customization_scene_wears_and_saves_each_characters_parts()
	{
		StartDebugBuild();
		Press("BtnDebug");
		Press("BtnCustomization");
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<CustomizationTest>() != null, 1f));
		Engine.Frame();

		// Roy first: the next head of his list is worn, and kept once set.
		Assert.True(Outfit(CharacterType.Roy).gameObject.activeInHierarchy);
		PressInScene("ChangeHeadRight");
		Assert.Equal("H001C000L000B000", Outfit(CharacterType.Roy).currentPlayerCustomizationSettings);
		Assert.Equal("H000C000L000B000", FilePlayerPrefs.GetString("RoyCustomization"));
		PressInScene("SetHead");
		Assert.Equal("H001C000L000B000", FilePlayerPrefs.GetString("RoyCustomization"));

		// Darryl next, Roy hidden; going left past his first head wraps to his last.
		PressInScene("ChangeCharacter");
		Assert.False(Outfit(CharacterType.Roy).gameObject.activeInHierarchy);
		Assert.True(Outfit(CharacterType.Darryl).gameObject.activeInHierarchy);
		PressInScene("ChangeHeadLeft");
		PressInScene("ChangeHeadLeft");
		PressInScene("SetHead");
		Assert.Equal("H002C000L000B000", FilePlayerPrefs.GetString("DarrylCustomization"));

		// After the last character comes the first again; back goes home.
		PressInScene("ChangeCharacter");
		Assert.True(Outfit(CharacterType.Roy).gameObject.activeInHierarchy);
		PressInScene("GoBackToGame");
		Assert.True(HomeScenes.RunToScene("Home"));
		AssertNoExceptions();
	}
}
