// Builders for the debug tools' tests (J40): the debug overlay (DebugManager with its FPS counter, on-screen log,
// button panel and saved-values screen) as a debug build's boot scene holds it, the push popup it forces, the scenes its
// buttons load (the customization test scene) and the other test scenes (ads, language, saved values), and the
// other version's overlay (RaltaBex.DebugManager with its FPS settings popup).
using System;
using System.Linq;
using BR.UI;
using DebugUtils;
using Language.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Screens;

public static class DebugToolsScenes
{
	/// <summary>The days the overlay's starter-pack notification button passes (its inspector argument).</summary>
	public const int StarterPackDays = 3;

	/// <summary>The lane-switch animation the overlay's lane-switch button passes (its inspector argument).</summary>
	public const int LaneSwitchAnimation = 2;

	/// <summary>The bus stations of city 1 under Resources ("BusStations/City1/BS00n").</summary>
	public const int BusStationCount = 2;

	/// <summary>
	/// A debug build's start: the build's scenes, with the debug overlay and its event system in the boot scene beside
	/// the boot objects (the overlay keeps itself across loads), the push popup in the screens, then the boot up to the
	/// open main menu.
	/// </summary>
	public static DebugManager StartWithOverlay()
	{
		Program.RegisterScenes();
		Engine.RegisterScene("sceneZero", 0, () => { Program.BuildBootScene(); CreateOverlay(); });
		RegisterBusStations();
		Engine.LoadSceneNow(0);
		Assert.True(Program.RunToMainMenu());
		Screens.Register(ConstGUI.push, PushPopup());
		return UnityEngine.Object.FindObjectOfType<DebugManager>();
	}

	/// <summary>
	/// The overlay built in the scene now, its Start run (with the boot's language set-up, which the overlay's language
	/// button reads, when no boot ran).
	/// </summary>
	public static DebugManager BuildOverlay(params GameObject[] powerUps)
	{
		var overlay = Engine.Build(() =>
		{
			new GameObject("Language").AddComponent<Language.InitializeLanguage>();
			return CreateOverlay(powerUps);
		});
		Engine.Frame();
		return overlay;
	}

	/// <summary>
	/// The overlay: a canvas with DebugManager whose "DebugBase" holds the toggle button, the FPS counter, the log and
	/// the button panel ("PanelContent/ContainerButtons", one button per handler, the log's own buttons in "Panel Log"),
	/// and beside it the saved-values screen ("PlayerPrefsPanel", hidden). powerUps: the prefabs of the H, J, K, L
	/// keys and, fifth, the skate park bonus of the I key.
	/// </summary>
	public static DebugManager CreateOverlay(params GameObject[] powerUps)
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		var root = new GameObject("Debug", typeof(RectTransform));
		root.AddComponent<Canvas>();
		var debug = root.AddComponent<DebugManager>();
		var debugBase = Child(root, "DebugBase");
		Engine.SetField(debug, "m_debugBase", debugBase);
		Button(debugBase, "BtnDebug", debug.ShowHideDebug);
		Child(debugBase, "FPS").AddComponent<Text>().gameObject.AddComponent<FPS>();
		Child(debugBase, "Log").AddComponent<Text>().gameObject.AddComponent<LogScreen>();

		var buttons = Child(Child(debugBase, "PanelContent"), "ContainerButtons");
		Button(buttons, "BtnAddCoins", debug.AddCoins);
		Button(buttons, "BtnCompleteMissions", debug.CompleteMissions);
		Button(buttons, "BtnUnlockLevels", debug.UnlockLevels);
		Button(buttons, "BtnFps", debug.ChangeStateFps);
		Button(buttons, "BtnLog", debug.ChangeStateLog);
		Button(buttons, "BtnLogin", debug.Login);
		Button(buttons, "BtnAchievements", debug.ShowAchievement);
		Button(buttons, "BtnLeaderboard", debug.ShowLeaderboard);
		Button(buttons, "BtnForceMultiplayer", debug.ForceMultiplayer);
		Button(buttons, "BtnMultiplayerOffline", debug.PlayMultiplayerOffline);
		Button(buttons, "BtnCustomization", debug.CharacterCustomization);
		Button(buttons, "BtnStarterPackNotification", () => debug.SetStarterPackNotification(StarterPackDays));
		Button(buttons, "BtnDailyGiftNotification", debug.SetDailyGiftNotification);
		Button(buttons, "BtnForcePush", debug.ForcePush);
		Button(buttons, "BtnForcePushIgnoreServer", debug.ForcePushIgnoreServer);
		Button(buttons, "BtnFacebookLogin", debug.FacebookLogin);
		Button(buttons, "BtnFacebookLogout", debug.FacebookLogout);
		Button(buttons, "BtnFacebookScore", debug.FacebookSetScore);
		Button(buttons, "BtnPlayerPrefs", debug.ShowPlayerPlayerPrefsPanel);
		Button(buttons, "BtnCrash", debug.ForceCrash);
		Button(buttons, "BtnException", debug.ForceThrowException);
		Button(buttons, "BtnSkatePark", debug.InstantiateSkateParkBonus);
		Button(buttons, "BtnPowerUp", debug.InstantiatePowerUp);
		Button(buttons, "BtnLaneSwitch", () => debug.SetLaneSwitchAnimation(LaneSwitchAnimation));
		Engine.SetField(debug, "m_LanguageButtonText", Label(Button(buttons, "BtnLanguage", debug.ChangeLanguageButtonOnClick).gameObject));
		var logButtons = Child(buttons, "Panel Log");
		Engine.SetField(debug, "m_textFilter", Label(Button(logButtons, "BtnFilter", debug.ChangeStateFilter).gameObject));
		Engine.SetField(debug, "m_textCollapse", Label(Button(logButtons, "BtnCollapse", debug.ChangeStateCollapse).gameObject));
		Button(logButtons, "BtnClear", debug.ClearLogs);

		var keys = new[] { "m_PowerUpObj", "m_PowerUpObj1", "m_PowerUpObj2", "m_PowerUpObj3", "m_SkaterParkBonus" };
		for (int i = 0; i < powerUps.Length; i++) Engine.SetField(debug, keys[i], powerUps[i]);

		var panel = Child(root, "PlayerPrefsPanel");
		Engine.SetField(debug, "m_playerPrefsPanel", panel);
		AddPlayerPrefsViewer(panel);
		Button(panel, "BtnClose", debug.HidePlayerPlayerPrefsPanel);
		panel.SetActive(false);
		return debug;
	}

	/// <summary>
	/// The saved-values screen: the search field (each change searches), the rows' content and the row template
	/// (key, text field and toggle wired to the row, save, delete and reload buttons).
	/// </summary>
	public static PlayerPrefsViewer AddPlayerPrefsViewer(GameObject go)
	{
		var viewer = go.AddComponent<PlayerPrefsViewer>();
		var search = Child(go, "Search").AddComponent<InputField>();
		search.onValueChanged.AddListener(_ => viewer.Search());
		Engine.SetField(viewer, "m_searchText", search);
		var content = Child(go, "Content");
		Engine.SetField(viewer, "m_elementContent", content.transform);
		var row = Child(content, "Element");
		var element = row.AddComponent<PlayerPrefsElement>();
		Child(row, "KeyText").AddComponent<Text>();
		Engine.AddPersistentListener<string>(Child(row, "InputField").AddComponent<InputField>().onValueChanged, element.UpdateDataString);
		Engine.AddPersistentListener<bool>(Child(row, "ToggleField").AddComponent<Toggle>().onValueChanged, element.UpdateDataBool);
		Child(row, "SaveButton").AddComponent<Button>();
		Child(row, "DeleteButton").AddComponent<Button>();
		Child(row, "ReloadButton").AddComponent<Button>();
		Engine.SetField(viewer, "m_elementBase", element);
		Button(go, "BtnCloseViewer", viewer.Close);
		return viewer;
	}

	/// <summary>The overlay's button of that name (panel or log buttons, the saved-values screen).</summary>
	public static Button OverlayButton(string name) =>
		UnityEngine.Object.FindObjectOfType<DebugManager>().GetComponentsInChildren<Button>(true).Single(b => b.name == name);

	/// <summary>Presses an overlay button as the player does: it must be on screen.</summary>
	public static void Press(string name)
	{
		var button = OverlayButton(name);
		Assert.True(button.gameObject.activeInHierarchy, name + " is not on screen");
		button.onClick.Invoke();
	}

	/// <summary>Presses the button of that name in the scenes (not the overlay's).</summary>
	public static void PressInScene(string name) =>
		UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == name && b.GetComponentInParent<DebugManager>() == null).onClick.Invoke();

	/// <summary>The overlay's child at that path ("DebugBase/Log"…).</summary>
	public static GameObject OverlayPart(string path) => UnityEngine.Object.FindObjectOfType<DebugManager>().transform.Find(path).gameObject;

	/// <summary>The text the overlay's label of that button shows.</summary>
	public static string Caption(string button) => OverlayButton(button).GetComponentInChildren<Text>(true).text;

	/// <summary>
	/// The push popup (GUI_Push): panel 0 is the starter pack offer (its contents, prices and timer), the panel
	/// PushManager opens for "starterpack1".
	/// </summary>
	public static GameObject PushPopup() => Engine.CreatePrefab("GUIPush", go =>
	{
		go.AddComponent<GUI_Push>();
		var starter = Child(go, "StarterPack1").AddComponent<GUI_PushStarterPack>();
		Engine.SetField(starter, "m_starterPackId", "starterpack1");
		foreach (var field in new[] { "m_coinsText", "m_csmBoardsText", "m_csmJetpackText", "m_premiumCoins" })
		{
			var label = Child(starter.gameObject, field);
			label.AddComponent<TextMeshProUGUI>();
			Engine.SetField(starter, field, label.AddComponent<StringTMSettings>());
		}
		foreach (var field in new[] { "m_lastPriceText", "m_priceText", "m_timeText" })
			Engine.SetField(starter, field, Child(starter.gameObject, field).AddComponent<Text>());
	});

	/// <summary>The bus stations of city 1 under Resources, ids "BS001".., as the project ships them.</summary>
	public static void RegisterBusStations()
	{
		for (int i = 1; i <= BusStationCount; i++)
		{
			string id = "BS" + i.ToString("000");
			Engine.RegisterResource("BusStations/City1/" + id, Engine.CreatePrefab(id, go =>
			{
				var station = go.AddComponent<BusStation>();
				Engine.SetField(station, "m_busStationNumber", i);
				Engine.SetField(station, "m_busStationId", id);
			}));
		}
	}

	// ------------------------------------------------------------------ the customization test scene

	/// <summary>
	/// "AvatarTest", the scene the overlay's customization button loads: CustomizationTest with Roy and Darryl (Roy shown
	/// first); the outfit parts are the catalogue's (host/).
	/// </summary>
	public static void RegisterAvatarTestScene()
	{
		var roy = Scenes.CharacterPrefab(CharacterType.Roy);
		var darryl = Scenes.CharacterPrefab(CharacterType.Darryl);
		Engine.RegisterScene("AvatarTest", 10, () =>
		{
			var characters = new[] { UnityEngine.Object.Instantiate(roy), UnityEngine.Object.Instantiate(darryl) };
			characters[1].SetActive(false);
			var canvas = new GameObject("Canvas", typeof(RectTransform));
			var test = canvas.AddComponent<CustomizationTest>();
			Engine.SetField(test, "m_characters", characters);
			foreach (UnityAction call in new UnityAction[] { test.ChangeCharacter, test.ChangeHeadLeft, test.ChangeHeadRight,
				test.ChangeChestLeft, test.ChangeChestRight, test.SetHead, test.SetChest, test.GoBackToGame })
				Button(canvas, call.Method.Name, call);
		});
	}

	// ------------------------------------------------------------------ the other test scenes

	/// <summary>Scene 2 "testAds": TestAds and its message box, the buttons wired to it.</summary>
	public static TestAds BuildTestAdsScene()
	{
		Engine.RegisterScene("testAds", 2, () =>
		{
			var canvas = new GameObject("Canvas", typeof(RectTransform));
			var ads = canvas.AddComponent<TestAds>();
			ads.msgBox = Child(canvas, "MsgBox").AddComponent<Text>();
			Button(canvas, "BtnInterstitial", ads.ShowInterstitial);
			Button(canvas, "BtnRewarded", ads.ShowRewarded);
			Button(canvas, "BtnShowBanner", ads.ShowBanner);
			Button(canvas, "BtnHideBanner", ads.HideBanner);
		});
		Engine.LoadSceneNow(2);
		Engine.Frame();
		return UnityEngine.Object.FindObjectOfType<TestAds>();
	}

	/// <summary>
	/// The language sample: a LanguageSettings root with two localized texts, the first with a string id, the second
	/// with its own pattern, and TestChangeLanguage with its Spanish and English buttons.
	/// </summary>
	public static TestChangeLanguage BuildLanguageSample(string stringId)
	{
		var sample = Engine.Build(() =>
		{
			var root = new GameObject("LanguageSample", typeof(RectTransform));
			root.AddComponent<Language.LanguageSettings>();
			var test = root.AddComponent<TestChangeLanguage>();
			var withId = Child(root, "WithId");
			withId.AddComponent<Text>();
			var label = withId.AddComponent<StringLanguageSettings>();
			Engine.SetField(label, "m_idString", stringId);
			Engine.SetField(test, "m_setParameterLanguageSettings", label);
			var withText = Child(root, "WithText");
			withText.AddComponent<Text>();
			Engine.SetField(test, "m_setParameterAndTextLanguageSettings", withText.AddComponent<StringLanguageSettings>());
			Button(root, "BtnSpanish", test.ChangeLanguageSpanish);
			Button(root, "BtnEnglish", test.ChangeLanguageEnglish);
			return test;
		});
		Engine.Frame();
		return sample;
	}

	/// <summary>The saved-values sample: FilePlayerPrefsTest with its fields, each field's changes handed to it.</summary>
	public static FilePlayerPrefsTest BuildFilePlayerPrefsSample()
	{
		var sample = Engine.Build(() =>
		{
			var root = new GameObject("FilePlayerPrefsTest", typeof(RectTransform));
			var test = root.AddComponent<FilePlayerPrefsTest>();
			var stringText = Child(root, "String").AddComponent<InputField>();
			var integerText = Child(root, "Integer").AddComponent<InputField>();
			integerText.contentType = InputField.ContentType.IntegerNumber;
			var floatText = Child(root, "Float").AddComponent<InputField>();
			floatText.contentType = InputField.ContentType.DecimalNumber;
			var boolToggle = Child(root, "Bool").AddComponent<Toggle>();
			Engine.AddPersistentListener<string>(stringText.onValueChanged, test.StringDataUpdate);
			Engine.AddPersistentListener<string>(integerText.onValueChanged, test.IntergerDataUpdate);
			Engine.AddPersistentListener<string>(floatText.onValueChanged, test.FloatDataUpdate);
			Engine.AddPersistentListener<bool>(boolToggle.onValueChanged, test.BoolDataUpdate);
			Engine.SetField(test, "m_stringText", stringText);
			Engine.SetField(test, "m_integerText", integerText);
			Engine.SetField(test, "m_floatText", floatText);
			Engine.SetField(test, "m_boolText", boolToggle);
			Engine.SetField(test, "m_encryptDataIndicator", Child(root, "Encrypted").AddComponent<Toggle>());
			Button(root, "BtnSave", test.Save);
			Button(root, "BtnLoad", test.Load);
			return test;
		});
		Engine.Frame();
		return sample;
	}

	// ------------------------------------------------------------------ the other version's overlay

	/// <summary>
	/// RaltaBex.DebugManager: the menu button and content (FPS, FPS settings, log and inspector buttons with their
	/// labels), the overlay panel the tools go in, the extra-settings panel, the FPS settings popup (FPSPopup: on
	/// toggle and the module dropdowns, inactive), and the prefabs of the tools (Graphy, log, inspector) and of the
	/// extension whose "Buttons" join the menu.
	/// </summary>
	public static RaltaBex.DebugManager BuildRaltaBexOverlay()
	{
		var graphy = Engine.CreatePrefab("Graphy", go => go.AddComponent<Tayx.Graphy.GraphyManager>());
		var log = Engine.CreatePrefab("LogViewer", go => go.AddComponent<Text>());
		var inspector = Engine.CreatePrefab("Inspector", go => go.AddComponent<Text>());
		var extension = Engine.CreatePrefab("Extension", go =>
		{
			var extensionButtons = Child(go, "Buttons");
			Child(extensionButtons, "BtnExtra1").AddComponent<Button>();
			Child(extensionButtons, "BtnExtra2").AddComponent<Button>();
		});
		var overlay = Engine.Build(() =>
		{
			var root = new GameObject("RaltaBexDebug", typeof(RectTransform));
			root.AddComponent<Canvas>();
			var debug = root.AddComponent<RaltaBex.DebugManager>();
			Engine.SetField(debug, "m_FpsGo", graphy.GetComponent<Tayx.Graphy.GraphyManager>());
			Engine.SetField(debug, "m_LogGo", log);
			Engine.SetField(debug, "m_InspectorGo", inspector);
			Engine.SetField(debug, "m_ExtensionGo", extension);
			Engine.SetField(debug, "m_PanelExtension", Child(root, "PanelExtension").transform);
			Button(root, "BtnMenu", debug.ChangeShowButtonState);
			var menu = Child(root, "MenuContent");
			Engine.SetField(debug, "m_MenuContent", menu.transform);
			Engine.SetField(debug, "m_PanelExtraSettings", Child(menu, "PanelExtraSettings").transform);
			var menuButtons = Child(menu, "ButtonContent");
			Engine.SetField(debug, "m_ButtonContent", menuButtons.transform);
			Engine.SetField(debug, "m_FpsText", Label(Button(menuButtons, "BtnFps", debug.ChangeFpsSettings).gameObject));
			Engine.SetField(debug, "m_LogText", Label(Button(menuButtons, "BtnLog", debug.ChangeLogState).gameObject));
			Engine.SetField(debug, "m_InspectorText", Label(Button(menuButtons, "BtnInspector", debug.ChangeInspectorState).gameObject));

			var popupGo = Child(root, "FpsSettings");
			var popup = popupGo.AddComponent<RaltaBex.FPSPopup>();
			var on = Child(popupGo, "FpsActived").AddComponent<Toggle>();
			Engine.AddPersistentListener<bool>(on.onValueChanged, popup.FpsActiveChange);
			Engine.SetField(popup, "m_FpsActived", on);
			Dropdown(popupGo, popup, "m_GraphPosition", popup.GraphPositionChanged, typeof(Tayx.Graphy.GraphyManager.ModulePosition));
			Dropdown(popupGo, popup, "m_FpsModule", popup.FpsModuleChanged, typeof(Tayx.Graphy.GraphyManager.ModuleState));
			Dropdown(popupGo, popup, "m_AudioModule", popup.AudioModuleChanged, typeof(Tayx.Graphy.GraphyManager.ModuleState));
			Dropdown(popupGo, popup, "m_RamModule", popup.RamModuleChanged, typeof(Tayx.Graphy.GraphyManager.ModuleState));
			Dropdown(popupGo, popup, "m_AdvancePosition", popup.AdvancePositionChanged, typeof(Tayx.Graphy.GraphyManager.ModulePosition));
			Dropdown(popupGo, popup, "m_AdvanceModule", popup.AdvanceModuleChanged, typeof(Tayx.Graphy.GraphyManager.ModuleState));
			Button(popupGo, "BtnClose", debug.CloseFpsSettings);
			Engine.SetField(debug, "m_FpsSettings", popupGo);
			popupGo.SetActive(false);
			return debug;
		});
		Engine.Frame();
		return overlay;
	}

	/// <summary>A dropdown of the popup with one option per value of the enum, its changes handed to call.</summary>
	static void Dropdown(GameObject popupGo, RaltaBex.FPSPopup popup, string field, UnityAction<int> call, Type options)
	{
		var dropdown = Child(popupGo, field).AddComponent<Dropdown>();
		dropdown.options = Enum.GetNames(options).Select(n => new Dropdown.OptionData(n)).ToList();
		Engine.AddPersistentListener(dropdown.onValueChanged, call);
		Engine.SetField(popup, field, dropdown);
	}

	// ------------------------------------------------------------------ parts

	/// <summary>A button (with its image) whose onClick calls call (the inspector's wiring; a runtime call for one with an argument).</summary>
	public static Button Button(GameObject parent, string name, UnityAction call)
	{
		var go = Child(parent, name);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		if (call.Target is UnityEngine.Object && !call.Method.Name.Contains("<")) Engine.AddPersistentListener(button.onClick, call);
		else button.onClick.AddListener(call);
		return button;
	}

	/// <summary>The label of a button (a child text).</summary>
	static Text Label(GameObject button) => Child(button, "Text").AddComponent<Text>();
}
