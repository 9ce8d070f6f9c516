using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    /// <summary>The boot's FilePlayerPrefsInitialized with its settings asset, as scene 0 holds it.</summary>
    static void BootPrefs(bool encrypted, params string[] keysToMigrate)
    {
        Engine.Build(() =>
        {
            var prefs = new GameObject("Prefs").AddComponent<FilePlayerPrefsInitialized>();
            Engine.SetField(prefs, "m_filePlayerPrefsSetting", Engine.CreateAsset<FilePlayerPrefsSetting>(s => s.isEncrypted = encrypted));
            Engine.SetField(prefs, "m_keyToCheck", "SessionCounter");
            Engine.SetField(prefs, "m_listKeys", new List<string>(keysToMigrate));
            return prefs;
        });
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J2_SaveAndLoadProgress(bool encrypted)
    {
        BootPrefs(encrypted);
        FilePlayerPrefs.SetString("nickname", "Runner");
        FilePlayerPrefs.SetInt("PlayCount", 12);
        FilePlayerPrefs.SetFloat("HighScore", 1520.5f);
        FilePlayerPrefs.SetBool("removeads", true);
        FilePlayerPrefs.Save();

        // A new launch reads the file again.
        FilePlayerPrefs.ResetFilePrefs();
        BootPrefs(encrypted);

        Assert.Equal("Runner", FilePlayerPrefs.GetString("nickname"));
        Assert.Equal(12, FilePlayerPrefs.GetInt("PlayCount"));
        Assert.Equal(1520.5f, FilePlayerPrefs.GetFloat("HighScore"));
        Assert.True(FilePlayerPrefs.GetBool("removeads"));
        // A value saved as another type reads as the default.
        Assert.Equal(7, FilePlayerPrefs.GetInt("nickname", 7));
        string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "data.dat"));
        Assert.Equal(!encrypted, file.Contains("Runner"));
    }

    [Fact]
    public void Values_not_saved_are_lost_on_a_new_launch()
    {
        BootPrefs(false);
        FilePlayerPrefs.SetInt("PlayCount", 3);

        FilePlayerPrefs.ResetFilePrefs();

        Assert.False(FilePlayerPrefs.HasKey("PlayCount"));
    }

    [Fact]
    public void Configuration_is_saved_when_the_game_pauses()
    {
        BootPrefs(false);
        Engine.Build(() =>
        {
            Program.AddAdsObject();
            return new GameObject("GameManager").AddComponent<GameManager>();
        });
        Engine.Frame();
        Configuration.LoadValues();
        int plays = Configuration.playCount;
        Configuration.playCount = plays + 1;

        Engine.ApplicationPause(false);
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal(plays, FilePlayerPrefs.GetInt("PlayCount"));

        Engine.ApplicationPause(true);
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal(plays + 1, FilePlayerPrefs.GetInt("PlayCount"));
    }

    [Fact]
    public void PlayerPrefs_values_are_migrated_once()
    {
        PlayerPrefs.SetInt("SessionCounter", 4);
        PlayerPrefs.SetString("nickname", "Old");
        PlayerPrefs.SetFloat("HighScore", 900f);

        BootPrefs(false, "SessionCounter", "nickname", "HighScore");

        Assert.Equal(4, FilePlayerPrefs.GetInt("SessionCounter"));
        Assert.Equal("Old", FilePlayerPrefs.GetString("nickname"));
        Assert.Equal(900f, FilePlayerPrefs.GetFloat("HighScore"));
        Assert.False(PlayerPrefs.HasKey("SessionCounter"));

        // The next launch finds the save version set and leaves the file as it is.
        PlayerPrefs.SetInt("SessionCounter", 99);
        FilePlayerPrefs.ResetFilePrefs();
        BootPrefs(false, "SessionCounter", "nickname", "HighScore");
        Assert.Equal(4, FilePlayerPrefs.GetInt("SessionCounter"));
    }
}
