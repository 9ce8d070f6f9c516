using System.Collections.Generic;
using System.Globalization;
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

        // The five coins the street lays in the middle lane are taken as the runner runs through them.
        RunTo(character, 30f);
        Assert.Equal(5f, rules.coinValue);
        Assert.True(rules.distanceValue >= 30f);

        // A side hit while switching lanes only bounces the runner back: from the right lane, alongside the barrier, the
        // runner swipes into it.
        ToLane(character, 1);
        var barrier = Barrier();
        RunTo(character, barrier.bounds.min.z - 1.2f);
        SwipeLeft();
        Assert.True(Engine.RunUntil(() => character.currentLane == 1 && character.transform.position.x > 2.9f, 1f));
        Assert.False(character.isDead);
        Assert.True(barrier != null);

        // Past it, back in the middle lane, the next barrier is a front hit: the run is lost.
        RunTo(character, barrier.bounds.max.z + 1f);
        RunIntoBarrier(character);
        float distance = rules.distanceValue;
        Assert.True(distance > 300f);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIRevive, 2f));

        // Nobody pays the revive: its countdown runs out, the new record is shown and the run is over.
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIHighScore, 5f));
        Assert.Equal(rules.coinValue, Coins(CurrencyType.virtualCoin));
        Assert.Equal(distance, FilePlayerPrefs.GetFloat("HighScore"));

        Engine.ApplicationPause(true);
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal(1, FilePlayerPrefs.GetInt("PlayCount"));
        Assert.Equal(1, FilePlayerPrefs.GetInt("PlayEndlessCount"));
        Assert.True(FilePlayerPrefs.GetInt("EndlessSecondsCount") >= 30);
        AssertNoExceptions();
    }

    /// <summary>The remote speed factor reads alike in every device language: "1.5" on a German device runs at 1.5 times the curve.</summary>
    [Fact]
    public void The_remote_speed_factor_reads_alike_in_every_language()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            RemoteSettings("{\"speed_factor\": \"1.5\"}");
            var character = StartEndlessRun().character;
            Engine.RunFor(1f);
            Assert.Equal(GameScenes.SpeedCurve().Evaluate(character.currentDistance) * 1.5f, character.currentSpeed, 3);
            AssertNoExceptions();
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>The power-up timers the run announces (CollectableTimerSet).</summary>
    static List<(CollectableType type, float value)> RecordTimers()
    {
        var timers = new List<(CollectableType, float)>();
        Messenger.AddListener<CollectableType, float>(BusEvent.CollectableEvents.CollectableTimerSet, (t, v) => timers.Add((t, v)));
        return timers;
    }

    [Fact]
    public void J5_PowerUps()
    {
        // The player bought levels of the power-up upgrades: each lasts its base time plus a step per level.
        Owns("upgMagnetTime", 3);
        Owns("upgBootsTime", 2);
        Owns("upgMultiplierTime", 4);
        Owns("upgJetpackTime", 2);
        Owns("upgSuperBoardTime", 1);
        var rules = StartEndlessRun();
        var character = rules.character;
        var seconds = new Dictionary<CollectableType, float>
        {
            [CollectableType.Magnet] = 14f, [CollectableType.Boots] = 8f, [CollectableType.CoinMultiplier] = 15f,
            [CollectableType.Jetpack] = 8f, [CollectableType.SuperBoard] = 15f,
        };
        var timers = new List<(CollectableType type, float value, float at)>();
        Messenger.AddListener<CollectableType, float>(BusEvent.CollectableEvents.CollectableTimerSet, (t, v) => timers.Add((t, v, Time.time)));
        var kinds = new[]
        {
            BusEvent.CollectableEvents.Magnet, BusEvent.CollectableEvents.Boots, BusEvent.CollectableEvents.CoinMultiplier,
            BusEvent.CollectableEvents.DistanceMultiplier, BusEvent.CollectableEvents.Jetpack, BusEvent.CollectableEvents.PowerPunch,
            BusEvent.CollectableEvents.SuperBoard, BusEvent.CollectableEvents.Spring,
        };
        var taken = new HashSet<BusEvent.CollectableEvents>();
        foreach (var kind in kinds) Messenger.AddListener<Collectable>(kind, c => taken.Add(kind));

        // The player runs in the right lane, where each street lays its power-up and the spring street its spring, and
        // takes what comes until it has had each. Meanwhile: when each timed power-up runs out, the distance counted while
        // the distance multiplier runs, how high the runner flies without the jetpack, the projectiles the boomerang throws.
        var powerUps = character.GetComponents<IPowerUp>();
        var active = new HashSet<CollectableType>();
        var ends = new List<(CollectableType type, float at)>();
        var counter = character.GetComponent<DistanceCounter>();
        float doubled = 0f, last = 0f, highest = 0f;
        int projectiles = 0;
        bool Watch()
        {
            foreach (var powerUp in powerUps)
                if (powerUp.isActive) active.Add(powerUp.powerUpType);
                else if (active.Remove(powerUp.powerUpType)) ends.Add((powerUp.powerUpType, Time.time));
            if (counter.distanceRatio == 2f) doubled += character.currentDistance - last;
            last = character.currentDistance;
            if (!character.isJetPackEquipped) highest = Mathf.Max(highest, character.transform.position.y);
            projectiles = Mathf.Max(projectiles, Object.FindObjectsOfType<BoomerangMovement>().Length);
            return active.Count == 0;
        }
        Assert.True(RunInLane(character, 1, () => Watch() && kinds.All(taken.Contains), 300f), "taken: " + string.Join(", ", taken));
        Assert.False(character.isDead);

        // Each timed power-up announced its time and ran out after it (the jetpack's runs once it has climbed).
        Assert.Equal(seconds.Keys.OrderBy(k => k), timers.Select(t => t.type).Distinct().OrderBy(k => k));
        foreach (var (type, value, at) in timers.Where(t => t.value > 0f))
        {
            Assert.Equal(seconds[type], value);
            float end = ends.First(e => e.type == type && e.at > at).at;
            if (!timers.Any(t => t.type == type && t.value > 0f && t.at > at && t.at < end))
                Assert.InRange(end - at, value - 0.05f, value + 1f);
        }
        // The distance counted double while its multiplier ran; the spring threw the runner high; the boomerang threw
        // its projectile ahead.
        Assert.True(doubled > 50f);
        Assert.InRange(rules.distanceValue - character.currentDistance, doubled - 2f, doubled + 2f);
        Assert.True(highest > 10f);
        Assert.True(projectiles > 0);
        AssertNoExceptions();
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
        // It climbs to its height and flies until its time runs out.
        Assert.True(Engine.RunUntil(() => !character.isJetPackEquipped, 10f));

        // Close to the next barrier, a double tap puts a board on: one board spent, and running into the barrier only breaks
        // the board.
        var timers = RecordTimers();
        Collider barrier = null;
        Assert.True(RunInLane(character, 0, () => (barrier = Object.FindObjectsOfType<Collider>().Where(IsBarrier)
            .FirstOrDefault(b => b.bounds.min.z > character.transform.position.z && b.bounds.min.z < character.transform.position.z + 8f)) != null, 60f));
        Tap();
        Tap();
        Assert.Equal(2f, boards.stock);
        Assert.True(character.isBoardEquipped);
        Assert.Equal((CollectableType.Board, 10f + 2f * 2), timers[0]);
        Assert.True(Engine.RunUntil(() => !character.isBoardEquipped, 2f));
        Assert.False(character.isDead);

        // The next board runs out by itself after its time; then the next barrier loses the run.
        Engine.Frame();
        Tap();
        Tap();
        Assert.True(character.isBoardEquipped);
        Engine.RunFor(13.9f);
        Assert.True(character.isBoardEquipped);
        Engine.RunFor(0.2f);
        Assert.False(character.isBoardEquipped);
        Assert.Equal(1f, boards.stock);
        RunIntoBarrier(character);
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

    /// <summary>A balance beam's trigger.</summary>
    static bool IsBeam(Collider c) => c.GetComponent<BalanceStart>() != null;

    /// <summary>The skate park spring's trigger.</summary>
    static bool IsSkateParkSpring(Collider c) => c.GetComponent<BonusStateSpring>() != null;

    [Fact]
    public void J7_BalanceSections()
    {
        var rules = StartEndlessRun();
        var character = rules.character;
        var touch = character.transform.Find("TouchInput").gameObject;

        // The player runs in the left lane onto the balance beam the game lays: the runner slows to three quarters and
        // the balance input takes the touch input's place.
        Assert.True(RunInLane(character, -1, () => !touch.activeSelf, 40f));
        var balance = character.GetComponentInChildren<CharacterBalanceInput>();
        Assert.NotNull(balance);
        Engine.Frame();
        Assert.Equal(GameScenes.SpeedCurve().Evaluate(character.currentDistance) * 0.75f, character.currentSpeed, 3);

        // Tapping against the lean keeps the runner on the beam; off it, full speed and the touch input are back.
        Assert.True(Engine.RunUntil(() =>
        {
            if (!touch.activeSelf && Mathf.Abs(balance.balanceTilt) > 0.25f) TapAt(Screen.width * (balance.balanceTilt > 0f ? 0.25f : 0.75f));
            return touch.activeSelf;
        }, 10f));
        Assert.False(character.isDead);
        Engine.Frame();
        Assert.Equal(GameScenes.SpeedCurve().Evaluate(character.currentDistance), character.currentSpeed, 3);

        // On the next beam (past the skate park spring in this lane), leaning ever further right tips the runner over:
        // the run is lost.
        Assert.True(RunInLane(character, -1, () => !touch.activeSelf, 90f, IsSkateParkSpring));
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

        // The player runs in the left lane, stepping around the balance beam, into the skate park spring the game lays: it
        // sends the runner into the skate park, where the bonus rules and spawner take over; a first visit teaches the
        // skate park.
        Assert.True(RunInLane(character, -1, () => rules.IsBonus, 60f, IsBeam));
        var bonus = Assert.IsType<SkateParkBonusRules>(rules.bonusRules);
        Assert.False(ScreenInput.Find("BtnPause").activeSelf);
        var tutorial = Object.FindObjectOfType<GUITutorialSkatePark>();
        Assert.NotNull(tutorial);
        Engine.RunFor(3f);
        Assert.Equal(ReadControls.InputFlag.None, ReadControls.InputCheck);
        Assert.NotNull(character.GetComponentInChildren<Board>());

        // Each step starts when the runner passes its point: time stops, only the taught swipe opens, and that swipe
        // completes the step and lets time run again.
        var steps = new (ReadControls.InputFlag flag, System.Action swipe)[]
        {
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Down, SwipeDown),
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Down, SwipeDown),
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Right, SwipeRight),
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Left, SwipeLeft),
            (ReadControls.InputFlag.Up, SwipeUp), (ReadControls.InputFlag.Up, SwipeUp),
            (ReadControls.InputFlag.Right, SwipeRight),
        };
        for (int i = 0; i < steps.Length; i++)
        {
            var phase = (SkateParkTutorialPhase)i;
            Assert.True(Engine.RunUntil(() => ReadControls.InputCheck == steps[i].flag && Time.timeScale == 0f, 5f), phase.ToString());
            Assert.True(tutorial.transform.Find("Step" + (i + 1)).gameObject.activeSelf);
            steps[i].swipe();
            Assert.Equal(ReadControls.InputFlag.None, ReadControls.InputCheck);
            Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 2f));
            Assert.Equal(phase, bonus.tutorialPhase);
        }

        // The last point ends the tutorial: every input opens, the pause button comes back, the overlay closes; the phase
        // is saved with the settings.
        Assert.True(Engine.RunUntil(() => bonus.tutorialPhase == SkateParkTutorialPhase.Completed, 5f));
        Assert.True(ReadControls.InputCheck.HasFlag(ReadControls.InputFlag.Left | ReadControls.InputFlag.Up));
        Assert.True(ScreenInput.Find("BtnPause").activeSelf);
        Engine.RunFor(3f);
        Assert.True(tutorial == null);

        // The finish line: the runner slows down through it and stops; the chest rises and opens, its coins are given
        // and the bonus ends; the run goes on.
        Assert.True(Engine.RunUntil(() => !rules.IsBonus, 60f));
        Assert.Equal(300f, Coins(CurrencyType.virtualCoin));
        Engine.RunFor(3f);
        Assert.NotNull(character.GetComponent<CommonBoardHandler>());
        Assert.Null(character.GetComponentInChildren<Board>());

        // The next skate park spring sends the runner there again, without the tutorial: its cutscene plays and the skate
        // park's controls open.
        Assert.True(RunInLane(character, -1, () => rules.IsBonus, 90f, IsBeam));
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

        // Each phase starts as the runner passes its point and shows its page; the move it teaches completes it, and the
        // phase is saved.
        var moves = new (TutorialPhase phase, System.Action move)[]
        {
            (TutorialPhase.Crouch, SwipeDown), (TutorialPhase.Jump, SwipeUp), (TutorialPhase.MoveLeft, SwipeLeft),
            (TutorialPhase.MoveRight, SwipeRight), (TutorialPhase.Board, () => { Tap(); Tap(); }),
        };
        for (int i = 0; i < moves.Length; i++)
        {
            Assert.True(Engine.RunUntil(() => tutorial.transform.Find(moves[i].phase.ToString()).gameObject.activeSelf, 5f), moves[i].phase.ToString());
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
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is TutorialPopupControl, 10f));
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
        // The runner takes the five coins of the middle lane, then steps aside from the barrier after them.
        RunTo(character, 30f);
        ToLane(character, 1);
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
        Assert.Equal(5f, Coins(CurrencyType.virtualCoin));
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && EndlessGameRules.current != rules
            && EndlessGameRules.current.character != null, 5f));
        Assert.Equal(0f, EndlessGameRules.current.coinValue);
        Assert.Equal(2, Configuration.playCount);
        // The new run lays its power-ups as the first did: the runner steers into the right lane and takes the pickup on
        // its first street, and that pickup's handler turns on.
        character = EndlessGameRules.current.character;
        var pickup = Object.FindObjectsOfType<PowerUp>().Single(p => p.transform.position.z < GameScenes.StreetLength);
        string type = pickup.powerUpType.ToString();
        Assert.True(RunInLane(character, 1, () => character.GetComponents<IPowerUp>().Any(p => p.isActive && p.powerUpType.ToString() == type), 10f), type);

        // Home from the pause screen aborts this run too and goes back to the main menu in the Home scene.
        ScreenInput.Press("BtnPause");
        ScreenInput.Press("BtnHome");
        Assert.True(Engine.RunUntil(() => Program.MainMenuOnStack() && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home", 10f));
        AssertNoExceptions();
    }

    /// <summary>The runner runs into the next barrier and the revive screen comes up, taking input.</summary>
    static void Crash(OfflineGameRules rules)
    {
        RunIntoBarrier(rules.character);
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
        // The remote config lets the revive sell premium coins directly when the player lacks them; its packs hold a tenth
        // of their coins: 2, 6 and 15.
        RemoteSettings("{\"buy_premium_coin_direct_in_game\": true, \"buy_premium_coin_direct_min_pack\": 0, \"iaps_products_multiplier\": 0.1}");
        Holds(CurrencyType.premiumCoin, 3);
        var rules = StartEndlessRun();
        // Two revives cost 1 + 2 = 3; the third costs 3.
        for (int revive = 1; revive <= 2; revive++)
        {
            Crash(rules);
            ScreenInput.Press("BtnCoins");
            Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless, 5f));
        }
        Assert.Equal(0f, Coins(CurrencyType.premiumCoin));
        Crash(rules);
        ScreenInput.Press("BtnCoins");

        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is NoCoinsGUI && ScreenInput.Find("NoPremiumAvailable").activeSelf, 1f));
        Engine.Frames(2);
        // The first pack that holds more than the 3 needed is the 6 one.
        Assert.Equal("6", ScreenInput.Find("NoPremiumAvailable").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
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

        // The runner takes the five coins before the first barrier and runs into it, short of the record: the revive runs
        // out into the game-over screen; the record stays.
        Crash(rules);
        Bridadex.BxAdsNativePlugin.FillRewarded();
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverEndless, 5f));
        Assert.Equal(1000f, FilePlayerPrefs.GetFloat("HighScore"));
        Assert.Equal(5f, Coins(CurrencyType.virtualCoin));

        // Double coins for a rewarded ad.
        ScreenInput.Press("BtnDoubleCoins");
        Bridadex.BxAdsNativePlugin.CompleteRewardedAd(true);
        Engine.Frames(2);
        Assert.Equal(10f, Coins(CurrencyType.virtualCoin));

        // Restart: a new run in a freshly loaded scene.
        ScreenInput.Press("BtnRestart");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && EndlessGameRules.current != rules
            && EndlessGameRules.current.character != null, 5f));
        Assert.Equal(10f, Coins(CurrencyType.virtualCoin));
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
        var character = rules.character;
        Assert.True(Engine.RunUntil(() => rules.coinValue == 1f, 5f));
        Assert.Equal(1, rules.currentLevel.GetNumberStars());

        // The runner steps out of the line of coins, then back into the barrier after it; nobody pays the revive: the
        // game-over screen shows one star, a win.
        ToLane(character, 1);
        RunTo(character, 31f);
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
        Assert.True(Engine.RunUntil(() => rules.coinValue == 3f, 5f));
        Assert.Equal(3f, rules.currentLevel.progress);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIGameOverMissions, 3f));
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal(3f, new LevelData("A001").progress);
        AssertNoExceptions();
    }

    /// <summary>With every level of the map done, the map's tour ends with the map taking input: a level opens its popup.</summary>
    [Fact]
    public void With_every_level_done_the_map_takes_input_after_its_tour()
    {
        // No try-a-set popup before a level, no subscription offer over the menu (both remote config).
        RemoteSettings("{\"sets_try_popup_levels_probability\": -1, \"subscripion1_condition\": \"false;8;10\"}");
        for (int level = 1; level <= 10; level++)
        {
            FilePlayerPrefs.SetFloat("LevelData_A" + level.ToString("000") + "_Progress", 3f);
            FilePlayerPrefs.SetInt("LevelData_A" + level.ToString("000") + "_Unlocked", 1);
        }
        FilePlayerPrefs.SetString("GUILevelUnlock", "A010");
        OpenLevelsMenu();

        Engine.RunFor(1f);
        ScreenInput.Press("Level0");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel, 5f));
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
        // The runner passes the level's coins in the right lane, then runs into the barrier after them.
        var character = MissionGameRules.current.character;
        ToLane(character, 1);
        RunTo(character, 31f);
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
        Assert.True(Engine.RunUntil(() => rules.coinValue == 3f, 5f));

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
