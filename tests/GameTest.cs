using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a clean engine (fresh persistentDataPath, no objects, no scenes), no Messenger
/// listeners left by an earlier test, FilePlayerPrefs back to its defaults and no settings file, Configuration's
/// values read again from them, and the game's other static state as a new launch finds it (NewLaunch).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        Engine.EchoLogToConsole = false;
        Engine.PhysicsStep = PhysicsSteps.Step;
        PhysicsSteps.Reset();
        CleanStart(false);
    }

    /// <summary>
    /// A new launch of the app on this device, as a player makes it: the app goes to the background (the game saves what
    /// it saves then) and is killed there, then starts again from scene 0 to the open main menu with the same saved data
    /// (persistentDataPath) and remote settings.
    /// </summary>
    protected static void Relaunch()
    {
        Engine.ApplicationPause(true);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Application.persistentDataPath);
        CleanStart(true);
        Xunit.Assert.True(Program.StartToMainMenu());
    }

    /// <summary>The engine and the game's static state as a new process finds them; savedData: the saved file stays to be read.</summary>
    static void CleanStart(bool savedData)
    {
        Engine.Reset();
        ((IDictionary)Static(typeof(Messenger), "s_listeners").GetValue(null)).Clear();
        FilePlayerPrefs.FileName = "data.dat";
        FilePlayerPrefs.IsEncryptData = false;
        FilePlayerPrefs.AutoSaveData = false;
        FilePlayerPrefs.ResetFilePrefs();
        if (savedData) Static(typeof(Configuration), "m_loaded").SetValue(null, false);
        else foreach (PlayerPrefsEntry entry in (IEnumerable)Static(typeof(Configuration), "m_entriesToSave").GetValue(null)) entry.RetrieveValue();
        NewLaunch();
    }

    /// <summary>
    /// The static state a new start of the app begins without (the engine's and the saved data are the test's): the
    /// language manager and its strings, the rate prompt's once-per-session flag, the remote coin amounts Configuration
    /// keeps, the notification adapter, the
    /// multiplayer session.
    /// </summary>
    protected static void NewLaunch()
    {
        Static(typeof(Language.LanguageSettings), "languageManager").SetValue(null, null);
        Static(typeof(Language.LanguageSettings), "languageDAO").SetValue(null, null);
        Static(typeof(Language.LanguageSettings), "isInitialized").SetValue(null, false);
        Static(typeof(BR.UI.GUIRate), "rateShowedThisSession").SetValue(null, false);
        Static(typeof(Configuration), "m_numberCoins").SetValue(null, Static(typeof(Configuration), "DEFAULT_NUMBER_COINS").GetValue(null));
        Static(typeof(Configuration), "m_numberCoinsToRevive").SetValue(null, Static(typeof(Configuration), "DEFAULT_NUMBER_COINS_TO_REVIVE").GetValue(null));
        Static(typeof(NotificationsAdapter), "s_instance").SetValue(null, null);
        BR.Multiplayer.MultiplayerSessionManager.currentSession = null;
    }

    static FieldInfo Static(Type type, string field) => type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static);

    public virtual void Dispose()
    {
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
    }

    /// <summary>The game's scripts threw nothing (the engine logs what a script throws as a line starting with "Exception").</summary>
    protected static void AssertNoExceptions() =>
        Xunit.Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));

    /// <summary>Writes the remote-config settings file that the stand-ins serve.</summary>
    protected static void RemoteSettings(string json)
    {
        string path = Path.Combine(Application.persistentDataPath, "remote-config.json");
        File.WriteAllText(path, json);
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", path);
    }
}
