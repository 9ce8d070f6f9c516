using AlbeTix;
using Xunit;

public class RemoteConfigTests : GameTest
{
    /// <summary>
    /// The start waits for both remote configs: Firebase's values and the native plugin's properties come from the
    /// settings file; keys it lacks give the defaults (Firebase's own, the caller's for the native properties).
    /// </summary>
    [Fact]
    public void J3_RemoteConfig()
    {
        RemoteSettings("{ \"multiplayer_enabled\": true, \"rate_show_popup\": 5, \"rate_game_quantity_to_show\": 40 }");

        HomeScenes.StartToMainMenu();

        var firebase = FirebaseRemoteConfigManager.Instance;
        var native = BxRemoteConfig.instance;
        Assert.True(native.Fetched);
        Assert.True(firebase.GetValueBool("multiplayer_enabled"));
        Assert.Equal(5, firebase.GetValueLong("rate_show_popup"));
        Assert.Equal(40, native.GetIntProperty("rate_game_quantity_to_show", 4));
        Assert.Equal("MS2;COW", firebase.GetValueString("games_in_double_ad"));
        Assert.Equal(1.5, firebase.GetValueDouble("product_price_multiplier"), 3);
        Assert.Equal(25, native.GetIntProperty("revive_premuimcoin_price", 25));
        AssertNoExceptions();
    }
}
