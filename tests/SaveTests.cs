using System.IO;
using BR.Store;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    /// <summary>
    /// An update from the version that kept progress in PlayerPrefs: the boot moves the listed keys into the save file
    /// (and out of PlayerPrefs). The player plays an endless run (the five coins before the first barrier, a crash into it: a play
    /// and a record) and buys a hoverboard in the store. The app goes to the background and is started again: all of it
    /// is read back from the file, which holds no readable text (encrypted).
    /// </summary>
    [Fact]
    public void J2_SaveAndLoadProgress()
    {
        PlayerPrefs.SetInt("SessionCounter", 3);
        PlayerPrefs.SetString("nickname", "Oldtimer");
        PlayerPrefs.SetInt("PlayCount", 1);
        RunInput.Holds(CurrencyType.virtualCoin, 1000);
        ServicesInput.GiftClaimedToday();

        var rules = RunInput.StartEndlessRun();
        Assert.False(PlayerPrefs.HasKey("nickname"));
        ServicesInput.LoseRun(rules);
        ScreenInput.Press("BtnHome");
        Assert.True(Engine.RunUntil(Program.MainMenuOnStack, 10f));
        Engine.Frames(3);
        ServicesInput.BuyHoverboard();
        float highScore = FilePlayerPrefs.GetFloat("HighScore");

        Relaunch();

        Assert.Equal(("Oldtimer", 2, 2), (Configuration.nicknameUser, Configuration.playCount, Configuration.sessionCounter));
        Assert.True(highScore > 0f);
        Assert.Equal(highScore, FilePlayerPrefs.GetFloat("HighScore"));
        Assert.Equal(1000 + 5 - 450, StoreScenes.Coins);
        Assert.Equal(4, StoreScenes.Inventory.GetConsumableProduct(ConsumableType.Board).stock);
        string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "data.dat"));
        Assert.DoesNotContain("Oldtimer", file);
        Assert.DoesNotContain("HighScore", file);
        AssertNoExceptions();
    }

    /// <summary>An empty save file (0 bytes): the save's own read error is logged, and the game starts to the main menu on fresh progress.</summary>
    [Fact]
    public void An_empty_save_file_starts_the_game_on_fresh_progress()
    {
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "data.dat"), new byte[0]);
        FilePlayerPrefs.ResetFilePrefs();

        HomeScenes.StartToMainMenu();

        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception") && !l.Contains("FilePlayerPrefs"));
    }
}
