// The debug tools: the overlay a debug build's boot scene holds (DebugManager with its FPS counter, on-screen log, button
// panel and saved-values screen, and its event system), and the test scenes of the build ("testAds", "AvatarTest").
using BR;
using BR.UI;
using DebugUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class DebugScenes
{
    /// <summary>The days the overlay's starter-pack notification button passes (its inspector argument).</summary>
    public const int StarterPackDays = 3;

    /// <summary>The lane-switch animation the overlay's lane-switch button passes (its inspector argument).</summary>
    public const int LaneSwitchAnimation = 2;

    /// <summary>
    /// Registers the test scenes: 2 "testAds" (the ads test, third in SceneDirector's first scenes) and "AvatarTest" (the
    /// customization test the overlay's customization button loads).
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("testAds", 2, BuildTestAdsScene);
        var roy = Scenes.CharacterPrefab(CharacterType.Roy);
        var darryl = Scenes.CharacterPrefab(CharacterType.Darryl);
        Engine.RegisterScene("AvatarTest", 10, () => BuildAvatarTestScene(roy, darryl));
    }

    /// <summary>
    /// The debug overlay of a debug build's boot scene (it keeps itself and the event system across loads): a canvas with
    /// DebugManager whose "DebugBase" holds the toggle button, the FPS counter, the log and the button panel
    /// ("PanelContent/ContainerButtons", one button per handler, the log's own buttons in "Panel Log"), and beside it the
    /// saved-values screen ("PlayerPrefsPanel", hidden). The H, J, K, L keys drop the run's power-up pickups.
    /// </summary>
    public static void AddOverlay()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var root = new GameObject("Debug", typeof(RectTransform));
        root.AddComponent<Canvas>();
        var debug = root.AddComponent<DebugManager>();
        var debugBase = Scenes.Child(root, "DebugBase");
        Engine.SetField(debug, "m_debugBase", debugBase);
        Screens.Button(debugBase, "BtnDebug", debug.ShowHideDebug);
        Scenes.Child(debugBase, "FPS").AddComponent<Text>().gameObject.AddComponent<FPS>();
        Scenes.Child(debugBase, "Log").AddComponent<Text>().gameObject.AddComponent<LogScreen>();

        var buttons = Scenes.Child(Scenes.Child(debugBase, "PanelContent"), "ContainerButtons");
        Screens.Button(buttons, "BtnAddCoins", debug.AddCoins);
        Screens.Button(buttons, "BtnCompleteMissions", debug.CompleteMissions);
        Screens.Button(buttons, "BtnUnlockLevels", debug.UnlockLevels);
        Screens.Button(buttons, "BtnFps", debug.ChangeStateFps);
        Screens.Button(buttons, "BtnLog", debug.ChangeStateLog);
        Screens.Button(buttons, "BtnLogin", debug.Login);
        Screens.Button(buttons, "BtnAchievements", debug.ShowAchievement);
        Screens.Button(buttons, "BtnLeaderboard", debug.ShowLeaderboard);
        Screens.Button(buttons, "BtnForceMultiplayer", debug.ForceMultiplayer);
        Screens.Button(buttons, "BtnMultiplayerOffline", debug.PlayMultiplayerOffline);
        Screens.Button(buttons, "BtnCustomization", debug.CharacterCustomization);
        Engine.AddPersistentListener(Screens.Button(buttons, "BtnStarterPackNotification", null).onClick, debug.SetStarterPackNotification, StarterPackDays);
        Screens.Button(buttons, "BtnDailyGiftNotification", debug.SetDailyGiftNotification);
        Screens.Button(buttons, "BtnForcePush", debug.ForcePush);
        Screens.Button(buttons, "BtnForcePushIgnoreServer", debug.ForcePushIgnoreServer);
        Screens.Button(buttons, "BtnFacebookLogin", debug.FacebookLogin);
        Screens.Button(buttons, "BtnFacebookLogout", debug.FacebookLogout);
        Screens.Button(buttons, "BtnFacebookScore", debug.FacebookSetScore);
        Screens.Button(buttons, "BtnPlayerPrefs", debug.ShowPlayerPlayerPrefsPanel);
        Screens.Button(buttons, "BtnCrash", debug.ForceCrash);
        Screens.Button(buttons, "BtnException", debug.ForceThrowException);
        Screens.Button(buttons, "BtnSkatePark", debug.InstantiateSkateParkBonus);
        Screens.Button(buttons, "BtnPowerUp", debug.InstantiatePowerUp);
        Engine.AddPersistentListener(Screens.Button(buttons, "BtnLaneSwitch", null).onClick, debug.SetLaneSwitchAnimation, LaneSwitchAnimation);
        Engine.SetField(debug, "m_LanguageButtonText", Label(Screens.Button(buttons, "BtnLanguage", debug.ChangeLanguageButtonOnClick).gameObject));
        var logButtons = Scenes.Child(buttons, "Panel Log");
        Engine.SetField(debug, "m_textFilter", Label(Screens.Button(logButtons, "BtnFilter", debug.ChangeStateFilter).gameObject));
        Engine.SetField(debug, "m_textCollapse", Label(Screens.Button(logButtons, "BtnCollapse", debug.ChangeStateCollapse).gameObject));
        Screens.Button(logButtons, "BtnClear", debug.ClearLogs);

        Engine.SetField(debug, "m_PowerUpObj", GameScenes.PowerUpPrefab(PowerUpType.Jetpack).gameObject);
        Engine.SetField(debug, "m_PowerUpObj1", GameScenes.PowerUpPrefab(PowerUpType.Magnet).gameObject);
        Engine.SetField(debug, "m_PowerUpObj2", GameScenes.PowerUpPrefab(PowerUpType.Boots).gameObject);
        Engine.SetField(debug, "m_PowerUpObj3", GameScenes.PowerUpPrefab(PowerUpType.CoinMultiplier).gameObject);
        Engine.SetField(debug, "m_SkaterParkBonus", GameScenes.SkateParkSpringPrefab());

        var panel = Scenes.Child(root, "PlayerPrefsPanel");
        Engine.SetField(debug, "m_playerPrefsPanel", panel);
        AddPlayerPrefsViewer(panel);
        Screens.Button(panel, "BtnClose", debug.HidePlayerPlayerPrefsPanel);
        panel.SetActive(false);
    }

    /// <summary>
    /// The saved-values screen: the search field (each change searches), the rows' content and the row template (key,
    /// text field and toggle wired to the row, save, delete and reload buttons).
    /// </summary>
    static void AddPlayerPrefsViewer(GameObject go)
    {
        var viewer = go.AddComponent<PlayerPrefsViewer>();
        var search = Scenes.Child(go, "Search").AddComponent<InputField>();
        Engine.AddPersistentListener(search.onValueChanged, viewer.Search);
        Engine.SetField(viewer, "m_searchText", search);
        var content = Scenes.Child(go, "Content");
        Engine.SetField(viewer, "m_elementContent", content.transform);
        var row = Scenes.Child(content, "Element");
        var element = row.AddComponent<PlayerPrefsElement>();
        Scenes.Child(row, "KeyText").AddComponent<Text>();
        Engine.AddPersistentListener<string>(Scenes.Child(row, "InputField").AddComponent<InputField>().onValueChanged, element.UpdateDataString);
        Engine.AddPersistentListener<bool>(Scenes.Child(row, "ToggleField").AddComponent<Toggle>().onValueChanged, element.UpdateDataBool);
        Scenes.Child(row, "SaveButton").AddComponent<Button>();
        Scenes.Child(row, "DeleteButton").AddComponent<Button>();
        Scenes.Child(row, "ReloadButton").AddComponent<Button>();
        Engine.SetField(viewer, "m_elementBase", element);
        Screens.Button(go, "BtnCloseViewer", viewer.Close);
    }

    /// <summary>The label of a button (a child text).</summary>
    static Text Label(GameObject button) => Scenes.Child(button, "Text").AddComponent<Text>();

    /// <summary>Scene 2 "testAds": TestAds and its message box, the buttons wired to it.</summary>
    static void BuildTestAdsScene()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        var ads = canvas.AddComponent<TestAds>();
        ads.msgBox = Scenes.Child(canvas, "MsgBox").AddComponent<Text>();
        Screens.Button(canvas, "BtnInterstitial", ads.ShowInterstitial);
        Screens.Button(canvas, "BtnRewarded", ads.ShowRewarded);
        Screens.Button(canvas, "BtnShowBanner", ads.ShowBanner);
        Screens.Button(canvas, "BtnHideBanner", ads.HideBanner);
    }

    /// <summary>"AvatarTest": CustomizationTest with Roy and Darryl (Roy shown first), a button per handler.</summary>
    static void BuildAvatarTestScene(GameObject roy, GameObject darryl)
    {
        var characters = new[] { Object.Instantiate(roy), Object.Instantiate(darryl) };
        characters[1].SetActive(false);
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        var test = canvas.AddComponent<CustomizationTest>();
        Engine.SetField(test, "m_characters", characters);
        Screens.Button(canvas, "ChangeCharacter", test.ChangeCharacter);
        Screens.Button(canvas, "ChangeHeadLeft", test.ChangeHeadLeft);
        Screens.Button(canvas, "ChangeHeadRight", test.ChangeHeadRight);
        Screens.Button(canvas, "ChangeChestLeft", test.ChangeChestLeft);
        Screens.Button(canvas, "ChangeChestRight", test.ChangeChestRight);
        Screens.Button(canvas, "SetHead", test.SetHead);
        Screens.Button(canvas, "SetChest", test.SetChest);
        Screens.Button(canvas, "GoBackToGame", test.GoBackToGame);
    }
}
