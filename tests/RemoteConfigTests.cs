using AlbeTix;
using UnityEngine;
using Xunit;

public class RemoteConfigTests : GameTest
{
    static FirebaseRemoteConfigManager BootFirebase(bool simulate)
    {
        return Engine.Build(() =>
        {
            var manager = new GameObject("Firebase").AddComponent<FirebaseRemoteConfigManager>();
            Engine.SetField(manager, "m_SimulateFetch", simulate);
            return manager;
        });
    }

    /// <summary>The boot's "BxAds" object (host/), whose BxRemoteConfig reads the native plugin's properties.</summary>
    static BxRemoteConfig BootNative() => Engine.Build(() => Program.AddAdsObject().GetComponent<BxRemoteConfig>());

    [Fact]
    public void J3_RemoteConfig()
    {
        RemoteSettings("{ \"multiplayer_enabled\": true, \"rate_show_popup\": 5, \"rewarded_ad_coins\": 40 }");
        var firebase = BootFirebase(simulate: false);
        var native = BootNative();
        int completed = 0;
        firebase.onFetchCompleted += () => completed++;

        Assert.False(firebase.Fetched);
        Assert.False(native.Fetched);
        Assert.True(Engine.RunUntil(() => firebase.Fetched && native.Fetched, 5f));

        Assert.Equal(1, completed);
        Assert.True(firebase.GetValueBool("multiplayer_enabled"));
        Assert.Equal(5, firebase.GetValueLong("rate_show_popup"));
        Assert.Equal(40, native.GetIntProperty("rewarded_ad_coins", 25));
        // Keys the settings file lacks give the defaults.
        Assert.Equal("MS2;COW", firebase.GetValueString("games_in_double_ad"));
        Assert.Equal(1.5, firebase.GetValueDouble("product_price_multiplier"), 3);
        Assert.Equal(25, native.GetIntProperty("revive_premuimcoin_price", 25));
        Assert.Equal("none", native.GetStringProperty("games_list", "none"));
    }

    [Fact]
    public void Native_properties_keep_their_defaults_until_the_request_completes()
    {
        RemoteSettings("{ \"rewarded_ad_coins\": 40 }");
        var native = BootNative();
        bool announced = false;
        native.onFetchCompleted += () => announced = true;

        Assert.Equal(25, native.GetIntProperty("rewarded_ad_coins", 25));
        Engine.Frame();

        Assert.True(announced);
        Assert.Equal(40, native.GetIntProperty("rewarded_ad_coins", 25));
    }

    [Fact]
    public void A_simulated_fetch_completes_after_a_tenth_of_a_second_with_the_defaults()
    {
        RemoteSettings("{ \"multiplayer_enabled\": true }");
        var firebase = BootFirebase(simulate: true);

        Engine.RunFor(0.05f);
        Assert.False(firebase.Fetched);
        Engine.RunFor(0.1f);

        Assert.True(firebase.Fetched);
        Assert.False(firebase.GetValueBool("multiplayer_enabled"));
    }
}
