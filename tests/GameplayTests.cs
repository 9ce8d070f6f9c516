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
        Engine.Frame();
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

    [Fact]
    public void J13_Missions()
    {
        RemoteSettings("{\"sets_try_popup_levels_probability\": -1}");
        OpenLevelsMenu();
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUISelectLevel, 10f));
        ScreenInput.Press("BtnContinue");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameMissions && MissionGameRules.current != null
            && MissionGameRules.current.character != null, 10f));
        AssertNoExceptions();
    }
}
