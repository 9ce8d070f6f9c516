/*
 * Runs the whole boot, from the first scene to the main menu, under remote settings that enable
 * analytics and the exit popup. It then checks what each stage left behind: the scenes loaded in
 * order, the fetched configs, the managers created once, Home active with only the main menu on
 * the GUI stack, the menu music, the top banner, and the analytics events in order. It ends by
 * requiring that no error was logged and no exception was raised.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeTix;
using AlbeTix.CrossPromotion;
using BR;
using BR.GPGS;
using BR.Store;
using BR.UI;
using Firebase.Analytics;
using Language;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void J1_Start()
    {
        RemoteSettings("{\"firebaseAnalyticsEnabled\": 1, \"exitpopup_enable\": true}");
        var loaded = new List<int>();
        // Subscribing before the start records every load's build index in order, additive loads
        // included, for the comparison with { 0, 1, 3, 4 } below.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.buildIndex);

        Assert.True(Program.StartToMainMenu());

        // Boot: both remote configs fetched, scene 1, the whole interstitial timeout (none is filled), scene 3.
        Assert.Equal(new[] { 0, 1, 3, 4 }, loaded);
        Assert.True(BxRemoteConfig.instance.Fetched);
        Assert.True(FirebaseRemoteConfigManager.Instance.GetValueBool("exitpopup_enable"));
        Assert.True(LanguageSettings.initialized);
        // The unscaled clock must have run for at least StartGameTimeoutSeconds plus two more
        // seconds.
        Assert.True(Time.unscaledTime >= BxAds.instance.Config.StartGameTimeoutSeconds + 2f);
        // Exactly one GameManager means none was duplicated across the scene changes.
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        // Main: the load screen brought Home in additively, then went with Main.
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.False(SceneManager.GetSceneByName("Main").isLoaded);
        Assert.Null(Object.FindObjectOfType<GUIMainLoad>());
        Assert.True(BusInventory.Instance.initialized);
        Assert.Equal(CharacterType.Roy, BusInventory.Instance.selectedCharacter);
        Assert.NotNull(AnalyticsEventSender.Instance);
        Assert.True(SocialManager.Instance.isInitialized);
        Assert.NotNull(CrossPromotionManager.Instance);
        Assert.Equal(1, Configuration.sessionCounter);
        // Home: the main menu alone (a first session shows no popup), its music, the banner on top, out of play.
        Assert.Equal(new[] { ConstGUI.mainMenu }, GUIManager.instance.guiStack);
        var menuMusic = SoundManager.Instance.musicDataBase.GetAudioClipById((uint)AudioID.Music.Menu.MenuGeneric);
        Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip == menuMusic);
        Assert.Equal(BxBanner.TOP_CENTER, Bridadex.BxAdsNativePlugin.BannerPosition);
        Assert.False(Bridadex.BxAdsNativePlugin.InGame);
        var events = FirebaseAnalytics.LoggedEvents.Select(e => e.Name).ToList();
        // Order is judged by each name's first occurrence in FirebaseAnalytics.LoggedEvents.
        Assert.True(events.IndexOf("Load_started") < events.IndexOf("Load_finished"));
        Assert.True(events.IndexOf("Load_finished") < events.IndexOf("main_menu"));
        // Any Engine.Log line that begins with "Error" fails the test.
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Error"));
        AssertNoExceptions();
    }
}
