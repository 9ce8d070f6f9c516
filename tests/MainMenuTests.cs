using System.Linq;
using AlbeTix;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using Xunit;
using static HomeScenes;

public class MainMenuTests : GameTest
{
    /// <summary>
    /// Each mode button once, as the player finds the menu (multiplayer switched on remotely): it leads to the scene or
    /// screen the code names, in its mode and the screen's orientation (the mini game turns it to landscape); endless
    /// before the basic tutorial is done starts the tutorial run.
    /// </summary>
    [Theory]
    [InlineData("BtnModeEndless", false, Scenes.Endless, ConstGUI.ingameEndless, GameMode.Endless, ScreenOrientation.Portrait)]
    [InlineData("BtnModeLevels", true, "Home", ConstGUI.levelsMenu, GameMode.Mission, ScreenOrientation.Portrait)]
    [InlineData("BtnModeMultiplayer", true, "Home", ConstGUI.multiplayerHome, GameMode.Multiplayer, ScreenOrientation.Portrait)]
    [InlineData("BtnMiniGameSnake", true, Scenes.MiniGame, ConstGUI.changeOrientation, GameMode.Endless, ScreenOrientation.Landscape)]
    public void J15_MainMenu(string button, bool tutorialDone, string scene, int screen, GameMode mode, ScreenOrientation orientation)
    {
        RemoteSettings("{\"multiplayer_enabled\": true}");
        if (tutorialDone) TutorialDone();
        StartToMainMenu();
        Assert.True(MenuButton(button).gameObject.activeInHierarchy);

        Press(button);

        Assert.True(RunToScene(scene));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.guiStack.Contains(screen), 10f));
        Engine.Frames(2); // the screen opens in the frame after it is put on the stack
        Assert.DoesNotContain(ConstGUI.mainMenu, Stack());
        Assert.Equal(mode, Configuration.currentGameMode);
        Assert.Equal(orientation, Screen.orientation);
        if (!tutorialDone) Assert.Equal(GameMode.Endless, Configuration.tutorialGameMode);
        Assert.Equal(scene != "Home", Bridadex.BxAdsNativePlugin.InGame);
        AssertNoExceptions();
    }

    /// <summary>
    /// The back key with the exit prompt switched on remotely: the prompt (its yes/no panel without title) opens over the
    /// menu; its Yes leaves the app (the ads layer's exit handling, then the quit).
    /// </summary>
    [Fact]
    public void J15_ExitPrompt()
    {
        RemoteSettings("{\"exitpopup_enable\": true}");
        StartToMainMenu();

        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Engine.ReleaseKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(new[] { ConstGUI.mainMenu, ConstGUI.popupGeneric }, Stack());
        Assert.False(Engine.QuitRequested);

        ScreenInput.Press("BtnYes");

        Assert.True(Engine.RunUntil(() => Engine.QuitRequested, 2f));
        Assert.Equal("OnApplicationExit", Bridadex.BxAdsNativePlugin.Calls.Last());
        AssertNoExceptions();
    }

    /// <summary>Before the basic tutorial is done every mode button starts the tutorial run (in the endless scene) for its mode.</summary>
    [Theory]
    [InlineData("BtnModeLevels", GameMode.Mission)]
    [InlineData("BtnModeMultiplayer", GameMode.Multiplayer)]
    public void TutorialComesFirst(string button, GameMode tutorialMode)
    {
        RemoteSettings("{\"multiplayer_enabled\": true}");
        StartToMainMenu();

        Press(button);

        Assert.True(RunToScene(Scenes.Endless));
        Assert.Equal(tutorialMode, Configuration.tutorialGameMode);
        Assert.Equal(GameMode.Endless, Configuration.currentGameMode);
    }

    /// <summary>
    /// Multiplayer locked until level 3 (remote "true;3") is done: the button only explains the lock, with the level in
    /// its message; once level 3 is done it leads to the multiplayer home.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MultiplayerLock(bool levelDone)
    {
        RemoteSettings("{\"multiplayer_enabled\": true, \"multiplayer_lock_condition\": \"true;3\"}");
        if (levelDone)
        {
            CompleteLevel(3);
            FilePlayerPrefs.SetBool("multiplayer_unlock_pushed", true); // the unlock notice came in an earlier session
        }
        TutorialDone();
        StartToMainMenu();

        Press("BtnModeMultiplayer");
        Engine.Frames(3);

        if (levelDone)
        {
            Assert.Equal(new[] { ConstGUI.multiplayerHome }, Stack());
            Assert.Equal(GameMode.Multiplayer, Configuration.currentGameMode);
        }
        else
        {
            Assert.Equal(new[] { ConstGUI.mainMenu, ConstGUI.popupGeneric }, Stack());
            var popup = GUIManager.instance.currentGUI;
            Assert.Equal("btnmultiplayer_locked_lbl", popup.GetStringExtra("descriptionId"));
            Assert.Equal(new object[] { 3 }, popup.GetObjectExtra<object[]>("params"));
        }
    }

    /// <summary>
    /// At most one popup per opening, in its order: with the multiplayer unlock notice due, neither the daily gift nor
    /// the rate prompt that are also due is shown (the rate is not even considered); the notice shows once, so the next
    /// start shows the daily gift.
    /// </summary>
    [Fact]
    public void OnePopupInItsOrder()
    {
        RemoteSettings("{\"multiplayer_enabled\": true, \"multiplayer_lock_condition\": \"true;1\", \"rate_show_popup\": 1}");
        CompleteLevel(1);
        FilePlayerPrefs.SetInt("PlayCount", 5);

        Assert.True(Program.StartToMainMenu());

        Assert.Equal(new[] { ConstGUI.mainMenu, ConstGUI.popupGeneric }, Stack());
        Assert.Equal("multiplayer_unlocked_lbl", GUIManager.instance.currentGUI.GetStringExtra("descriptionId"));
        Assert.False(FilePlayerPrefs.HasKey("GUINextShowRate"));
        Relaunch();
        Assert.Equal(new[] { ConstGUI.mainMenu, ConstGUI.dailyGift }, Stack());
        AssertNoExceptions();
    }

    /// <summary>The basic tutorial done in an earlier session.</summary>
    static void TutorialDone() => FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)TutorialPhase.Completed);

    /// <summary>Saved state: level n of city 1 unlocked and done with one star.</summary>
    static void CompleteLevel(int number)
    {
        FilePlayerPrefs.SetFloat("LevelData_A" + number.ToString("000") + "_Progress", 1f);
        FilePlayerPrefs.SetInt("LevelData_A" + number.ToString("000") + "_Unlocked", 1);
    }

    /// <summary>The gates: multiplayer shows only when remote config enables it, the mini game unless remote config disables it.</summary>
    [Theory]
    [InlineData("{}", false, true)]
    [InlineData("{\"multiplayer_enabled\": true, \"minigame_snake_enabled\": false}", true, false)]
    public void GatedButtons(string remote, bool multiplayer, bool snake)
    {
        RemoteSettings(remote);
        StartToMainMenu();

        Assert.Equal(multiplayer, MenuButton("BtnModeMultiplayer").gameObject.activeSelf);
        Assert.Equal(snake, MenuButton("BtnMiniGameSnake").gameObject.activeSelf);
        Assert.True(MenuButton("BtnModeEndless").gameObject.activeSelf);
        Assert.True(MenuButton("BtnModeLevels").gameObject.activeSelf);
    }
}
