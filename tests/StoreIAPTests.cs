using System;
using System.Linq;
using Bridadex;
using BR.Store;
using BR.UI;
using Newtonsoft.Json.Linq;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static StoreScenes;

/// <summary>In-app purchases (J20): the store's packs through the billing stand-in, the timed product, the subscription.</summary>
public class StoreIAPTests : StoreTest
{
    /// <summary>
    /// A coin pack from the in-app store: unpaid, the failed popup and nothing granted (ads stay on); paid once by the
    /// test, the success popup, the pack's coins (× 1.5), "removeads" with ads switched off in the native plugin, the
    /// remove-ads panel hidden; all of it there at the next launch, whose load leaves ads off.
    /// </summary>
    [Fact]
    public void J20_InAppPurchases()
    {
        RemoteSettings("{\"any_purchase_removes_ads_enabled\": 1}");
        HomeScenes.StartToMainMenu();
        var store = OpenIAPStore();
        Assert.True(store.transform.Find("RemoveAdsPanel").gameObject.activeSelf);
        var pack = store.transform.Find("Scroll/Viewport/Content/Coinspack1Panel");

        Press(pack, "BtnBuy");
        Assert.IsType<GUIPurchaseFailed>(ResultPanel());
        Assert.Equal(0, Coins);
        Assert.False(Inventory.FindProduct("removeads").IsBought());
        Assert.True(BxAdsNativePlugin.AdsEnabled);
        CloseResult();

        StandInStore.PayNext("coinspack1");
        Press(pack, "BtnBuy");
        Assert.IsType<GUIPurchaseSuccess>(ResultPanel());
        Assert.Equal(7500, Coins);
        Assert.True(Inventory.FindProduct("removeads").IsBought());
        Assert.False(BxAdsNativePlugin.AdsEnabled);
        Assert.False(store.transform.Find("RemoveAdsPanel").gameObject.activeSelf);

        Relaunch();
        Assert.Equal(7500, Coins);
        Assert.True(Inventory.FindProduct("removeads").IsBought());
        Assert.False(BxAdsNativePlugin.AdsEnabled);
        AssertNoExceptions();
    }

    /// <summary>A remote coin pack multiplier that is no number leaves the packs as they are: a paid pack gives its coins.</summary>
    [Fact]
    public void An_unreadable_remote_pack_multiplier_leaves_the_packs_coins()
    {
        RemoteSettings("{\"coin_pack_quantity_multiplier\": \"x\"}");
        HomeScenes.StartToMainMenu();
        var store = OpenIAPStore();

        StandInStore.PayNext("coinspack1");
        Press(store.transform.Find("Scroll/Viewport/Content/Coinspack1Panel"), "BtnBuy");
        Assert.IsType<GUIPurchaseSuccess>(ResultPanel());
        Assert.Equal(7500, Coins);
        AssertNoExceptions();
    }

    /// <summary>
    /// The 72 h premium multiplier, paid: it runs until its end time, which the main menu checks when it opens; at a
    /// later launch whose saved end time is still ahead it runs on, once that time has passed it ends.
    /// </summary>
    [Theory]
    [InlineData(30, true)]
    [InlineData(-1, false)]
    public void TimedProductEndsWhenItsTimeIsUp(int minutesLeft, bool running)
    {
        HomeScenes.StartToMainMenu();
        var store = OpenIAPStore();
        StandInStore.PayNext("premiumCoinMultiplier");
        Press(store.transform.Find("Scroll/Viewport/Content/EnhancePremiumPanel"), "BtnBuy");
        Assert.IsType<GUIPurchaseSuccess>(ResultPanel());
        var product = Inventory.FindProductIAP("premiumCoinMultiplier");
        Assert.True(product.isAvailable);
        Assert.InRange(new DateTime(product.activationTime) - DateTime.Now, TimeSpan.FromHours(71.9), TimeSpan.FromHours(72));

        RelaunchLater(() => EditSavedProduct("premiumCoinMultiplier", "ActivationTime", _ => DateTime.Now.AddMinutes(minutesLeft).Ticks.ToString()));

        Assert.Equal(running, Inventory.FindProductIAP("premiumCoinMultiplier").isAvailable);
    }

    /// <summary>
    /// The subscription from its store button's popup: unpaid, nothing; paid, it gives what it includes (no ads, coin
    /// multiplier) and its daily prize ticket; a launch two days later finds it still paid and gives two more tickets;
    /// once the store reports it ended, the next launch puts back what it included as it was before, and the tickets stay.
    /// </summary>
    [Fact]
    public void SubscriptionGrantsDailyAndEndsWithItsPeriod()
    {
        HomeScenes.StartToMainMenu();
        var store = OpenIAPStore();
        var button = store.transform.Find("Scroll/Viewport/Content/Subscription1Panel");
        Press(button, "BtnBuy");
        Press(Panel<GUISubscriptionPopup>(RunToScreen<GUI_Push>(ConstGUI.push)), "BtnSubscribe");
        Assert.IsType<GUIPurchaseFailed>(ResultPanel());
        Assert.False(Inventory.FindProductIAP("subscrip1").isSubscribed);
        Assert.False(Inventory.FindProduct("coinsMultiplier").IsBought());
        CloseResult();

        StandInStore.PayNext("subscrip1");
        Press(button, "BtnBuy");
        Press(Panel<GUISubscriptionPopup>(RunToScreen<GUI_Push>(ConstGUI.push)), "BtnSubscribe");
        Assert.IsType<GUIPurchaseSuccess>(ResultPanel());
        Assert.True(Inventory.FindProductIAP("subscrip1").isSubscribed);
        Assert.True(Inventory.FindProduct("removeads").IsBought());
        Assert.True(Inventory.FindProduct("coinsMultiplier").IsBought());
        Assert.Equal(1, Tickets);

        RelaunchLater(() => EditSavedProduct("subscrip1", "extradata", saved =>
        {
            var extra = JObject.Parse(saved);
            extra["lastGiveTicks"] = new DateTime(extra.Value<long>("lastGiveTicks")).AddDays(-2).Ticks;
            return extra.ToString(Newtonsoft.Json.Formatting.None);
        }));
        Assert.True(Inventory.FindProductIAP("subscrip1").isSubscribed);
        Assert.True(Inventory.FindProduct("coinsMultiplier").IsBought());
        Assert.Equal(3, Tickets);
        Assert.Equal(2, Inventory.FindProductIAP<BusSubscriptionProduct>("subscrip1").dailyProductsGiven);

        StandInStore.EndSubscription("subscrip1");
        Relaunch();
        Assert.False(Inventory.FindProductIAP("subscrip1").isSubscribed);
        Assert.False(Inventory.FindProduct("removeads").IsBought());
        Assert.False(Inventory.FindProduct("coinsMultiplier").IsBought());
        Assert.Equal(3, Tickets);
    }

    static float Tickets => Inventory.GetConsumableProduct(ConsumableType.PrizeTicket).stock;

    /// <summary>The in-app store from the main menu's shop button; its first opening pushes the starter pack offer, closed here.</summary>
    static GUIIAPStore OpenIAPStore()
    {
        HomeScenes.Press("BtnShop");
        var push = RunToScreen<GUI_Push>(ConstGUI.push);
        Press(Panel<GUI_PushStarterPack>(push), "BtnClose");
        return RunToScreen<GUIIAPStore>(ConstGUI.inapStore);
    }

    /// <summary>The panel of the purchase result popup, once the store has answered.</summary>
    static GUIBase ResultPanel() => Panel<GUIBase>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo));

    static void CloseResult()
    {
        Press(ResultPanel(), "BtnAccept");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUIId != ConstGUI.transactionInfo, 5f));
        Engine.Frames(3);
    }
}
