using System.Linq;
using Bridadex;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DebugToolsScenes;

public class DebugToolsTests : GameTest
{
	static string LogText() => OverlayPart("DebugBase/Log").GetComponent<Text>().text;

	static (string, int)[] Scheduled() => BxAdsNativePlugin.Notifications.Select(n => (n.description, n.time / (24 * 60 * 60 * 1000))).OrderBy(n => n.Item2).ToArray();

	// ------------------------------------------------------------------ J40 debug tools

	[Fact]
	public void J40_DebugTools()
	{
		StartWithOverlay();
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
		Assert.All(Enumerable.Range(1, BusStationCount), i => Assert.True(BusStation.Load("City1/BS00" + i).unlocked));

		// The reminders are scheduled now.
		Press("BtnDailyGiftNotification");
		Press("BtnStarterPackNotification");
		Assert.Contains(("Your daily gift is waiting.", 1), Scheduled());
		Assert.Contains(("The starter pack is on offer.", StarterPackDays - 1), Scheduled());

		// The on-screen log shows the tools' own lines: sign-in fails here.
		Press("BtnLog");
		Assert.True(OverlayPart("DebugBase/PanelContent/ContainerButtons/Panel Log").activeSelf);
		Press("BtnLogin");
		Engine.Frames(2);
		Assert.Contains(" Error en el Logeo", LogText());

		// On the main menu the push shows the starter pack; pressed again on the push, nothing more is pushed.
		Press("BtnForcePush");
		Engine.Frames(2);
		Assert.Equal(ConstGUI.push, GUIManager.instance.currentGUIId);
		Assert.True(GUIManager.instance.currentGUI.GetComponentInChildren<GUI_PushStarterPack>().gameObject.activeSelf);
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
		Assert.Empty(Exceptions());
	}

	static string[] Exceptions() => Engine.Log.Where(l => l.StartsWith("Exception")).ToArray();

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
		BuildOverlay();

		Assert.Equal(shown, OverlayPart("DebugBase/FPS").activeSelf);
		Assert.Equal(shown, OverlayPart("DebugBase/Log").activeSelf);
		Assert.Equal(shown, OverlayPart("DebugBase/PanelContent/ContainerButtons/Panel Log").activeSelf);
		Assert.False(OverlayPart("DebugBase/PanelContent").activeSelf);
	}

	[Fact]
	public void A_scene_that_brings_another_overlay_keeps_the_first_with_its_switches()
	{
		var first = BuildOverlay();
		Press("BtnDebug");
		Press("BtnFps");
		Assert.Equal("1", PlayerPrefs.GetString("isShowFPS", "0"));

		Engine.Build(() => CreateOverlay());
		Engine.Frame();

		Assert.Same(first, Assert.Single(Object.FindObjectsOfType<DebugManager>()));
		Assert.True(OverlayPart("DebugBase/FPS").activeSelf);
		Assert.True(OverlayPart("DebugBase/PanelContent").activeSelf);
		Press("BtnFps");
		Assert.False(OverlayPart("DebugBase/FPS").activeSelf);
		Assert.Equal("0", PlayerPrefs.GetString("isShowFPS", "1"));
	}

	/// <summary>The counter shows the frames per real second, whatever the game's time scale, the overlay's pause included.</summary>
	[Theory]
	[InlineData(60, 1f, false)]
	[InlineData(30, 0.5f, false)]
	[InlineData(60, 1f, true)]
	public void The_fps_counter_shows_the_real_frame_rate(int fps, float timeScale, bool paused)
	{
		PlayerPrefs.SetString("isShowFPS", "1");
		BuildOverlay();
		Time.timeScale = timeScale;
		Engine.RunFor(1f, 1f / fps);
		if (paused)
		{
			Press("BtnDebug");
			Engine.Frames(10, 1f / fps);
			Press("BtnDebug");
		}

		var readings = new System.Collections.Generic.HashSet<string>();
		for (int i = 0; i < 2 * fps; i++)
		{
			Engine.Frame(1f / fps);
			readings.Add(OverlayPart("DebugBase/FPS").GetComponent<Text>().text);
		}
		Assert.Equal(new[] { "FPS: " + fps }, readings);
	}

	[Fact]
	public void The_log_filters_collapses_and_clears_and_keeps_its_switches_for_the_next_start()
	{
		PlayerPrefs.SetString("isShowLog", "1");
		BuildOverlay();
		Debug.Log("LogScreen Ready");
		Debug.Log("plain line");
		Debug.LogError("LogScreen Failed");
		Engine.Frame();

		// Only the lines marked for the log, without the mark, in their type's colour.
		Assert.Equal("- <color=White> Ready</color>\n- <color=Red> Failed</color>\n", LogText());
		Assert.Equal("Show All Logs", Caption("BtnFilter"));

		Press("BtnDebug");
		Press("BtnFilter");
		Assert.Contains("- <color=White>plain line</color>\n", LogText());
		Assert.Equal("Show Only Custom (LogScreen)", Caption("BtnFilter"));

		// Collapsed: one line per message with its repeats after the first.
		Debug.Log("LogScreen Ready");
		Debug.Log("LogScreen Ready");
		Press("BtnCollapse");
		Assert.Contains("- <color=White>LogScreen Ready     2</color>\n", LogText());
		Assert.Equal("No Collapse Logs", Caption("BtnCollapse"));

		Press("BtnClear");
		Engine.Frame();
		Assert.Equal("", LogText());

		// The next start (the overlay gone, a new one built) shows the switches as they were left.
		Object.DestroyImmediate(Object.FindObjectOfType<DebugManager>().gameObject);
		BuildOverlay();
		Assert.Equal("Show Only Custom (LogScreen)", Caption("BtnFilter"));
		Assert.Equal("No Collapse Logs", Caption("BtnCollapse"));
	}

	// ------------------------------------------------------------------ the handlers' services

	[Fact]
	public void Signed_in_the_tools_show_achievements_and_leaderboard_and_log_the_sign_in()
	{
		PlayerPrefs.SetString("isShowLog", "1");
		StartWithOverlay();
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
		StartWithOverlay();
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
		StartWithOverlay();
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

	[Fact]
	public void The_language_button_cycles_the_supported_languages()
	{
		StartWithOverlay();
		Assert.Equal("LangChan English", Caption("BtnLanguage"));
		Press("BtnDebug");

		Press("BtnLanguage");
		Assert.Equal(Language.SystemLanguage.Spanish, Language.LanguageSettings.currentLanguage);
		Assert.Equal("LangChan Spanish", Caption("BtnLanguage"));

		// The last one goes back to the first.
		Press("BtnLanguage");
		Assert.Equal(Language.SystemLanguage.English, Language.LanguageSettings.currentLanguage);
		Assert.Equal("LangChan English", Caption("BtnLanguage"));
	}

	[Fact]
	public void The_force_multiplayer_button_shows_the_modes_the_server_keeps_hidden()
	{
		StartWithOverlay();
		var panel = Object.FindObjectOfType<GUIMainMenu>().transform.Find("ButtonsPanel");
		var modes = Object.FindObjectOfType<GUIMainMenuButtonsTest>();
		Assert.False(modes.ButtonEnabled);
		Press("BtnDebug");

		Press("BtnForceMultiplayer");

		Assert.True(modes.ButtonEnabled);
		Assert.All(panel.Cast<Transform>(), button => Assert.True(button.gameObject.activeSelf));
	}

	// ------------------------------------------------------------------ in a game

	[Fact]
	public void In_a_run_the_tools_drop_power_ups_ahead_of_the_runner_and_set_its_lane_switch_animation()
	{
		var rules = GameplayScenes.StartEndlessRun();
		var jetpack = GameplayScenes.PowerUpPrefab(CollectableType.Jetpack).gameObject;
		var magnet = GameplayScenes.PowerUpPrefab(CollectableType.Magnet).gameObject;
		var bonus = Engine.CreatePrefab("SkateParkBonus");
		BuildOverlay(jetpack, magnet, null, null, bonus);
		Press("BtnDebug");
		var runner = rules.character.transform;
		Vector3 Ahead(float distance) => runner.position + runner.forward * distance;
		Vector3 Dropped(string name) => Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == name + "(Clone)").position;

		// The panel's button and the keys H..L, I drop their prefab ahead (the game's time stands still while the overlay is open).
		Press("BtnPowerUp");
		Assert.Equal(Ahead(1f), Dropped("Jetpack"));
		foreach (var key in new[] { KeyCode.J, KeyCode.K, KeyCode.I })
		{
			Engine.PressKey(key);
			Engine.ReleaseKey(key);
		}
		Engine.Frame();
		Assert.Equal(Ahead(1f), Dropped("Magnet"));
		Assert.Equal(Ahead(6f), Dropped("SkateParkBonus"));

		// The lane switch plays the animation chosen.
		Press("BtnLaneSwitch");
		Press("BtnDebug");
		GameplayScenes.SwipeLeft();
		Assert.Equal(LaneSwitchAnimation, rules.character.armature.animationId);
		Assert.Empty(Exceptions());
	}

	[Fact]
	public void In_a_mission_complete_missions_gives_the_level_its_three_stars()
	{
		RemoteSettings("{\"sets_try_popup_levels_probability\": -1}");
		GameplayScenes.OpenLevelsMenu("level1", "level2");
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel, 5f));
		GameplayScreens.Press("BtnContinue");
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameMissions && BR.MissionGameRules.current != null
			&& BR.MissionGameRules.current.character != null, 5f));
		var level = BR.MissionGameRules.current.currentLevel;
		BuildOverlay();
		Press("BtnDebug");

		Press("BtnCompleteMissions");
		Assert.Equal(3, level.GetNumberStars());
		Assert.Equal(3f, level.progress);

		// Closed: the game goes on to the level's end.
		Press("BtnDebug");
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverMissions, 3f));
		FilePlayerPrefs.ResetFilePrefs();
		Assert.Equal(3f, new LevelData(level.levelId).progress);
		Assert.Empty(Exceptions());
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
		FilePlayerPrefs.SetFloat("EndlessSecondsCount", 12.5f);
		FilePlayerPrefs.SetBool("PlayerIsLogged", true);
		BuildOverlay();
		Press("BtnDebug");
		Press("BtnPlayerPrefs");
		Engine.Frame();
		Assert.False(OverlayPart("DebugBase").activeSelf);

		// Each key shows in the field of its type.
		Assert.Equal(("Runner", InputField.ContentType.Standard), (Field("nickname").text, Field("nickname").contentType));
		Assert.Equal(("4", InputField.ContentType.IntegerNumber), (Field("PlayCount").text, Field("PlayCount").contentType));
		Assert.Equal(("12.5", InputField.ContentType.DecimalNumber), (Field("EndlessSecondsCount").text, Field("EndlessSecondsCount").contentType));
		Assert.True(Switch("PlayerIsLogged").isOn);
		Assert.False(Field("PlayerIsLogged").gameObject.activeSelf);
		Assert.Equal("PlayCount", Row("PlayCount").transform.Find("KeyText").GetComponent<Text>().text);

		// Edited and saved, each in its type.
		Field("PlayCount").text = "7";
		PressRow("PlayCount", "SaveButton");
		Field("EndlessSecondsCount").text = "30.25";
		PressRow("EndlessSecondsCount", "SaveButton");
		Switch("PlayerIsLogged").isOn = false;
		PressRow("PlayerIsLogged", "SaveButton");
		Assert.Equal(7, FilePlayerPrefs.GetInt("PlayCount", 0));
		Assert.Equal(30.25f, FilePlayerPrefs.GetFloat("EndlessSecondsCount", 0f));
		Assert.False(FilePlayerPrefs.GetBool("PlayerIsLogged", true));

		// Reload shows a value changed elsewhere; delete removes the key and shows the type's default.
		FilePlayerPrefs.SetString("nickname", "Other");
		PressRow("nickname", "ReloadButton");
		Assert.Equal("Other", Field("nickname").text);
		PressRow("PlayCount", "DeleteButton");
		Assert.False(FilePlayerPrefs.HasKey("PlayCount"));
		Assert.Equal("0", Field("PlayCount").text);

		// The search keeps the rows whose key holds the text, in any case.
		OverlayPart("PlayerPrefsPanel/Search").GetComponent<InputField>().text = "play";
		Assert.Equal(new[] { "PlayCount", "PlayerIsLogged" }, OverlayPart("PlayerPrefsPanel/Content").GetComponentsInChildren<DebugUtils.PlayerPrefsElement>()
			.Select(e => e.key).OrderBy(k => k));
		OverlayPart("PlayerPrefsPanel/Search").GetComponent<InputField>().text = "";
		Assert.Equal(4, OverlayPart("PlayerPrefsPanel/Content").GetComponentsInChildren<DebugUtils.PlayerPrefsElement>().Length);

		Press("BtnClose");
		Assert.True(OverlayPart("DebugBase").activeSelf);
		Assert.False(OverlayPart("PlayerPrefsPanel").activeSelf);
	}

	// ------------------------------------------------------------------ the test scenes

	static CharacterCustomization Outfit(CharacterType type) =>
		Object.FindObjectsOfType<BusRushCharacter>(true).Single(c => c.characterType == type).GetComponentInChildren<CharacterCustomization>(true);

	[Fact]
	public void The_customization_scene_wears_and_saves_each_characters_parts()
	{
		StartWithOverlay();
		RegisterAvatarTestScene();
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
		Assert.Empty(Exceptions());
	}

	[Fact]
	public void The_ads_test_scene_shows_what_the_ad_plugin_answers()
	{
		Assert.True(Program.StartToMainMenu());
		BuildTestAdsScene();

		PressInScene("BtnInterstitial");
		Engine.Frames(3);
		Assert.Equal("Interstitial Closed!", Object.FindObjectOfType<TestAds>().msgBox.text);

		PressInScene("BtnShowBanner");
		PressInScene("BtnHideBanner");
		Assert.Equal(new[] { "showBanner", "hideBanner" }, BxAdsNativePlugin.Calls.Skip(BxAdsNativePlugin.Calls.Count - 2));
	}

	[Fact]
	public void The_language_sample_formats_its_texts_and_switches_language()
	{
		BuildOverlay();
		var sample = BuildLanguageSample("global_leveltitle_lbl");
		Text Label(string name) => sample.transform.Find(name).GetComponent<Text>();
		Assert.Equal("Level  MultiLanguageTools", Label("WithId").text);
		Assert.Equal("Hola soy  MultiLanguageTools", Label("WithText").text);

		PressInScene("BtnSpanish");
		Assert.Equal(Language.SystemLanguage.Spanish, Language.LanguageSettings.currentLanguage);
		Assert.Equal("Nivel  MultiLanguageTools", Label("WithId").text);
		Assert.Equal("Hola soy  MultiLanguageTools", Label("WithText").text);

		PressInScene("BtnEnglish");
		Assert.Equal("Level  MultiLanguageTools", Label("WithId").text);
	}

	[Fact]
	public void The_saved_values_sample_saves_to_the_file_and_loads_back()
	{
		var sample = BuildFilePlayerPrefsSample();
		InputField Input(string name) => sample.transform.Find(name).GetComponent<InputField>();
		Input("String").text = "Runner";
		Input("Integer").text = "42";
		Input("Float").text = "2.5";
		sample.transform.Find("Bool").GetComponent<Toggle>().isOn = true;

		PressInScene("BtnSave");
		FilePlayerPrefs.ResetFilePrefs();

		Assert.Equal(("Runner", 42, 2.5f, true), (FilePlayerPrefs.GetString("stringData"), FilePlayerPrefs.GetInt("integerData"),
			FilePlayerPrefs.GetFloat("floatData"), FilePlayerPrefs.GetBool("boolData")));
		Object.DestroyImmediate(sample.gameObject);
		sample = BuildFilePlayerPrefsSample();
		Assert.Equal(("Runner", "42", "2.5"), (Input("String").text, Input("Integer").text, Input("Float").text));
		Assert.True(sample.transform.Find("Bool").GetComponent<Toggle>().isOn);
	}

	// ------------------------------------------------------------------ the other version's overlay

	static Button RaltaBexButton(string name) =>
		Object.FindObjectOfType<RaltaBex.DebugManager>().GetComponentsInChildren<Button>(true).Single(b => b.name == name);

	static void PressRaltaBex(string name)
	{
		var button = RaltaBexButton(name);
		Assert.True(button.gameObject.activeInHierarchy, name + " is not on screen");
		button.onClick.Invoke();
	}

	static string RaltaBexCaption(string name) => RaltaBexButton(name).GetComponentInChildren<Text>().text;

	[Fact]
	public void The_other_versions_overlay_sets_up_the_fps_monitor_and_the_log_from_its_menu()
	{
		var debug = BuildRaltaBexOverlay();
		var menu = debug.transform.Find("MenuContent");
		var tools = debug.transform.Find("PanelExtension");
		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(new[] { "BtnFps", "BtnLog", "BtnInspector", "BtnExtra1", "BtnExtra2" }, menu.Find("ButtonContent").Cast<Transform>().Select(t => t.name));

		PressRaltaBex("BtnMenu");
		Assert.True(debug.isVisibleMenu);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("FPS\n(off)", RaltaBexCaption("BtnFps"));

		// The FPS settings: switched on, graph at the bottom right, the FPS module as text only.
		PressRaltaBex("BtnFps");
		var popup = debug.transform.Find("FpsSettings");
		popup.Find("FpsActived").GetComponent<Toggle>().isOn = true;
		popup.Find("m_GraphPosition").GetComponent<Dropdown>().value = (int)Tayx.Graphy.GraphyManager.ModulePosition.BOTTOM_RIGHT;
		popup.Find("m_FpsModule").GetComponent<Dropdown>().value = (int)Tayx.Graphy.GraphyManager.ModuleState.TEXT;
		PressRaltaBex("BtnClose");
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal("FPS\n(on)", RaltaBexCaption("BtnFps"));
		PressRaltaBex("BtnLog");
		Assert.Equal("Logs\n(on)", RaltaBexCaption("BtnLog"));

		// Closed: the monitor and the log show with those settings, the time runs.
		PressRaltaBex("BtnMenu");
		Engine.Frames(2);
		Assert.Equal(1f, Time.timeScale);
		var graphy = Assert.Single(tools.GetComponentsInChildren<Tayx.Graphy.GraphyManager>());
		Assert.Equal((Tayx.Graphy.GraphyManager.ModulePosition.BOTTOM_RIGHT, Tayx.Graphy.GraphyManager.ModuleState.TEXT,
			Tayx.Graphy.GraphyManager.ModulePosition.BOTTOM_LEFT), (graphy.GraphModulePosition, graphy.FpsModuleState, graphy.AdvancedModulePosition));
		Assert.NotNull(tools.Find("LogViewer(Clone)"));
		Assert.Null(tools.Find("Inspector(Clone)"));

		// Opened again: the monitor goes, the log stays (hidden with the panel).
		PressRaltaBex("BtnMenu");
		Engine.Frame();
		Assert.Empty(tools.GetComponentsInChildren<Tayx.Graphy.GraphyManager>(true));
		Assert.NotNull(tools.Find("LogViewer(Clone)"));
		Assert.False(tools.gameObject.activeSelf);
	}
}
