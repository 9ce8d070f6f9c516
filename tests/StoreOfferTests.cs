using System;
using System.Linq;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static StoreScenes;

/// <summary>Offers and push popups (J24): PushManager's rotation, the offer windows, the menu's one-time offers.</summary>
public class StoreOfferTests : StoreTest
{
    /// <summary>
    /// Once a player has run 8 minutes in endless, the menu pushes an offer every 2 hours in the remote order
    /// (starter pack, gem pack, gem pack): the starter pack first, starting its 48 h window; nothing at a launch 1 h
    /// later; 2 h later the gem pack's offer (80 gems for the pack of 60), starting its window; bought (paid by the
    /// test), its offer ends, so the next push skips it and comes back to the starter pack.
    /// </summary>
    [Fact]
    public void J24_OffersAndPushPopups()
    {
        FilePlayerPrefs.SetInt("EndlessSecondsCount", 8 * 60);
        Assert.True(Program.StartToMainMenu());
        var starter = Panel<GUI_PushStarterPack>(RunToScreen<GUI_Push>(ConstGUI.push));
        Assert.Equal("starterpack1", starter.GetType().GetField("m_starterPackId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(starter));
        Assert.True(OfferManager.Instance.IsInitialized("starterpack1"));
        Assert.Equal("1d 23h", starter.transform.Find("timeText").GetComponent<Text>().text);
        Press(starter, "BtnClose");

        RelaunchLater(() => PushedMinutesAgo(60));
        Engine.RunFor(1f);
        Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());

        RelaunchLater(() => PushedMinutesAgo(121));
        var gems = Panel<GUI_PushCoinsPack>(RunToScreen<GUI_Push>(ConstGUI.push));
        Assert.Equal("90", gems.transform.Find("IAPCoinsText").GetComponent<Text>().text);
        Assert.True(OfferManager.Instance.IsInitialized("premiumpack2"));
        StandInStore.PayNext("premiumpack2offer");
        Press(gems, "BtnBuy");
        Assert.IsType<GUIPurchaseSuccess>(Panel<GUIBase>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo)));
        Assert.Equal(120, Gems);
        Assert.True(OfferManager.Instance.OfferFinished("premiumpack2"));

        RelaunchLater(() => PushedMinutesAgo(121));
        Assert.IsType<GUI_PushStarterPack>(Panel<GUIBase>(RunToScreen<GUI_Push>(ConstGUI.push)));
        AssertNoExceptions();
    }

    /// <summary>
    /// The starter pack's window: the in-app store's first opening pushes it, starting its 48 h; at a launch after
    /// its end, neither the push rotation (it goes on to the gem pack's offer) nor the store offers it again.
    /// </summary>
    [Fact]
    public void StarterPackOfferEndsWithItsWindow()
    {
        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnShop");
        RunToScreen<GUI_Push>(ConstGUI.push);
        Assert.True(OfferManager.Instance.IsInitialized("starterpack1"));

        RelaunchLater(() =>
        {
            FilePlayerPrefs.SetLong("offer_finish_starterpack1", DateTime.Now.AddMinutes(-1).Ticks);
            FilePlayerPrefs.SetInt("EndlessSecondsCount", 8 * 60);
        });

        Assert.IsType<GUI_PushCoinsPack>(Panel<GUIBase>(RunToScreen<GUI_Push>(ConstGUI.push)));
        Assert.Equal(2, FilePlayerPrefs.GetInt("Push_index"));
        Press(Top, "BtnClose");
        Assert.True(Program.RunToMainMenu());
        HomeScenes.Press("BtnShop");
        RunToScreen<GUIIAPStore>(ConstGUI.inapStore);
        Assert.Equal(new[] { ConstGUI.mainMenu, ConstGUI.inapStore }, HomeScenes.Stack());
    }

    /// <summary>
    /// The menu's own offers, each shown once when its conditions hold (before any other popup): the free premium pack
    /// (switched on remotely, after 4 endless runs: it gives 25 × 1.5 gems and the 72 h multiplier), the one-time
    /// offer (switched on remotely, after 4 multiplayer games: its 1 h window starts), the subscription (after 10
    /// endless runs).
    /// </summary>
    [Theory]
    [InlineData("{\"free_premium_pack_is_activated\": true}", ConstGUI.Push.FreePremiumPack, "PlayEndlessCount", 4)]
    [InlineData("{\"one_time_offer_pack_activated\": true}", ConstGUI.Push.OneTimeOfferPack, "PlayMultiplayerCount", 4)]
    [InlineData("{}", ConstGUI.Push.Subscription1, "PlayEndlessCount", 10)]
    public void MenuOffersShowOnce(string remote, int panel, string plays, int count)
    {
        RemoteSettings(remote);
        FilePlayerPrefs.SetInt(plays, count);
        Assert.True(Program.StartToMainMenu());

        var push = RunToScreen<GUI_Push>(ConstGUI.push);
        var shown = Panel<GUIBase>(push);
        Assert.Equal(push.transform.GetChild(panel), shown.transform);
        if (panel == ConstGUI.Push.FreePremiumPack)
        {
            Assert.Equal(38, Gems);
            Assert.InRange(new DateTime(Inventory.FindProductIAP("premiumCoinMultiplier").activationTime) - DateTime.Now, TimeSpan.FromHours(71.9), TimeSpan.FromHours(72));
        }
        if (panel == ConstGUI.Push.OneTimeOfferPack)
            Assert.InRange(GUI_OneTimeOfferPack.GetDateToFinish() - DateTime.Now, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(60));
        Press(shown, shown is GUIFreePremiumPack ? "BtnAccept" : "BtnClose");

        Assert.True(Program.RunToMainMenu());
        ReopenMainMenu();
        Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());
        if (panel == ConstGUI.Push.FreePremiumPack) Assert.Equal(38, Gems);
    }

    /// <summary>
    /// The one-time offer lasts one hour from when it first showed: the store's offer button is gone once its saved end
    /// time has passed; while it is ahead, the offer bought (paid by the test) from its popup gives its coins, gems and
    /// products and is not offered again.
    /// </summary>
    [Theory]
    [InlineData(30)]
    [InlineData(-1)]
    public void OneTimeOfferLastsOneHour(int minutesLeft)
    {
        RemoteSettings("{\"one_time_offer_pack_activated\": true}");
        FilePlayerPrefs.SetInt("PlayMultiplayerCount", 4);
        FilePlayerPrefs.SetString("one_time_offer_pack_time_to_finish", DateTime.Now.AddMinutes(minutesLeft).Ticks.ToString());
        PlayerPrefs.SetInt("one_time_offer_pushed", 1);
        HomeScenes.StartToMainMenu();

        HomeScenes.Press("BtnShop");
        Press(Panel<GUI_PushStarterPack>(RunToScreen<GUI_Push>(ConstGUI.push)), "BtnClose");
        var button = RunToScreen<GUIIAPStore>(ConstGUI.inapStore).transform.Find("Scroll/Viewport/Content/OneTimeOfferPanel");
        Assert.Equal(minutesLeft > 0, button.gameObject.activeSelf);
        if (minutesLeft < 0) return;

        Press(button, "BtnBuy");
        var offer = Panel<GUI_OneTimeOfferPack>(RunToScreen<GUI_Push>(ConstGUI.push));
        StandInStore.PayNext("onetimeofferpack");
        Press(offer, "BtnBuy");
        Assert.IsType<GUIPurchaseSuccess>(Panel<GUIBase>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo)));
        Assert.Equal(30000, Coins);
        Assert.Equal(90, Gems);
        Assert.Equal(3, Inventory.GetConsumableProduct(ConsumableType.PrizeTicket).stock);
        Assert.False(GUI_OneTimeOfferPack.CheckIsActiveOneTimeOfferPack());
        Press(Panel<GUIBase>(Top), "BtnAccept");
        Engine.RunFor(1f);
        Assert.False(button.gameObject.activeSelf);
    }

    static void PushedMinutesAgo(int minutes) => SavedTimeAgo("Push_last_time", TimeSpan.FromMinutes(minutes));

    /// <summary>
    /// The store's second gem pack while its offer runs (a player whose push started it): it shows the offer with its
    /// time left and buys the offer product (80 gems × 1.5), which ends the offer.
    /// </summary>
    [Fact]
    public void GemPackBuysItsOfferWhileItRuns()
    {
        FilePlayerPrefs.SetLong("offer_finish_premiumpack2", DateTime.Now.AddHours(24).Ticks);
        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnShop");
        Press(Panel<GUI_PushStarterPack>(RunToScreen<GUI_Push>(ConstGUI.push)), "BtnClose");
        var pack = RunToScreen<GUIIAPStore>(ConstGUI.inapStore).transform.Find("Scroll/Viewport/Content/PremiumCoinsPack2Panel");
        Assert.True(pack.Find("Offer").gameObject.activeSelf);
        Assert.Equal("23h 59m", pack.Find("Time").GetComponent<Text>().text);

        StandInStore.PayNext("premiumpack2offer");
        Press(pack, "BtnBuy");

        Assert.IsType<GUIPurchaseSuccess>(Panel<GUIBase>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo)));
        Assert.Equal(120, Gems);
        Assert.True(OfferManager.Instance.OfferFinished("premiumpack2"));
        Assert.False(pack.Find("Offer").gameObject.activeSelf);
    }
}
