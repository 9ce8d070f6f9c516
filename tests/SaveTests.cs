using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    /// <summary>
    /// An update from the version that kept progress in PlayerPrefs: the boot moves the listed keys into the save file
    /// (and out of PlayerPrefs; the language stays there) and counts a later session; a sound switch is changed in the
    /// settings. The app goes to the background and is started again: all is read back from the file, which holds no
    /// readable text (encrypted).
    /// </summary>
    [Fact]
    public void J2_SaveAndLoadProgress()
    {
        PlayerPrefs.SetInt("SessionCounter", 3);
        PlayerPrefs.SetString("nickname", "Oldtimer");
        PlayerPrefs.SetInt("PlayCount", 3);
        PlayerPrefs.SetFloat("HighScore", 900.5f);
        PlayerPrefs.SetString("currentLanguage", "English");
        FilePlayerPrefs.SetString("next_daily_gift_datetime", System.DateTime.Now.Ticks.ToString());

        Assert.True(Program.StartToMainMenu());
        Assert.Equal(("Oldtimer", 3, 900.5f), (Configuration.nicknameUser, Configuration.playCount, FilePlayerPrefs.GetFloat("HighScore")));
        Assert.False(PlayerPrefs.HasKey("nickname"));
        Assert.Equal("English", PlayerPrefs.GetString("currentLanguage"));
        Assert.False(PlayerPrefs.HasKey("SessionCounter"));
        Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());
        HomeScenes.Press("BtnConfig");
        ServicesInput.Toggle(ServicesInput.Top<BR.UI.GUIConfig>(ConstGUI.config), "ToggleMusic").isOn = false;

        Relaunch();

        Assert.Equal(("Oldtimer", 3, 900.5f), (Configuration.nicknameUser, Configuration.playCount, FilePlayerPrefs.GetFloat("HighScore")));
        Assert.Equal(2, Configuration.sessionCounter);
        Assert.False(BR.SoundManager.Instance.musicEnabled);
        string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "data.dat"));
        Assert.DoesNotContain("Oldtimer", file);
        Assert.DoesNotContain("HighScore", file);
        AssertNoExceptions();
    }
}
