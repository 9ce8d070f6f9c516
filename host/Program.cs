// The start: does Unity's part for the boot and no more. It registers the scenes that the boot flow loads,
// with the objects each holds and the serialized values they need, loads the first scene (index 0), runs
// frames and prints the log; it stops once the game's own code has loaded scene 3 ("Main"), or after a
// bounded game time.
using System;
using System.Collections.Generic;
using AlbeTix;
using Language;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float MaxSeconds = 120f;

    public static int Main()
    {
        Engine.Reset();
        RegisterScenes();
        Engine.LoadSceneNow(0);
        bool reached = Engine.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 3, MaxSeconds);
        Console.WriteLine(reached
            ? $"Boot reached scene 3 \"Main\" after {Time.unscaledTime:0.00} s of game time."
            : $"Boot did not reach scene 3 within {MaxSeconds} s.");
        return reached ? 0 : 1;
    }

    /// <summary>The scenes of the build settings that the boot flow loads, as Unity would load them.</summary>
    public static void RegisterScenes()
    {
        Engine.RegisterScene("sceneZero", 0, BuildBootScene);
        Engine.RegisterScene("sceneAds", 1, () => { });
        Engine.RegisterScene("testAds", 2, () => { });
        Engine.RegisterScene("Main", 3, () => { });
    }

    /// <summary>Scene 0: the boot objects. Those that call DontDestroyOnLoad carry the others across loads.</summary>
    public static void BuildBootScene()
    {
        var ads = new GameObject("BxAds");
        ads.AddComponent<BxAds>();
        ads.AddComponent<BxRemoteConfig>();
        ads.AddComponent<NativeMessageReceiver>();

        var boot = new GameObject("GameInit");
        boot.AddComponent<SceneDirector>();
        boot.AddComponent<GameManager>();
        boot.AddComponent<UnityMainThreadDispatcher>();
        boot.AddComponent<BxNativeLanguage>();
        boot.AddComponent<InitializeLanguage>();
        Engine.SetField(boot.AddComponent<FirebaseRemoteConfigManager>(), "m_SimulateFetch", false);
        var prefs = boot.AddComponent<FilePlayerPrefsInitialized>();
        Engine.SetField(prefs, "m_filePlayerPrefsSetting", Engine.CreateAsset<FilePlayerPrefsSetting>(s => s.isEncrypted = true));
        Engine.SetField(prefs, "m_keyToCheck", "SessionCounter");
        Engine.SetField(prefs, "m_listKeys", new List<string> { "SessionCounter", "PlayCount", "PlayEndlessCount",
            "PlayLevelCount", "PlayMultiplayerCount", "CurrentGameMode", "LastSelectedLevel", "LastCompletedTutorialPhase",
            "LastCompletedSkateParkTutorialPhase", "nickname", "instalationDate", "MissionsLoseCount", "MissionsWinCount",
            "EndlessSecondsCount", "numberPickupCollected", "multiplayerEndCount", "multiplayerStartedCount", "HighScore" });
        boot.AddComponent<GameInit>();
    }
}
