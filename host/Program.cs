// The start: does Unity's part for the boot and no more. It registers the scenes of the build (Scenes.cs) with the
// objects each holds and the serialized values they need, loads the first scene (index 0), runs frames and prints
// the log; it stops once the game's own code has opened the main menu, or after a bounded game time.
using System;
using System.Collections.Generic;
using AlbeTix;
using BR.UI;
using Language;
using UI;
using UnityEngine;

public static class Program
{
    const float MaxSeconds = 120f;

    public static int Main()
    {
        Engine.Reset();
        bool reached = StartToMainMenu(MaxSeconds);
        Console.WriteLine(reached
            ? $"The main menu is open after {Time.unscaledTime:0.00} s of game time (scene \"{UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}\")."
            : $"The main menu did not open within {MaxSeconds} s of game time.");
        return reached ? 0 : 1;
    }

    /// <summary>
    /// Registers the scenes, loads scene 0 and runs frames until the main menu is open (its Start, Focus and OpenGUI
    /// have run); false if it did not open within maxSeconds of game time.
    /// </summary>
    public static bool StartToMainMenu(float maxSeconds = 60f)
    {
        RegisterScenes();
        Engine.LoadSceneNow(0);
        return RunToMainMenu(maxSeconds);
    }

    /// <summary>Runs frames until the main menu GUIManager put on its stack has opened (one frame after it is put there).</summary>
    public static bool RunToMainMenu(float maxSeconds = 60f)
    {
        if (!Engine.RunUntil(MainMenuOnStack, maxSeconds)) return false;
        Engine.Frame();
        return true;
    }

    /// <summary>True while GUIManager has the main menu on its stack (it opens in the frame after it is put there).</summary>
    public static bool MainMenuOnStack() => GUIManager.instance != null && GUIManager.instance.guiStack.Contains(ConstGUI.mainMenu);

    /// <summary>The scenes of the build settings as Unity would load them (the boot flow, Home, the scenes the menu leads to), and the level and outfit assets.</summary>
    public static void RegisterScenes()
    {
        DefineLayers();
        Catalogue.RegisterLevels();
        Catalogue.RegisterOutfits();
        Engine.RegisterScene("sceneZero", 0, BuildBootScene);
        Engine.RegisterScene("sceneAds", 1, () => { });
        Engine.RegisterScene("Main", 3, Scenes.BuildMainScene);
        Engine.RegisterScene("Home", 4, Scenes.BuildHomeScene);
        // "Endless" (5), "Missions" (6) and what a run loads.
        GameScenes.Register();
        // "Multiplayer Lobby" (7), "Multiplayer Server Offline" (8) and the race map.
        RaceScenes.Register();
        // "MiniGame" (9).
        MiniGameScene.Register();
        // "testAds" (2) and the debug overlay's "AvatarTest".
        DebugScenes.Register();
    }

    /// <summary>The project's layers that the code names (its tag manager).</summary>
    public static void DefineLayers()
    {
        Engine.DefineLayer(8, "Character");
        Engine.DefineLayer(9, "Floor");
        Engine.DefineLayer(10, "Obstacle");
        Engine.DefineLayer(11, "UI3D");
    }

    /// <summary>
    /// Scene 0: the boot objects and GameInit, which runs the boot chain. Those that call DontDestroyOnLoad carry their
    /// object across loads; the remote config manager sits on an object of its own and goes with the scene (Main brings
    /// its own). A debug build's boot scene also holds the debug overlay.
    /// </summary>
    public static void BuildBootScene()
    {
        AddBootObjects().AddComponent<GameInit>();
        if (Debug.isDebugBuild) DebugScenes.AddOverlay();
    }

    /// <summary>
    /// The boot scene's objects but GameInit: the "BxAds" object, Firebase remote config and the "GameInit" object
    /// (returned) with the scene director, the game manager (the game scene of each mode), the main-thread dispatcher,
    /// the language set-up and the saved-data settings.
    /// </summary>
    public static GameObject AddBootObjects()
    {
        AddAdsObject();
        AddFirebaseRemoteConfig();

        var boot = new GameObject("GameInit");
        boot.AddComponent<SceneDirector>();
        // The game scene of each mode (GameMode: 0 Endless, 1 Mission, 2 Multiplayer).
        JsonUtility.FromJsonOverwrite("{\"m_modes\":[{\"mode\":0,\"scene\":\"" + Scenes.Endless + "\"},{\"mode\":1,\"scene\":\""
            + Scenes.Missions + "\"},{\"mode\":2,\"scene\":\"" + Scenes.MultiplayerOffline + "\"}]}", boot.AddComponent<GameManager>());
        boot.AddComponent<UnityMainThreadDispatcher>();
        boot.AddComponent<BxNativeLanguage>();
        boot.AddComponent<InitializeLanguage>();
        var prefs = boot.AddComponent<FilePlayerPrefsInitialized>();
        Engine.SetField(prefs, "m_filePlayerPrefsSetting", Engine.CreateAsset<FilePlayerPrefsSetting>(s => s.isEncrypted = true));
        Engine.SetField(prefs, "m_keyToCheck", "SessionCounter");
        Engine.SetField(prefs, "m_listKeys", new List<string> { "SessionCounter", "PlayCount", "PlayEndlessCount",
            "PlayLevelCount", "PlayMultiplayerCount", "CurrentGameMode", "LastSelectedLevel", "LastCompletedTutorialPhase",
            "LastCompletedSkateParkTutorialPhase", "nickname", "instalationDate", "MissionsLoseCount", "MissionsWinCount",
            "EndlessSecondsCount", "numberPickupCollected", "multiplayerEndCount", "multiplayerStartedCount", "HighScore" });
        return boot;
    }

    /// <summary>
    /// The "BxAds" object, named as the native side calls it back: ads, the native remote config, the native message
    /// receiver, and the plugin's analytics and language; the Crashlytics starter.
    /// </summary>
    public static GameObject AddAdsObject()
    {
        var ads = new GameObject("BxAds");
        ads.AddComponent<BxAds>();
        ads.AddComponent<BxRemoteConfig>();
        ads.AddComponent<NativeMessageReceiver>();
        ads.AddComponent<BxAnalytics>();
        ads.AddComponent<BxLanguageNative>();
        ads.AddComponent<FirebaseCrashlyticsManager>();
        return ads;
    }

    /// <summary>Firebase remote config on an object of its own, fetching (not simulating) as a release build does.</summary>
    public static FirebaseRemoteConfigManager AddFirebaseRemoteConfig()
    {
        var manager = new GameObject("FirebaseRemoteConfig").AddComponent<FirebaseRemoteConfigManager>();
        Engine.SetField(manager, "m_SimulateFetch", false);
        return manager;
    }
}
