using System.Collections.Generic;
using AlbeTix;
using Language;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void J1_Start()
    {
        var loaded = new List<int>();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.buildIndex);
        Program.RegisterScenes();
        Engine.LoadSceneNow(0);
        // A second GameManager, as a scene loaded again would bring: the game keeps the first one only.
        var second = Engine.Build(() => new GameObject("GameManager (2)").AddComponent<GameManager>());

        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 60f));

        Assert.Equal(new[] { 0, 1, 3 }, loaded);
        Assert.True(BxRemoteConfig.instance.Fetched);
        Assert.True(FirebaseRemoteConfigManager.Instance.Fetched);
        Assert.True(LanguageSettings.initialized);
        // No interstitial is ever filled here, so the boot waited the whole start timeout.
        Assert.True(Time.unscaledTime >= BxAds.instance.Config.StartGameTimeoutSeconds);
        Assert.True(second == null);
        Assert.NotNull(GameManager.Instance);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
    }
}
