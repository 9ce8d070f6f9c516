using System.Linq;
using BR.Store;
using BR.UI;
using BusRush.MiniGame;
using Language.Components;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SnakeDriver;
using State = BusRush.MiniGame.GameState;
using SnakeDirection = BusRush.MiniGame.Direction;
using SnakeCollectable = BusRush.MiniGame.CollectableType;
using MiniGameManager = BusRush.MiniGame.GameManager;
using MiniSoundManager = BusRush.MiniGame.SoundManager;

public class MiniGameTests : GameTest
{
    static State GameState => GameStateManager.instance.state;

    /// <summary>
    /// From the start to the main menu (the board's randomness seeded; the mini game's tutorial done in an earlier session
    /// unless a test wants it), then its mini game button: the loading screen loads the scene and the run waits for the
    /// device to be turned to landscape at the prompt; then the countdown run out.
    /// </summary>
    static Game PlayFromMenu(bool tutorialDone = true, int seed = 1)
    {
        Random.InitState(seed);
        if (tutorialDone) FilePlayerPrefs.SetInt("minigame_snake_tutorial_completed", 1);
        HomeScenes.StartToMainMenu();
        Assert.True(HomeScenes.MenuButton("BtnMiniGameSnake").gameObject.activeInHierarchy);
        HomeScenes.Press("BtnMiniGameSnake");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIChangeOrientation, 5f));
        Assert.Equal(Scenes.MiniGame, SceneManager.GetActiveScene().name);
        Engine.RunFor(1f);
        Assert.Equal(State.MainMenu, GameState);
        Assert.Null(Object.FindObjectOfType<GUILoadingIngame>());
        Assert.Equal(ScreenOrientation.Landscape, Screen.orientation);
        Engine.SetDeviceOrientation(DeviceOrientation.LandscapeLeft);
        Assert.True(Engine.RunUntil(() => GameState == State.InGame, 1f));
        Assert.Null(GUIManager.instance.currentGUI);
        Engine.RunFor(2.5f);
        return RunningGame;
    }

    /// <summary>What the inventory holds of a collectable's kind.</summary>
    static float Stock(SnakeCollectable type) => type == SnakeCollectable.premiumCoin
        ? BusInventory.Instance.GetCurrencyStock(CurrencyType.premiumCoin)
        : BusInventory.Instance.GetConsumableProduct(type == SnakeCollectable.board ? ConsumableType.Board : ConsumableType.PickupBox).stock;

    [Fact]
    public void J32_SnakeMiniGame()
    {
        var game = PlayFromMenu(seed: 33);
        var inventory = BusInventory.Instance;
        float coins = inventory.GetCurrencyStock(CurrencyType.virtualCoin);
        Assert.True(Ui("UIIngame/HUDDPad").activeSelf);

        // A touch on the pad back the way it came is refused: on it goes, Down.
        Pad(SnakeDirection.Up);
        Assert.Equal(SnakeDirection.Down, game.nextDirection);

        // Steered by the on-screen pad, it eats the character and grows by it; then picks up the collectable put on the board.
        Assert.True(SteerTo(Food, Pad));
        Assert.Equal(1, game.points);
        Assert.Equal(4, game.snake.NodeCount);
        Assert.Equal("50", Ui("UIIngame/CoinsText").GetComponent<Text>().text);
        var type = Collectable().collectableType;
        float stock = Stock(type);
        Assert.True(SteerTo(() => Collectable()?.gameObject, Pad));
        Engine.Frame();
        Assert.Equal(1, game.collectableGrabbed.Single(c => c.collectableType == type).quantity);
        Assert.Equal("1", Ui("UIIngame/Counter" + type + "/Text").GetComponent<Text>().text);

        // It plays on, taking the power-ups that come, up to the ice (the snake is fast by then): the snake turns ice-blue,
        // then fades back.
        GameObject power = null;
        Assert.True(PlayOn(() => (power = Consumable()) != null && power.name == "Ice(Clone)", 150f));
        Assert.True(SteerTo(() => power, Pad));
        var body = game.snake.GetNode(1).characterController.meshRenderer[0];
        Assert.True(Engine.RunUntil(() => body.material.color.r < 0.5f, 0.5f));
        Assert.True(PlayOn(() => body.material.color.r > 0.9f, 4f));

        // Then a bomb: the snake runs over it; when it goes off, the nodes next to it are lost.
        Assert.True(PlayOn(() => (power = Consumable()) != null && power.name == "Bomb(Clone)", 60f));
        var bomb = Cell(power);
        Assert.True(SteerTo(() => power, Pad));
        int nodes = 0, near = 0;
        Assert.True(PlayOn(() =>
        {
            if (power == null) return true;
            nodes = game.snake.NodeCount;
            near = game.snake.GetNodes().Count(n => System.Math.Abs(n.position.x - bomb.x) <= 1 && System.Math.Abs(n.position.y - bomb.y) <= 1);
            return false;
        }, 6f));
        Assert.True(near > 0);
        Assert.Equal(nodes - near, game.snake.NodeCount);

        // Pause: both sounds off, the tap control chosen; play goes on after the countdown.
        Click("UIIngame/BtnPause");
        Assert.Equal(State.Paused, GameState);
        Assert.True(Ui("UIPause").activeSelf);
        Ui("UIPause/ToggleSfx").GetComponent<Toggle>().isOn = false;
        Ui("UIPause/ToggleMusic").GetComponent<Toggle>().isOn = false;
        Assert.False(MiniSoundManager.instance.sfxEnabled);
        Assert.False(BR.SoundManager.Instance.sfxEnabled);
        Assert.Equal(0, FilePlayerPrefs.GetInt("musicEnabled", 1));
        Assert.False(MiniSoundManager.instance.GetComponents<AudioSource>()[0].isPlaying);
        Click("UIPause/BtnControl" + MiniGameScene.Tap);
        Assert.Equal(MiniGameScene.Tap, FilePlayerPrefs.GetInt("control_selected", -1));
        Click("UIPause/BtnResume");
        Assert.True(Ui("UIIngame/HUDTap").activeSelf);
        Assert.False(Ui("UIIngame/HUDDPad").activeSelf);
        Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 3f));
        Assert.False(MiniSoundManager.instance.GetComponents<AudioSource>()[0].isPlaying);

        // Left alone it runs into the border and dies; the run's coins and collectable go to the inventory.
        Assert.True(Engine.RunUntil(() => GameState == State.GameOver, 20f));
        Assert.True(Ui("UIGameOver").activeSelf);
        Assert.Equal(coins + game.coins, inventory.GetCurrencyStock(CurrencyType.virtualCoin));
        Assert.Equal(stock + game.collectableGrabbed.Single(c => c.collectableType == type).quantity, Stock(type));

        // Home: the prompt to turn the device back; once it is upright, the Home scene and its main menu, upright.
        Click("UIGameOver/BtnHome");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIChangeOrientation, 2f));
        Assert.Equal(Scenes.MiniGame, SceneManager.GetActiveScene().name);
        Engine.SetDeviceOrientation(DeviceOrientation.Portrait);
        Assert.True(Program.RunToMainMenu(5f));
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        AssertNoExceptions();
    }

    /// <summary>
    /// A food pays a power-up charge and the next tick of the spawn clock puts one on the board (this seed rolls the
    /// lightning; no ice while the snake is slow). Steered onto, it takes the tail node, and "$1" rises where that stood.
    /// </summary>
    [Fact]
    public void PowerUp_LightningTakesTheTail()
    {
        var game = PlayFromMenu(seed: 11);
        Assert.True(SteerTo(Food, Dpad));
        Assert.Null(Consumable());
        Assert.True(SteerTo(() => Collectable()?.gameObject, Dpad));
        Assert.True(Engine.RunUntil(() => Consumable() != null, 1f));
        var lightning = Consumable();
        Assert.Equal("Lightning(Clone)", lightning?.name);
        var tail = game.snake.GetNode(3).gameObject;
        Assert.True(SteerTo(Consumable, Dpad));
        Assert.Equal(3, game.snake.NodeCount);
        Assert.DoesNotContain(game.snake.GetNodes(), n => n.gameObject == tail);
        Engine.RunFor(1.2f);
        Assert.True(lightning == null && tail == null);
        Assert.Equal("$1", Object.FindObjectOfType<TextFadeEffect>().GetComponentInChildren<TextMesh>().text);
        AssertNoExceptions();
    }

    /// <summary>The control saved in an earlier session is the HUD shown, and its input turns the snake (heading Down).</summary>
    [Theory]
    [InlineData(MiniGameScene.Swipe, "HUDSwipe", SnakeDirection.Right, SnakeDirection.Right)]
    [InlineData(MiniGameScene.Tap, "HUDTap", SnakeDirection.TurnRight, SnakeDirection.Left)]
    [InlineData(MiniGameScene.Dpad, "HUDDPad", SnakeDirection.Left, SnakeDirection.Left)]
    public void Controls_SavedChoiceTurnsTheSnake(int control, string hud, SnakeDirection input, SnakeDirection turned)
    {
        FilePlayerPrefs.SetInt("control_selected", control);
        var game = PlayFromMenu();
        Assert.Equal(new[] { hud }, new[] { "HUDSwipe", "HUDTap", "HUDDPad" }.Where(h => Ui("UIIngame/" + h).activeSelf));
        // The other controls' input does nothing.
        if (control != MiniGameScene.Dpad) Dpad(SnakeDirection.Left);
        if (control != MiniGameScene.Swipe) Swipe(SnakeDirection.Right);
        Assert.Equal(SnakeDirection.Down, game.nextDirection);

        var (x, y) = Head;
        if (control == MiniGameScene.Swipe) Swipe(input);
        else if (control == MiniGameScene.Tap) Tap(input);
        else Dpad(input);
        Assert.Equal(turned, game.nextDirection);
        Assert.True(Engine.RunUntil(() => Head != (x, y), 1f));
        Assert.Equal((turned == SnakeDirection.Right ? x + 1 : x - 1, y), Head);
        AssertNoExceptions();
    }

    /// <summary>Two turns inside one step both take effect, one step after the other; a turn back is refused.</summary>
    [Fact]
    public void TwoTurnsInOneStep_TakeEffectOnTheNextTwoSteps()
    {
        var game = PlayFromMenu();
        Assert.True(Engine.RunUntil(() => game.currentDirection == SnakeDirection.Down && Head.y == MiniGameScene.Start.y - 1, 1f));
        var (x, y) = Head;
        Dpad(SnakeDirection.Left);
        Dpad(SnakeDirection.Right);
        Dpad(SnakeDirection.Up);
        Assert.Equal(SnakeDirection.Left, game.nextDirection);
        Assert.Equal(SnakeDirection.Up, game.queuedDirection);
        Assert.True(Engine.RunUntil(() => Head != (x, y), 1f));
        Assert.Equal((x - 1, y), Head);
        Assert.True(Engine.RunUntil(() => Head != (x - 1, y), 1f));
        Assert.Equal((x - 1, y + 1), Head);
        Assert.Equal(SnakeDirection.Up, game.currentDirection);
        AssertNoExceptions();
    }

    /// <summary>Running into an obstacle kills: the snake falls apart, the obstacle stays put and the game is over.</summary>
    [Fact]
    public void RunningIntoAnObstacle_EndsTheRun()
    {
        var game = PlayFromMenu();
        var obstacle = Obstacles()[0];
        Assert.False(SteerTo(() => obstacle, Dpad));
        Assert.Equal(State.PreGameOver, GameState);
        Assert.NotEqual(0, game.snake.NodeCount);
        Assert.True(Engine.RunUntil(() => GameState == State.GameOver, 5f));
        Assert.Equal(0, game.snake.NodeCount);
        Assert.True(Ui("UIGameOver").activeSelf);
        Assert.Equal(RigidbodyConstraints.FreezeAll, obstacle.GetComponent<Rigidbody>().constraints);
        AssertNoExceptions();
    }

    /// <summary>Leaving or restarting from the pause pays the run's coins; one goes to the orientation prompt, the other starts a new run.</summary>
    [Theory]
    [InlineData("BtnHome")]
    [InlineData("BtnRestart")]
    public void PauseLeaveOrRestart_PaysTheRun(string button)
    {
        var game = PlayFromMenu();
        float coins = BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin);
        Assert.True(SteerTo(Food, Dpad));
        Click("UIIngame/BtnPause");
        Click("UIPause/" + button);
        Assert.Equal(coins + 50, BusInventory.Instance.GetCurrencyStock(CurrencyType.virtualCoin));
        Engine.Frames(3);
        if (button == "BtnHome")
        {
            Assert.True(GUIManager.instance.currentGUI is GUIChangeOrientation);
            Assert.False(Ui("UIPause").activeSelf);
        }
        else
        {
            Assert.True(game == null);
            Assert.True(Engine.RunUntil(() => GameState == State.InGame, 1f));
            Assert.Equal(0, RunningGame.points);
        }
        AssertNoExceptions();
    }

    /// <summary>The first run is the tutorial: no pause, not even when the app goes to the background; the intro message after the countdown.</summary>
    [Fact]
    public void FirstRun_IsTheTutorial()
    {
        var game = PlayFromMenu(tutorialDone: false);
        Assert.True(game.tutorialMode);
        Assert.False(Ui("UIIngame/BtnPause").activeSelf);
        Engine.ApplicationPause(true);
        Assert.Equal(State.InGame, GameState);
        Assert.True(Ui("UIMessageWindow").activeSelf);
        Assert.Equal("tutorial_snake_minigame_tutorialMessageIntro_lbl", Ui("UIMessageWindow/Text").GetComponent<StringTMSettings>().stringId);
        Assert.Equal(SnakeDirection.None, game.nextDirection);
        AssertNoExceptions();
    }
}
