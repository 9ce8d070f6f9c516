using System.Collections.Generic;
using System.Linq;
using BR;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using Xunit;

/// <summary>The run jobs (J4–J14): a game scene driven as the engine drives it.</summary>
public class GameplayTests : GameTest
{
    public GameplayTests()
    {
        Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception) System.Console.WriteLine(m + "\n" + st); };
    }

    static float Coins(CurrencyType type) => BusInventory.Instance.GetCurrencyStock(type);

    [Fact]
    public void J4_EndlessRun()
    {
        var rules = GameplayScenes.StartEndlessRun();
        var character = rules.character;
        Assert.True(Engine.RunUntil(() => character.motor.isGrounded, 1f));

        GameplayScenes.SwipeLeft();
        Assert.Equal(-1, character.currentLane);
        GameplayScenes.SwipeRight();
        Assert.Equal(0, character.currentLane);
        GameplayScenes.SwipeUp();
        Assert.False(character.motor.isGrounded);
        Engine.RunFor(1f);
        GameplayScenes.SwipeDown();
        Assert.True(character.isCrouching);

        foreach (var coin in GameplayScenes.Coins().Take(3)) GameplayScenes.Touch(character, coin);
        Assert.Equal(3f, rules.coinValue);
        Engine.RunFor(2f);
        Assert.True(rules.distanceValue > 20f);

        // A side hit while switching lanes only bounces the runner back; a front hit loses the run.
        GameplayScenes.SwipeRight();
        Engine.Frame();
        GameplayScenes.SideHit(character, GameplayScenes.Barrier());
        Assert.Equal(0, character.currentLane);
        Assert.False(character.isDead);
        Engine.Frame();
        GameplayScenes.Hit(character, GameplayScenes.Barrier());
        Assert.True(character.isDead);
        float distance = rules.distanceValue;
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIRevive, 2f));

        // Nobody pays the revive: its countdown runs out, the new record is shown and the run is over.
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIHighScore, 5f));
        Assert.Equal(3f, Coins(CurrencyType.virtualCoin));
        Assert.Equal(distance, FilePlayerPrefs.GetFloat("HighScore"));

        Engine.ApplicationPause(true);
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal(1, FilePlayerPrefs.GetInt("PlayCount"));
        Assert.Equal(1, FilePlayerPrefs.GetInt("PlayEndlessCount"));
        Assert.True(FilePlayerPrefs.GetInt("EndlessSecondsCount") >= 4);
        Assert.Empty(GameplayScenes.Exceptions());
    }

    /// <summary>The power-up timers the run announces (CollectableTimerSet), with the game time of each.</summary>
    static List<(CollectableType type, float value, float time)> RecordTimers()
    {
        var timers = new List<(CollectableType, float, float)>();
        Messenger.AddListener<CollectableType, float>(BusEvent.CollectableEvents.CollectableTimerSet, (t, v) => timers.Add((t, v, Time.time)));
        return timers;
    }

    [Theory]
    [InlineData(CollectableType.Magnet, PowerUpUpgradeType.MagnetTime, 0, 8f)]
    [InlineData(CollectableType.Magnet, PowerUpUpgradeType.MagnetTime, 3, 14f)]
    [InlineData(CollectableType.Boots, PowerUpUpgradeType.BootsTime, 2, 8f)]
    [InlineData(CollectableType.CoinMultiplier, PowerUpUpgradeType.MultiplierTime, 4, 15f)]
    [InlineData(CollectableType.Jetpack, PowerUpUpgradeType.JetpackTime, 2, 8f)]
    public void J5_PowerUps(CollectableType type, PowerUpUpgradeType upgrade, int stock, float seconds)
    {
        var rules = GameplayScenes.StartEndlessRun(inventory: i => i.GetUpgradeProduct(upgrade).stock = stock);
        var timers = RecordTimers();
        var pickup = Object.Instantiate(GameplayScenes.PowerUpPrefab(type));
        GameplayScenes.Touch(rules.character, pickup);

        Assert.Equal((type, seconds), (timers[0].type, timers[0].value));
        var powerUp = rules.character.GetComponents<IPowerUp>().Single(p => p.powerUpType == type);
        Assert.True(powerUp.isActive);
        // The jetpack's time runs once it has climbed to its height (the test lifts the body as the engine's physics would).
        if (powerUp is JetpackHandler jetpack)
            rules.character.transform.position = new Vector3(rules.character.transform.position.x, jetpack.jetpackHeight, rules.character.transform.position.z);
        float start = Time.time;
        Assert.True(Engine.RunUntil(() => !powerUp.isActive, seconds + 1f));
        Assert.InRange(Time.time - start, seconds - 0.05f, seconds + 0.1f);
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void Coins_count_double_while_the_multiplier_runs()
    {
        var rules = GameplayScenes.StartEndlessRun();
        var coins = GameplayScenes.Coins();
        GameplayScenes.Touch(rules.character, coins[0]);
        GameplayScenes.Touch(rules.character, Object.Instantiate(GameplayScenes.PowerUpPrefab(CollectableType.CoinMultiplier)));
        GameplayScenes.Touch(rules.character, coins[1]);
        Engine.RunFor(10f);
        GameplayScenes.Touch(rules.character, coins[2]);

        Assert.Equal(1f + 2f + 1f, rules.coinValue);
    }

    [Fact]
    public void J6_HoverboardAndStartBoost()
    {
        var rules = GameplayScenes.StartEndlessRun(inventory: i =>
        {
            i.GetConsumableProduct(ConsumableType.StartBoost).stock = 1;
            i.GetUpgradeProduct(PowerUpUpgradeType.BoardTime).stock = 2;
        });
        var character = rules.character;
        var boards = BusInventory.Instance.GetConsumableProduct(ConsumableType.Board);
        float boardsBefore = boards.stock;

        // Start boost: the button spends one boost and sends the runner up with a jetpack.
        GameplayScreens.Press("BtnStartBoost");
        Assert.Equal(0f, BusInventory.Instance.GetConsumableProduct(ConsumableType.StartBoost).stock);
        Assert.True(character.isJetPackEquipped);
        Assert.False(GameplayScreens.Find("BtnStartBoost").activeSelf);

        // A double tap puts a board on: one board spent, and a front hit only breaks the board.
        var timers = RecordTimers();
        GameplayScenes.Tap();
        GameplayScenes.Tap();
        Assert.Equal(boardsBefore - 1, boards.stock);
        Assert.True(character.isBoardEquipped);
        Assert.Equal((CollectableType.Board, 10f + 2f * 2), (timers[0].type, timers[0].value));
        GameplayScenes.Hit(character, GameplayScenes.Barrier());
        Assert.False(character.isDead);
        Assert.False(character.isBoardEquipped);

        // The next board runs out by itself after its time; then a front hit loses again.
        Engine.Frame();
        GameplayScenes.Tap();
        GameplayScenes.Tap();
        Assert.True(character.isBoardEquipped);
        Engine.RunFor(13.9f);
        Assert.True(character.isBoardEquipped);
        Engine.RunFor(0.2f);
        Assert.False(character.isBoardEquipped);
        Assert.Equal(boardsBefore - 2, boards.stock);
        GameplayScenes.Hit(character, GameplayScenes.Barrier());
        Assert.True(character.isDead);
        Assert.Equal(2f, rules.boardsUsed);
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void A_double_tap_without_boards_puts_none_on()
    {
        var rules = GameplayScenes.StartEndlessRun(inventory: i => i.GetConsumableProduct(ConsumableType.Board).stock = 0);
        GameplayScenes.Tap();
        GameplayScenes.Tap();

        Assert.False(rules.character.isBoardEquipped);
        Assert.False(GameplayScreens.Find("BtnStartBoost").activeSelf);
    }

    [Fact]
    public void J7_BalanceSections()
    {
        Random.InitState(7);
        var rules = GameplayScenes.StartEndlessRun();
        var character = rules.character;
        var section = Object.Instantiate(GameplayScenes.BalanceSectionPrefab());
        Engine.RunFor(1f);

        // On the beam the runner slows to three quarters and a side hit no longer counts.
        GameplayScenes.Touch(character, section);
        Assert.False(character.transform.Find("TouchInput").gameObject.activeSelf);
        Assert.Equal(GameplayScenes.SpeedCurve().Evaluate(character.currentDistance) * 0.75f, character.currentSpeed, 3);
        GameplayScenes.SwipeRight();
        Engine.Frame();
        GameplayScenes.SideHit(character, GameplayScenes.Barrier());
        Engine.Frame();
        GameplayScenes.SideHit(character, GameplayScenes.Barrier());
        Assert.False(character.isDead);

        // Off the beam: full speed and the touch input back.
        GameplayScenes.Leave(character, section);
        Assert.True(character.transform.Find("TouchInput").gameObject.activeSelf);
        Assert.Equal(GameplayScenes.SpeedCurve().Evaluate(character.currentDistance), character.currentSpeed, 3);

        // On the next beam, leaning ever further right tips the runner over: the run is lost.
        GameplayScenes.Touch(character, section);
        for (int tap = 0; tap < 8 && !character.isDead; tap++)
        {
            GameplayScenes.TapAt(Screen.width * 0.75f);
            Engine.RunFor(0.6f);
        }
        Assert.True(character.isDead);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIRevive, 3f));
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void J9_BasicTutorial()
    {
        // A first run: no tutorial phase done yet.
        var rules = GameplayScenes.StartEndlessRun(TutorialPhase.Crouch);
        var character = rules.character;
        Engine.Frames(2);
        var tutorial = Object.FindObjectOfType<GUITutorialEndless>();
        Assert.NotNull(tutorial);
        Assert.False(GameplayScreens.Find("BtnStartBoost").activeSelf);
        // The tutorial's streets carry no obstacles; a hit on one does not lose, and the distance is not counted.
        Assert.Empty(Object.FindObjectsOfType<ObstacleController>());
        var barrier = Object.Instantiate(GameplayScenes.ObstacleModulePrefab("Barrier", 0, 20f)).GetComponentInChildren<BoxCollider>();
        barrier.transform.position = character.transform.position + Vector3.forward * 3f;
        Engine.RunFor(2f);
        GameplayScenes.Hit(character, barrier);
        Assert.False(character.isDead);
        Assert.Equal(0f, rules.distanceValue);

        // The phases (nothing in the game's code starts them: the test plays the tutorial street's part).
        Messenger.Broadcast(BusEvent.TutorialEvents.BasicPhaseStarted, TutorialPhase.Jump);
        Assert.True(tutorial.transform.Find("Jump").gameObject.activeSelf);
        Messenger.Broadcast(BusEvent.TutorialEvents.BasicPhaseStarted, TutorialPhase.Board);
        Assert.NotNull(character.GetComponent<CommonBoardHandler>());
        Messenger.Broadcast(BusEvent.TutorialEvents.BasicPhaseCompleted, TutorialPhase.Board);
        Assert.True(tutorial.transform.Find("Done").gameObject.activeSelf);
        Messenger.Broadcast(BusEvent.TutorialEvents.BasicPhaseCompleted, TutorialPhase.MovementTutorial);

        // The completed tutorial is saved at once; from now on the distance counts and a front hit loses.
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal((int)TutorialPhase.MovementTutorial, FilePlayerPrefs.GetInt("LastCompletedTutorialPhase"));
        Engine.RunFor(2.5f);
        Assert.True(tutorial == null);
        Assert.True(rules.distanceValue > 0f);
        Engine.Frame();
        GameplayScenes.Hit(character, barrier);
        Assert.True(character.isDead);
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void J10_PauseResumeAbort()
    {
        var rules = GameplayScenes.StartEndlessRun();
        var character = rules.character;
        foreach (var coin in GameplayScenes.Coins().Take(2)) GameplayScenes.Touch(character, coin);
        Engine.RunFor(1f);

        GameplayScreens.Press("BtnPause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIPauseEndless, 1f));
        float distance = character.currentDistance;
        Engine.RunFor(2f);
        Assert.Equal(distance, character.currentDistance);

        // Resume: a countdown, then the run goes on at full speed.
        GameplayScreens.Press("BtnResume");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUICounterDown, 1f));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 3f));
        Assert.Equal(1f, Time.timeScale);
        Engine.RunFor(1f);
        Assert.True(character.currentDistance > distance + 5f);

        // Restart from the pause screen aborts the run (its coins are paid) and loads a new one.
        GameplayScreens.Press("BtnPause");
        GameplayScreens.Press("BtnRestart");
        Assert.Equal(2f, Coins(CurrencyType.virtualCoin));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && EndlessGameRules.current != rules
            && EndlessGameRules.current.character != null, 5f));
        Assert.Equal(0f, EndlessGameRules.current.coinValue);
        Assert.Equal(2, Configuration.playCount);
        Assert.Empty(GameplayScenes.Exceptions());
    }

    /// <summary>The runner hits the barrier and the revive screen comes up.</summary>
    static AGUIRevive Crash(EndlessGameRules rules)
    {
        Engine.Frame();
        GameplayScenes.Hit(rules.character, GameplayScenes.Barrier());
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIRevive && GUIManager.instance.currentGUI.inputActive, 3f));
        return GUIManager.instance.currentGUI.GetComponentInChildren<AGUIRevive>();
    }

    [Fact]
    public void J11_Revive()
    {
        var rules = GameplayScenes.StartEndlessRun(inventory: i => i.SetCurrencyStock(CurrencyType.premiumCoin, 4));
        var character = rules.character;
        Engine.RunFor(1f);

        // First revive: 1 premium coin; the obstacles ahead are cleared and the run goes on.
        Crash(rules);
        GameplayScreens.Press("BtnCoins");
        Assert.Equal(3f, Coins(CurrencyType.premiumCoin));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));
        Assert.False(character.isDead);
        Assert.Empty(Object.FindObjectsOfType<ObstacleController>().Where(o => o.GetComponent<BoxCollider>() != null
            && Vector3.Distance(o.transform.position, character.transform.position) < 50f));
        Assert.Equal(1, rules.reviveCount);

        // Second revive costs 2.
        Engine.RunFor(1f);
        GameplayScenes.Hit(character, GameplayScenes.Barrier());
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIRevive && GUIManager.instance.currentGUI.inputActive, 3f));
        GameplayScreens.Press("BtnCoins");
        Assert.Equal(1f, Coins(CurrencyType.premiumCoin));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));

        // A third costs 3, more than is left: the no-premium-coins popup comes up and nothing is charged.
        Engine.RunFor(1f);
        GameplayScenes.Hit(character, GameplayScenes.Barrier());
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIRevive && GUIManager.instance.currentGUI.inputActive, 3f));
        GameplayScreens.Press("BtnCoins");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is NoCoinsGUI, 1f));
        Assert.Equal(1f, Coins(CurrencyType.premiumCoin));
        Assert.True(character.isDead);
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void The_premium_pack_offered_for_a_revive_covers_its_price()
    {
        // The remote config lets the revive sell premium coins directly when the player lacks them.
        RemoteSettings("{\"buy_premium_coin_direct_in_game\": true, \"buy_premium_coin_direct_min_pack\": 0, \"iaps_products_multiplier\": 1}");
        var rules = GameplayScenes.StartEndlessRun(inventory: i => i.SetCurrencyStock(CurrencyType.premiumCoin, 190));
        // Nineteen revives cost 1 + 2 + … + 19 = 190; the twentieth costs 20.
        for (int revive = 1; revive <= 19; revive++)
        {
            Engine.RunFor(2f);
            Crash(rules);
            GameplayScreens.Press("BtnCoins");
            Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));
        }
        Assert.Equal(0f, Coins(CurrencyType.premiumCoin));
        Engine.RunFor(2f);
        Crash(rules);
        GameplayScreens.Press("BtnCoins");

        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is NoCoinsGUI && GameplayScreens.Find("NoPremium").activeSelf, 1f));
        Engine.Frames(2);
        // The packs hold 20, 60 and 150: the first that holds more than the 20 needed is the 60 one.
        Assert.Equal("60", GameplayScreens.Find("NoPremium").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void A_revive_by_rewarded_ad_costs_nothing()
    {
        var rules = GameplayScenes.StartEndlessRun();
        Bridadex.BxAdsNativePlugin.FillRewarded();
        Crash(rules);
        GameplayScreens.Press("BtnVideo");
        Bridadex.BxAdsNativePlugin.CompleteRewardedAd(true);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));
        Assert.False(rules.character.isDead);
        Assert.Equal(ReviveType.RewardedAd, rules.reviveStats.Single().reviveType);
    }

    [Fact]
    public void J12_EndOfAnEndlessRun()
    {
        FilePlayerPrefs.SetFloat("HighScore", 1000f);
        var rules = GameplayScenes.StartEndlessRun();
        foreach (var coin in GameplayScenes.Coins().Take(4)) GameplayScenes.Touch(rules.character, coin);
        Engine.RunFor(1f);

        // Short of the record: the revive runs out into the game-over screen; the record stays.
        var revive = Crash(rules);
        Bridadex.BxAdsNativePlugin.FillRewarded();
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverEndless, 5f));
        Assert.Equal(1000f, FilePlayerPrefs.GetFloat("HighScore"));
        Assert.Equal(4f, Coins(CurrencyType.virtualCoin));

        // Double coins for a rewarded ad.
        GameplayScreens.Press("BtnDoubleCoins");
        Bridadex.BxAdsNativePlugin.CompleteRewardedAd(true);
        Engine.Frames(2);
        Assert.Equal(8f, Coins(CurrencyType.virtualCoin));

        // Restart: a new run in a freshly loaded scene.
        GameplayScreens.Press("BtnRestart");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && EndlessGameRules.current != rules
            && EndlessGameRules.current.character != null, 5f));
        Assert.Equal(8f, Coins(CurrencyType.virtualCoin));
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void A_new_record_is_saved_shown_and_reported()
    {
        FilePlayerPrefs.SetFloat("HighScore", 5f);
        var rules = GameplayScenes.StartEndlessRun();
        // The player signed in to the games service when the game loaded.
        GooglePlayGames.PlayGamesStandIn.SignInSucceeds = true;
        BR.GPGS.SocialManager.Instance.FirstAuthenticate(success => { });
        Engine.RunFor(2f);
        Crash(rules);
        GameplayScreens.Press("BtnCoins"); // no premium coins: the popup; closing it goes back to the countdown
        GameplayScreens.Press("BtnClose");

        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIHighScore, 6f));
        Assert.Equal(rules.distanceValue, FilePlayerPrefs.GetFloat("HighScore"));
        Engine.Frame();
        Assert.Equal((long)rules.distanceValue, GooglePlayGames.PlayGamesStandIn.Scores.Single().Value);
        GameplayScreens.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverEndless, 1f));
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void J13_Missions()
    {
        // No try-a-set popup before a level (its chance is remote config).
        RemoteSettings("{\"sets_try_popup_levels_probability\": -1}");
        GameplayScenes.OpenLevelsMenu("level1", "level2");

        // First visit: the map's tour ends on level 1, unlocked, and offers it.
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel, 5f));
        Assert.True(new LevelData("level1").unlocked);
        Assert.False(new LevelData("level2").unlocked);

        // Play it: the missions scene loads the level; three coins make three stars and complete it.
        GameplayScreens.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameMissions && MissionGameRules.current != null
            && MissionGameRules.current.character != null, 5f));
        Engine.Frames(2);
        var rules = MissionGameRules.current;
        Assert.Equal("level1", rules.currentLevel.levelId);
        var coins = GameplayScenes.Coins();
        GameplayScenes.Touch(rules.character, coins[0]);
        Assert.Equal(1, rules.currentLevel.GetNumberStars());
        GameplayScenes.Touch(rules.character, coins[1]);
        GameplayScenes.Touch(rules.character, coins[2]);
        Assert.Equal(3f, rules.currentLevel.progress);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverMissions, 3f));
        Assert.Equal(3f, Coins(CurrencyType.virtualCoin));

        // Back on the map: level 1 shows its stars and level 2 is unlocked and offered.
        GameplayScreens.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel && Configuration.lastSelectedMissionLevelId == "level2", 10f));
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal(3f, new LevelData("level1").progress);
        Assert.True(new LevelData("level2").unlocked);
        Assert.Equal(0f, new LevelData("level2").progress);
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Theory]
    [InlineData(0, 0f, 0)]
    [InlineData(3, 0.6f, 0)]
    [InlineData(5, 1f, 1)]
    [InlineData(15, 2.5f, 2)]
    [InlineData(25, 3f, 3)]
    public void A_level_gives_stars_by_its_thresholds(int quantity, float progress, int stars)
    {
        // The remote config sets the level's thresholds, in any order: 5, 10 and 20.
        RemoteSettings("{\"level_stars_level1\": \"10;5;20\"}");
        GameplayScenes.BuildManagers();
        GameplayScenes.RegisterLevels(1);
        var level = Object.Instantiate(Resources.Load<Level>("Levels/level1"));
        level.GetComponentInChildren<ObjectiveCounter>().AddQuantity(quantity);

        Assert.Equal(progress, level.progress, 3);
        Assert.Equal(stars, level.GetNumberStars());
    }

    [Fact]
    public void J14_BusStations()
    {
        RemoteSettings("{\"sets_try_popup_levels_probability\": -1}");
        // Level 1 was just finished with two stars; the map has a bus station before level 2.
        FilePlayerPrefs.SetFloat("LevelData_level1_Progress", 2f);
        FilePlayerPrefs.SetInt("LevelData_level1_Unlocked", 1);
        FilePlayerPrefs.SetString("GUILevelUnlock", "level1");
        GameplayScenes.RegisterBusStation("station1", 500);
        GameplayScenes.OpenLevelsMenu("level1", "station1", "level2");

        // The map unlocks the station and opens it.
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIBusStation, 10f));
        Assert.True(new BusStationData("station1", true).unlocked);

        // The player picks the second ticket and scratches it: the prize is given once.
        GameplayScreens.Press("Ticket2");
        var card = GameplayScreens.Find("Ticket2").GetComponentInChildren<UIBrush>();
        Engine.Frame();
        GameplayScreens.Scratch(card);
        Engine.Frame();
        Assert.Equal(500f, Coins(CurrencyType.virtualCoin));
        Assert.True(new BusStationData("station1", true).claimed);
        Engine.RunFor(1f);
        GameplayScreens.Press("BtnClose");

        // Back on the map, level 2 is unlocked and offered.
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel && Configuration.lastSelectedMissionLevelId == "level2", 10f));
        Assert.True(new LevelData("level2").unlocked);
        Assert.Equal(500f, Coins(CurrencyType.virtualCoin));
        Assert.Empty(GameplayScenes.Exceptions());
    }

    /// <summary>An endless run, basic tutorial done, in a scene that holds the skate park bonus's objects.</summary>
    static EndlessGameRules StartSkateParkSceneRun()
    {
        FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)TutorialPhase.Completed);
        FilePlayerPrefs.SetString("next_daily_gift_datetime", System.DateTime.Now.Ticks.ToString());
        GameplayScenes.BuildManagers();
        var rules = Engine.Build(() => GameplayScenes.CreateEndlessScene(true));
        GUIManager.instance.ReplaceUI(ConstGUI.ingameEndless);
        Engine.RunFor(1f);
        return rules;
    }

    [Fact]
    public void J8_SkateParkBonus()
    {
        FilePlayerPrefs.SetInt("LastCompletedSkateParkTutorialPhase", (int)SkateParkTutorialPhase.Completed);
        var rules = StartSkateParkSceneRun();
        var character = rules.character;
        var spring = Object.Instantiate(GameplayScenes.SkateParkSpringPrefab(300));

        // The spring sends the runner into the skate park: the bonus rules and spawner take over, the skate goes on.
        GameplayScenes.Touch(character, spring);
        Assert.True(rules.IsBonus);
        Assert.IsType<SkateParkBonusRules>(rules.bonusRules);
        Assert.False(GameplayScreens.Find("BtnPause").activeSelf);
        Assert.Equal(ReadControls.InputFlag.None, ReadControls.InputCheck);
        Assert.True(Engine.RunUntil(() => ReadControls.InputCheck != ReadControls.InputFlag.None, 12f));
        Assert.NotNull(character.GetComponentInChildren<Board>());

        // The finish line: the chest rises and opens, its coins are given and the bonus ends.
        var finish = Object.FindObjectOfType<SkateparkFinishLine>();
        GameplayScenes.Touch(character, finish);
        Assert.True(Engine.RunUntil(() => !rules.IsBonus, 40f));
        Assert.Equal(300f, Coins(CurrencyType.virtualCoin));
        Engine.RunFor(3f);
        Assert.NotNull(character.GetComponent<CommonBoardHandler>());
        Assert.Null(character.GetComponentInChildren<Board>());
        Assert.Empty(GameplayScenes.Exceptions());
    }

    [Fact]
    public void J8_SkateParkTutorial()
    {
        var rules = StartSkateParkSceneRun();
        var character = rules.character;
        GameplayScenes.Touch(character, Object.Instantiate(GameplayScenes.SkateParkSpringPrefab(300)));
        var bonus = (SkateParkBonusRules)rules.bonusRules;
        var tutorial = Object.FindObjectOfType<GUITutorialSkatePark>();
        Assert.NotNull(tutorial);
        Engine.RunFor(8f);
        Assert.Equal(ReadControls.InputFlag.None, ReadControls.InputCheck);

        // Each step starts when the runner passes its point (the test moves the body as the engine's physics would):
        // time stops, only the taught swipe opens, and that swipe completes the step and lets time run again.
        var steps = new (ReadControls.InputFlag flag, System.Action swipe)[]
        {
            (ReadControls.InputFlag.Up, GameplayScenes.SwipeUp), (ReadControls.InputFlag.Down, GameplayScenes.SwipeDown),
            (ReadControls.InputFlag.Up, GameplayScenes.SwipeUp), (ReadControls.InputFlag.Down, GameplayScenes.SwipeDown),
            (ReadControls.InputFlag.Up, GameplayScenes.SwipeUp), (ReadControls.InputFlag.Right, GameplayScenes.SwipeRight),
            (ReadControls.InputFlag.Up, GameplayScenes.SwipeUp), (ReadControls.InputFlag.Left, GameplayScenes.SwipeLeft),
            (ReadControls.InputFlag.Up, GameplayScenes.SwipeUp), (ReadControls.InputFlag.Up, GameplayScenes.SwipeUp),
            (ReadControls.InputFlag.Right, GameplayScenes.SwipeRight),
        };
        var completed = new List<SkateParkTutorialPhase>();
        Messenger.AddListener<SkateParkTutorialPhase>((uint)BusEvent.TutorialEvents.SkateParkPhaseCompleted, completed.Add);
        var points = Object.FindObjectsOfType<SkateParkTutorialPoint>().OrderBy(p => p.transform.position.z).ToList();
        for (int i = 0; i < steps.Length; i++)
        {
            var phase = (SkateParkTutorialPhase)i;
            character.transform.position = points[i].transform.position + Vector3.forward * 0.5f;
            Assert.True(Engine.RunUntil(() => ReadControls.InputCheck == steps[i].flag && Time.timeScale == 0f, 2f), phase.ToString());
            Assert.True(tutorial.transform.Find("Step" + (i + 1)).gameObject.activeSelf);
            Assert.Equal(phase, Configuration.lastCompletedSkateParkTutorialPhase);
            steps[i].swipe();
            Assert.Equal(phase, completed.Last());
            Assert.Equal(ReadControls.InputFlag.None, ReadControls.InputCheck);
            Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 2f));
        }

        // The last point ends the tutorial: every input opens, the pause button comes back, the overlay closes; the phase
        // is saved with the settings.
        character.transform.position = points.Last().transform.position + Vector3.forward * 0.5f;
        Engine.Frame();
        Assert.Equal(SkateParkTutorialPhase.Completed, bonus.tutorialPhase);
        Assert.True(ReadControls.InputCheck.HasFlag(ReadControls.InputFlag.Left | ReadControls.InputFlag.Up));
        Assert.True(GameplayScreens.Find("BtnPause").activeSelf);
        Engine.RunFor(3f);
        Assert.True(tutorial == null);
        Engine.ApplicationPause(true);
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal((int)SkateParkTutorialPhase.Completed, FilePlayerPrefs.GetInt("LastCompletedSkateParkTutorialPhase"));
        Assert.Empty(GameplayScenes.Exceptions());
    }
}
