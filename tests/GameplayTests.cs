using System.Collections.Generic;
using System.Linq;
using BR;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using Xunit;
using static RunInput;

/// <summary>The run jobs (J4–J14), from the program's start and a player's input.</summary>
public class GameplayTests : GameTest
{
    static float Coins(CurrencyType type) => BusInventory.Instance.GetCurrencyStock(type);

    [Fact]
    public void J4_EndlessRun()
    {
        var rules = StartEndlessRun();
        var character = rules.character;
        Assert.True(Engine.RunUntil(() => character.motor.isGrounded, 1f));

        SwipeLeft();
        Assert.Equal(-1, character.currentLane);
        SwipeRight();
        Assert.Equal(0, character.currentLane);
        SwipeUp();
        Assert.False(character.motor.isGrounded);
        Engine.RunFor(1f);
        SwipeDown();
        Assert.True(character.isCrouching);

        foreach (var coin in RunInput.Coins().Take(3)) Touch(character, coin);
        Assert.Equal(3f, rules.coinValue);
        Engine.RunFor(2f);
        Assert.True(rules.distanceValue > 20f);

        // A side hit while switching lanes only bounces the runner back; a front hit loses the run.
        SwipeRight();
        SideHit(character, Barrier());
        Assert.Equal(0, character.currentLane);
        Assert.False(character.isDead);
        // One crash a physics step: the next step clears the guard.
        Engine.RunFor(Time.fixedDeltaTime);
        Hit(character, Barrier());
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
        AssertNoExceptions();
    }

    /// <summary>The power-up timers the run announces (CollectableTimerSet).</summary>
    static List<(CollectableType type, float value)> RecordTimers()
    {
        var timers = new List<(CollectableType, float)>();
        Messenger.AddListener<CollectableType, float>(BusEvent.CollectableEvents.CollectableTimerSet, (t, v) => timers.Add((t, v)));
        return timers;
    }

    /// <summary>The pickup of that power-up the run's prefab list holds, placed where the runner is.</summary>
    static PowerUp PlacePowerUp(OfflineGameRules rules, PowerUpType type) =>
        Object.Instantiate(rules.prefabList.GetPowerUp(type), rules.character.transform.position, Quaternion.identity);

    [Fact]
    public void J5_PowerUps()
    {
        // The player bought levels of the power-up upgrades: each lasts its base time plus a step per level.
        Owns("upgMagnetTime", 3);
        Owns("upgBootsTime", 2);
        Owns("upgMultiplierTime", 4);
        Owns("upgJetpackTime", 2);
        var rules = StartEndlessRun();
        var character = rules.character;
        var timers = RecordTimers();

        // The magnet, boots and coin multiplier pickups, as the runner touches each: the time announced, and it runs out.
        foreach (var (type, seconds) in new[] { (PowerUpType.Magnet, 14f), (PowerUpType.Boots, 8f), (PowerUpType.CoinMultiplier, 15f) })
        {
            timers.Clear();
            Touch(character, PlacePowerUp(rules, type));
            RunsOut(character, timers, seconds);
        }

        // The distance multiplier: for its 10 s the distance counts double, then single again.
        float counted = rules.distanceValue, run = character.currentDistance;
        Touch(character, PlacePowerUp(rules, PowerUpType.DistanceMultiplier));
        Engine.RunFor(9.5f);
        Assert.InRange(rules.distanceValue - counted, 2f * (character.currentDistance - run) - 1f, 2f * (character.currentDistance - run) + 1f);
        Engine.RunFor(1f);
        counted = rules.distanceValue;
        run = character.currentDistance;
        Engine.RunFor(2f);
        Assert.InRange(rules.distanceValue - counted, character.currentDistance - run - 1f, character.currentDistance - run + 1f);

        // The jetpack: its time runs once it has climbed to its height (the test lifts the body as the engine's
        // physics would).
        timers.Clear();
        Touch(character, PlacePowerUp(rules, PowerUpType.Jetpack));
        character.transform.position = new Vector3(character.transform.position.x, character.GetComponent<JetpackHandler>().jetpackHeight, character.transform.position.z);
        RunsOut(character, timers, 8f);
        AssertNoExceptions();
    }

    /// <summary>The power-up the runner just picked up announced that time, is active and runs out after it.</summary>
    static void RunsOut(BusRushCharacter character, List<(CollectableType type, float value)> timers, float seconds)
    {
        var powerUp = character.GetComponents<IPowerUp>().Single(p => p.powerUpType == timers[0].type);
        Assert.Equal(seconds, timers[0].value);
        Assert.True(powerUp.isActive);
        float start = Time.time;
        Assert.True(Engine.RunUntil(() => !powerUp.isActive, seconds + 1f), timers[0].type.ToString());
        Assert.InRange(Time.time - start, seconds - 0.05f, seconds + 0.1f);
    }

    [Fact]
    public void Coins_count_double_while_the_multiplier_runs()
    {
        var rules = StartEndlessRun();
        var coins = RunInput.Coins();
        Touch(rules.character, coins[0]);
        Touch(rules.character, PlacePowerUp(rules, PowerUpType.CoinMultiplier));
        Touch(rules.character, coins[1]);
        Engine.RunFor(10f);
        Touch(rules.character, coins[2]);

        Assert.Equal(1f + 2f + 1f, rules.coinValue);
    }

    [Fact]
    public void J6_HoverboardAndStartBoost()
    {
        // The player owns a start boost, two levels of the board upgrade and the three boards a new player gets.
        Owns("csmStartBoost", 1);
        Owns("upgBoardTime", 2);
        var rules = StartEndlessRun();
        var character = rules.character;
        var boards = BusInventory.Instance.GetConsumableProduct(ConsumableType.Board);

        // Start boost: the button spends the boost and hands the runner the jetpack pickup: it flies.
        ScreenInput.Press("BtnStartBoost");
        Assert.Equal(0f, BusInventory.Instance.GetConsumableProduct(ConsumableType.StartBoost).stock);
        Assert.True(character.isJetPackEquipped);
        Assert.True(character.GetComponent<JetpackHandler>().isActive);
        Assert.False(ScreenInput.Find("BtnStartBoost").activeSelf);
        // Its time runs once it has climbed to its height (the test lifts the body as the engine's physics would).
        character.transform.position = new Vector3(0f, character.GetComponent<JetpackHandler>().jetpackHeight, character.transform.position.z);
        Assert.True(Engine.RunUntil(() => !character.isJetPackEquipped, 10f));

        // A double tap puts a board on: one board spent, and a front hit only breaks the board.
        var timers = RecordTimers();
        Tap();
        Tap();
        Assert.Equal(2f, boards.stock);
        Assert.True(character.isBoardEquipped);
        Assert.Equal((CollectableType.Board, 10f + 2f * 2), timers[0]);
        Hit(character, Barrier());
        Assert.False(character.isDead);
        Assert.False(character.isBoardEquipped);

        // The next board runs out by itself after its time; then a front hit loses.
        Engine.Frame();
        Tap();
        Tap();
        Assert.True(character.isBoardEquipped);
        Engine.RunFor(13.9f);
        Assert.True(character.isBoardEquipped);
        Engine.RunFor(0.2f);
        Assert.False(character.isBoardEquipped);
        Assert.Equal(1f, boards.stock);
        Hit(character, Barrier());
        Assert.True(character.isDead);
        Assert.Equal(2f, rules.boardsUsed);
        AssertNoExceptions();
    }

    [Fact]
    public void A_double_tap_without_boards_puts_none_on()
    {
        Owns("csmBoard", 0);
        var rules = StartEndlessRun();
        Tap();
        Tap();

        Assert.False(rules.character.isBoardEquipped);
    }

    [Fact]
    public void J7_BalanceSections()
    {
        var rules = StartEndlessRun();
        var character = rules.character;
        var section = Object.Instantiate(GameScenes.BalanceSectionPrefab());
        Engine.RunFor(1f);

        // On the beam the runner slows to three quarters and a side hit no longer counts.
        Touch(character, section);
        Assert.False(character.transform.Find("TouchInput").gameObject.activeSelf);
        Assert.Equal(GameScenes.SpeedCurve().Evaluate(character.currentDistance) * 0.75f, character.currentSpeed, 3);
        SwipeRight();
        SideHit(character, Barrier());
        Engine.RunFor(Time.fixedDeltaTime);
        SideHit(character, Barrier());
        Assert.False(character.isDead);

        // Off the beam: full speed and the touch input back.
        Leave(character, section);
        Assert.True(character.transform.Find("TouchInput").gameObject.activeSelf);
        Assert.Equal(GameScenes.SpeedCurve().Evaluate(character.currentDistance), character.currentSpeed, 3);

        // On the next beam, leaning ever further right tips the runner over: the run is lost.
        Touch(character, section);
        for (int tap = 0; tap < 8 && !character.isDead; tap++)
        {
            TapAt(Screen.width * 0.75f);
            Engine.RunFor(0.6f);
        }
        Assert.True(character.isDead);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIRevive, 3f));
        AssertNoExceptions();
    }

    [Fact]
    public void J8_SkateParkBonus()
    {
        var rules = StartEndlessRun();
        var character = rules.character;

        // The street after the first lays the spring: it sends the runner into the skate park, where the bonus rules
        // and spawner take over; a first visit teaches the skate park.
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<BonusStateSpring>() != null, 20f));
        Touch(character, Object.FindObjectOfType<BonusStateSpring>());
        Assert.True(rules.IsBonus);
        var bonus = Assert.IsType<SkateParkBonusRules>(rules.bonusRules);
        Assert.False(ScreenInput.Find("BtnPause").activeSelf);
        var tutorial = Object.FindObjectOfType<GUITutorialSkatePark>();
        Assert.NotNull(tutorial);
        Engine.RunFor(8f);
        Assert.Equal(ReadControls.InputFlag.None, ReadControls.InputCheck);
        Assert.NotNull(character.GetComponentInChildren<Board>());

        // Each step starts when the runner passes its point (the test moves the body as the engine's physics would):
        // time stops, only the taught swipe opens, and that swipe completes the step and lets time run again.
        var steps = new (ReadControls.InputFlag flag, System.Action swipe)[]
        {
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Down, SwipeDown),
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Down, SwipeDown),
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Right, SwipeRight),
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Left, SwipeLeft),
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Up, SwipeUp),
            (ReadControls.InputFlag.Right, SwipeRight),
        };
        var points = Object.FindObjectsOfType<SkateParkTutorialPoint>().OrderBy(p => p.transform.position.z).ToList();
        for (int i = 0; i < steps.Length; i++)
        {
            var phase = (SkateParkTutorialPhase)i;
            character.transform.position = points[i].transform.position + Vector3.forward * 0.5f;
            Assert.True(Engine.RunUntil(() => ReadControls.InputCheck == steps[i].flag && Time.timeScale == 0f, 2f), phase.ToString());
            Assert.True(tutorial.transform.Find("Step" + (i + 1)).gameObject.activeSelf);
            steps[i].swipe();
            Assert.Equal(ReadControls.InputFlag.None, ReadControls.InputCheck);
            Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 2f));
        }

        // The last point ends the tutorial: every input opens, the pause button comes back, the overlay closes; the phase
        // is saved with the settings.
        character.transform.position = points.Last().transform.position + Vector3.forward * 0.5f;
        Engine.Frame();
        Assert.Equal(SkateParkTutorialPhase.Completed, bonus.tutorialPhase);
        Assert.True(ReadControls.InputCheck.HasFlag(ReadControls.InputFlag.Left | ReadControls.InputFlag.Up));
        Assert.True(ScreenInput.Find("BtnPause").activeSelf);
        Engine.RunFor(3f);
        Assert.True(tutorial == null);

        // The finish line: the runner slows down through it (2 m deep) and stops; the chest rises and opens, its coins
        // are given and the bonus ends; the run goes on.
        var finish = Object.FindObjectOfType<SkateparkFinishLine>();
        Touch(character, finish);
        float line = character.currentDistance;
        Assert.True(Engine.RunUntil(() => character.currentDistance > line + 2f, 2f));
        Leave(character, finish);
        Assert.True(Engine.RunUntil(() => !rules.IsBonus, 40f));
        Assert.Equal(300f, Coins(CurrencyType.virtualCoin));
        Engine.RunFor(3f);
        Assert.NotNull(character.GetComponent<CommonBoardHandler>());
        Assert.Null(character.GetComponentInChildren<Board>());

        // The next spring the spawner lays sends the runner there again, without the tutorial: its cutscene plays and
        // the skate park's controls open.
        // The runner falls back onto the street (the test moves the body as the engine's physics would).
        character.transform.position = new Vector3(character.transform.position.x, 0f, character.transform.position.z);
        BonusStateSpring spring = null;
        Assert.True(Engine.RunUntil(() => (spring = Object.FindObjectsOfType<BonusStateSpring>().OrderBy(s => s.transform.position.z).LastOrDefault()) != null
            && spring.transform.position.z > character.transform.position.z, 30f));
        Touch(character, spring);
        Assert.True(rules.IsBonus);
        Assert.True(Engine.RunUntil(() => ReadControls.InputCheck.HasFlag(ReadControls.InputFlag.Left | ReadControls.InputFlag.Right
            | ReadControls.InputFlag.Up | ReadControls.InputFlag.Down), 12f));
        Engine.ApplicationPause(true);
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal((int)SkateParkTutorialPhase.Completed, FilePlayerPrefs.GetInt("LastCompletedSkateParkTutorialPhase"));
        AssertNoExceptions();
    }

    /// <summary>The basic tutorial phase saved last (read back from the saved file).</summary>
    static TutorialPhase SavedTutorialPhase()
    {
        FilePlayerPrefs.ResetFilePrefs();
        return (TutorialPhase)FilePlayerPrefs.GetInt("LastCompletedTutorialPhase");
    }

    [Fact]
    public void J9_BasicTutorial()
    {
        // A new player presses the missions button: the basic tutorial comes first, in a run of the tutorial's streets.
        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnModeLevels");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && EndlessGameRules.current != null
            && EndlessGameRules.current.character != null, 20f));
        var character = EndlessGameRules.current.character;
        Engine.RunFor(1f);
        var tutorial = Object.FindObjectOfType<GUITutorialEndless>();
        Assert.NotNull(tutorial);
        Assert.False(ScreenInput.Find("BtnStartBoost").activeSelf);
        var completed = new List<TutorialPhase>();
        Messenger.AddListener<TutorialPhase>((uint)BusEvent.TutorialEvents.BasicPhaseCompleted, completed.Add);

        // Each phase starts as the runner passes its point (the test moves the body as the engine's physics would) and
        // shows its page; the move it teaches completes it, and the phase is saved.
        var points = Object.FindObjectsOfType<BasicTutorialPoint>().OrderBy(p => p.transform.position.z).Take(6).ToList();
        var moves = new (TutorialPhase phase, System.Action move)[]
        {
            (TutorialPhase.Crouch, SwipeDown), (TutorialPhase.Jump, SwipeUp), (TutorialPhase.MoveLeft, SwipeLeft),
            (TutorialPhase.MoveRight, SwipeRight), (TutorialPhase.Board, () => { Tap(); Tap(); }),
        };
        for (int i = 0; i < moves.Length; i++)
        {
            character.transform.position = points[i].transform.position + Vector3.forward * 0.5f;
            Engine.Frames(2);
            Assert.True(tutorial.transform.Find(moves[i].phase.ToString()).gameObject.activeSelf, moves[i].phase.ToString());
            if (i == 0)
            {
                // A move the phase does not teach completes nothing.
                SwipeUp();
                Engine.RunFor(1f);
                Assert.Empty(completed);
            }
            moves[i].move();
            Assert.Equal(moves[i].phase, completed.Last());
            Assert.Equal(moves[i].phase, SavedTutorialPhase());
            Engine.RunFor(1f);
        }
        Assert.True(character.isBoardEquipped);
        Assert.True(tutorial.transform.Find("Done").gameObject.activeSelf);

        // The last point ends the movement tutorial: it is saved, and the player is handed over to the mode chosen, the
        // levels map.
        character.transform.position = points[5].transform.position + Vector3.forward * 0.5f;
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is TutorialPopupControl, 5f));
        Assert.Equal(TutorialPhase.MovementTutorial, SavedTutorialPhase());
        ScreenInput.Press("BtnAccept");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUILevelsMenu
            && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home", 10f));
        AssertNoExceptions();
    }

    [Fact]
    public void J10_PauseResumeAbort()
    {
        var rules = StartEndlessRun();
        var character = rules.character;
        foreach (var coin in RunInput.Coins().Take(2)) Touch(character, coin);
        Engine.RunFor(1f);

        ScreenInput.Press("BtnPause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIPauseEndless, 1f));
        float distance = character.currentDistance;
        Engine.RunFor(2f);
        Assert.Equal(distance, character.currentDistance);

        // Resume: a countdown, then the run goes on at full speed.
        ScreenInput.Press("BtnResume");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUICounterDown, 1f));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 3f));
        Assert.Equal(1f, Time.timeScale);
        Engine.RunFor(1f);
        Assert.True(character.currentDistance > distance + 5f);

        // Restart from the pause screen aborts the run (its coins are paid) and loads a new one.
        ScreenInput.Press("BtnPause");
        ScreenInput.Press("BtnRestart");
        Assert.Equal(2f, Coins(CurrencyType.virtualCoin));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && EndlessGameRules.current != rules
            && EndlessGameRules.current.character != null, 5f));
        Assert.Equal(0f, EndlessGameRules.current.coinValue);
        Assert.Equal(2, Configuration.playCount);

        // Home from the pause screen aborts this run too and goes back to the main menu in the Home scene.
        ScreenInput.Press("BtnPause");
        ScreenInput.Press("BtnHome");
        Assert.True(Engine.RunUntil(() => Program.MainMenuOnStack() && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home", 10f));
        AssertNoExceptions();
    }

    /// <summary>The runner hits the barrier and the revive screen comes up, taking input.</summary>
    static void Crash(OfflineGameRules rules)
    {
        Engine.Frame();
        Hit(rules.character, Barrier());
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIRevive && GUIManager.instance.currentGUI.inputActive, 3f));
    }

    [Fact]
    public void J11_Revive()
    {
        Holds(CurrencyType.premiumCoin, 4);
        var rules = StartEndlessRun();
        var character = rules.character;
        Engine.RunFor(1f);

        // First revive: 1 premium coin; the obstacles ahead are cleared and the run goes on.
        Crash(rules);
        ScreenInput.Press("BtnCoins");
        Assert.Equal(3f, Coins(CurrencyType.premiumCoin));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));
        Assert.False(character.isDead);
        Assert.DoesNotContain(Object.FindObjectsOfType<ObstacleController>(), o => o.GetComponent<BoxCollider>() != null
            && Vector3.Distance(o.transform.position, character.transform.position) < 50f);
        Assert.Equal(1, rules.reviveCount);

        // Second revive costs 2.
        Engine.RunFor(1f);
        Crash(rules);
        ScreenInput.Press("BtnCoins");
        Assert.Equal(1f, Coins(CurrencyType.premiumCoin));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));

        // A third costs 3, more than is left: the no-premium-coins popup comes up and nothing is charged.
        Engine.RunFor(1f);
        Crash(rules);
        ScreenInput.Press("BtnCoins");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is NoCoinsGUI, 1f));
        Assert.Equal(1f, Coins(CurrencyType.premiumCoin));
        Assert.True(character.isDead);
        AssertNoExceptions();
    }

    [Fact]
    public void The_premium_pack_offered_for_a_revive_covers_its_price()
    {
        // The remote config lets the revive sell premium coins directly when the player lacks them.
        RemoteSettings("{\"buy_premium_coin_direct_in_game\": true, \"buy_premium_coin_direct_min_pack\": 0, \"iaps_products_multiplier\": 1}");
        Holds(CurrencyType.premiumCoin, 190);
        var rules = StartEndlessRun();
        // Nineteen revives cost 1 + 2 + … + 19 = 190; the twentieth costs 20.
        for (int revive = 1; revive <= 19; revive++)
        {
            Engine.RunFor(2f);
            Crash(rules);
            ScreenInput.Press("BtnCoins");
            Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));
        }
        Assert.Equal(0f, Coins(CurrencyType.premiumCoin));
        Engine.RunFor(2f);
        Crash(rules);
        ScreenInput.Press("BtnCoins");

        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is NoCoinsGUI && ScreenInput.Find("NoPremiumAvailable").activeSelf, 1f));
        Engine.Frames(2);
        // The packs hold 20, 60 and 150: the first that holds more than the 20 needed is the 60 one.
        Assert.Equal("60", ScreenInput.Find("NoPremiumAvailable").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        AssertNoExceptions();
    }

    [Fact]
    public void A_revive_by_rewarded_ad_costs_nothing()
    {
        var rules = StartEndlessRun();
        Bridadex.BxAdsNativePlugin.FillRewarded();
        Crash(rules);
        ScreenInput.Press("BtnVideo");
        Bridadex.BxAdsNativePlugin.CompleteRewardedAd(true);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));
        Assert.False(rules.character.isDead);
        Assert.Equal(ReviveType.RewardedAd, rules.reviveStats.Single().reviveType);
    }

    [Fact]
    public void J12_EndOfAnEndlessRun()
    {
        // The player's record is 1000 m, and today's daily gift is already taken.
        FilePlayerPrefs.SetFloat("HighScore", 1000f);
        FilePlayerPrefs.SetString("next_daily_gift_datetime", System.DateTime.Now.Ticks.ToString());
        var rules = StartEndlessRun();
        foreach (var coin in RunInput.Coins().Take(4)) Touch(rules.character, coin);
        Engine.RunFor(1f);

        // Short of the record: the revive runs out into the game-over screen; the record stays.
        Crash(rules);
        Bridadex.BxAdsNativePlugin.FillRewarded();
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverEndless, 5f));
        Assert.Equal(1000f, FilePlayerPrefs.GetFloat("HighScore"));
        Assert.Equal(4f, Coins(CurrencyType.virtualCoin));

        // Double coins for a rewarded ad.
        ScreenInput.Press("BtnDoubleCoins");
        Bridadex.BxAdsNativePlugin.CompleteRewardedAd(true);
        Engine.Frames(2);
        Assert.Equal(8f, Coins(CurrencyType.virtualCoin));

        // Restart: a new run in a freshly loaded scene.
        ScreenInput.Press("BtnRestart");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && EndlessGameRules.current != rules
            && EndlessGameRules.current.character != null, 5f));
        Assert.Equal(8f, Coins(CurrencyType.virtualCoin));
        AssertNoExceptions();
    }

    [Fact]
    public void A_new_record_is_saved_shown_and_reported()
    {
        FilePlayerPrefs.SetFloat("HighScore", 5f);
        // The player signs in to the games service when the game loads.
        GooglePlayGames.PlayGamesStandIn.SignInSucceeds = true;
        var rules = StartEndlessRun();
        Engine.RunFor(2f);
        Crash(rules);
        ScreenInput.Press("BtnCoins"); // no premium coins: the popup; closing it goes back to the countdown
        ScreenInput.Press("BtnClose");

        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIHighScore, 6f));
        Assert.Equal(rules.distanceValue, FilePlayerPrefs.GetFloat("HighScore"));
        Engine.Frame();
        Assert.Equal((long)rules.distanceValue, GooglePlayGames.PlayGamesStandIn.Scores.Single().Value);
        ScreenInput.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverEndless, 1f));
        AssertNoExceptions();
    }

    /// <summary>The stars a StarsController shows (its stars that are active).</summary>
    static int StarsShown(Component holder) =>
        holder.GetComponentInChildren<StarsController>(true).transform.Cast<Transform>().Count(star => star.gameObject.activeSelf);

    /// <summary>The levels map's button of that level ("Level0"…).</summary>
    static ButtonLevelSL MapButton(string name) =>
        Object.FindObjectOfType<GUILevelsMenu>().GetComponentsInChildren<ButtonLevelSL>().Single(b => b.name == name);

    [Fact]
    public void J13_Missions()
    {
        // No try-a-set popup before a level (its chance is remote config); today's daily gift is already taken.
        RemoteSettings("{\"sets_try_popup_levels_probability\": -1}");
        FilePlayerPrefs.SetString("next_daily_gift_datetime", System.DateTime.Now.Ticks.ToString());
        OpenLevelsMenu();

        // First visit: the map's tour ends on level 1, unlocked, and offers it.
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel, 10f));
        Assert.True(new LevelData("A001").unlocked);
        Assert.False(new LevelData("A002").unlocked);

        // Play it: the missions scene loads the level; one coin earns its first star (stars at 1, 2 and 3 coins).
        ScreenInput.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameMissions && MissionGameRules.current != null
            && MissionGameRules.current.character != null, 10f));
        var rules = MissionGameRules.current;
        Assert.Equal("A001", rules.currentLevel.levelId);
        Touch(rules.character, RunInput.Coins()[0]);
        Assert.Equal(1, rules.currentLevel.GetNumberStars());

        // The runner crashes; nobody pays the revive: the game-over screen shows one star, a win.
        Crash(rules);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverMissions, 10f));
        Engine.RunFor(2f);
        Assert.Equal(1, StarsShown(GUIManager.instance.currentGUI));
        Assert.Equal(1f, Coins(CurrencyType.virtualCoin));

        // Back on the map: level 1 shows its star, level 2 is unlocked and offered.
        ScreenInput.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel && Configuration.lastSelectedMissionLevelId == "City1/Level1", 15f));
        Assert.Equal(1, StarsShown(MapButton("Level0")));
        Assert.True(new LevelData("A002").unlocked);
        ScreenInput.Press("BtnClose");

        // Level 1 again: its popup shows the star earned; three coins complete it.
        ScreenInput.Press("Level0");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel, 5f));
        Engine.RunFor(2f);
        Assert.Equal(1, StarsShown(GUIManager.instance.currentGUI));
        ScreenInput.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameMissions && rules == null
            && MissionGameRules.current.character != null, 10f));
        rules = MissionGameRules.current;
        Engine.RunFor(1f);
        foreach (var coin in RunInput.Coins().Take(3)) Touch(rules.character, coin);
        Assert.Equal(3f, rules.currentLevel.progress);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverMissions, 3f));
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal(3f, new LevelData("A001").progress);
        AssertNoExceptions();
    }

    [Fact]
    public void A_mission_revive_shows_the_missions_panel()
    {
        RemoteSettings("{\"sets_try_popup_levels_probability\": -1}");
        OpenLevelsMenu();
        ScreenInput.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => MissionGameRules.current != null && MissionGameRules.current.character != null
            && GUIManager.instance.currentGUI is GUIInGameMissions, 15f));
        Crash(MissionGameRules.current);

        Assert.True(ScreenInput.Find("Missions").activeSelf);
        Assert.False(ScreenInput.Find("Endless").activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void Remote_star_thresholds_are_sorted_and_progress_runs_between_them()
    {
        // The remote config sets the first level's thresholds, in any order: 2, 4 and 6 coins.
        RemoteSettings("{\"sets_try_popup_levels_probability\": -1, \"level_stars_A001\": \"6;2;4\"}");
        OpenLevelsMenu();
        ScreenInput.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => MissionGameRules.current != null && MissionGameRules.current.character != null
            && GUIManager.instance.currentGUI is GUIInGameMissions, 15f));
        var rules = MissionGameRules.current;
        foreach (var coin in RunInput.Coins().Take(3)) Touch(rules.character, coin);

        // Three coins: the first star (2) and half the way to the second (4).
        Assert.Equal(1.5f, rules.currentLevel.progress, 3);
        Assert.Equal(1, rules.currentLevel.GetNumberStars());
    }

    [Fact]
    public void J14_BusStations()
    {
        RemoteSettings("{\"sets_try_popup_levels_probability\": -1}");
        // Level 2 was just finished with two stars; the map has a bus station after it.
        FilePlayerPrefs.SetFloat("LevelData_A001_Progress", 3f);
        FilePlayerPrefs.SetInt("LevelData_A001_Unlocked", 1);
        FilePlayerPrefs.SetFloat("LevelData_A002_Progress", 2f);
        FilePlayerPrefs.SetInt("LevelData_A002_Unlocked", 1);
        FilePlayerPrefs.SetString("GUILevelUnlock", "A002");
        OpenLevelsMenu();

        // The map unlocks the station and opens it.
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIBusStation, 10f));
        Assert.True(new BusStationData("BS001", true).unlocked);

        // The player picks the second ticket and scratches it: the prize is given once.
        ScreenInput.Press("Ticket2");
        var card = ScreenInput.Find("Ticket2").GetComponentInChildren<UIBrush>();
        Engine.Frame();
        ScreenInput.Scratch(card);
        Engine.Frame();
        Assert.Equal(500f, Coins(CurrencyType.virtualCoin));
        Assert.True(new BusStationData("BS001", true).claimed);
        Engine.RunFor(1f);
        ScreenInput.Press("BtnClose");

        // Back on the map, level 3 is unlocked and offered.
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel && Configuration.lastSelectedMissionLevelId == "City1/Level2", 10f));
        Assert.True(new LevelData("A003").unlocked);
        Assert.Equal(500f, Coins(CurrencyType.virtualCoin));
        AssertNoExceptions();
    }
}
