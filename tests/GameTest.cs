using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a clean engine (fresh persistentDataPath, no objects, no scenes), no Messenger
/// listeners left by an earlier test, FilePlayerPrefs back to its defaults and no settings file.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        Engine.EchoLogToConsole = false;
        Engine.Reset();
        ((IDictionary)typeof(Messenger).GetField("s_listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        FilePlayerPrefs.FileName = "data.dat";
        FilePlayerPrefs.IsEncryptData = false;
        FilePlayerPrefs.AutoSaveData = false;
        FilePlayerPrefs.ResetFilePrefs();
    }

    public virtual void Dispose()
    {
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
    }

    /// <summary>Writes the remote-config settings file that the stand-ins serve.</summary>
    protected static void RemoteSettings(string json)
    {
        string path = Path.Combine(Application.persistentDataPath, "remote-config.json");
        File.WriteAllText(path, json);
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", path);
    }
}
