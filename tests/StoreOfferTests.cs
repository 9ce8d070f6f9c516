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
public class StoreOfferTests : GameTest
{
    /// <summary>
    /// Once a player has run 8 minutes in endless, the menu pushes an offer every 2 hours in the remote order
    /// (starter pack, gem pack, gem pack): the starter pack first, starting its 48 h window; nothing 1 h later; 2 h
    /// later the gem pack's offer (80 gems for the pack of 60), starting its window; bought (paid by the test), its
    /// offer ends, so the next push
    /// skips it and comes back to the starter pack.
    /// </summary>
    [Fact]
    public void J24_OffersAndPushPopups()
    {
        StartToMainMenu();
        Configuration.endlessSecondsCount = 8 * 60;

        HomeScenes.ReopenMainMenu();
        var starter = Panel<GUI_PushStarterPack>(RunToScreen<GUI_Push>(ConstGUI.push));
        Assert.Equal("starterpack1", starter.GetType().GetField("m_starterPackId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(starter));
        Assert.True(OfferManager.Instance.IsInitialized("starterpack1"));
        Assert.Equal("1d 23h", starter.transform.Find("timeText").GetComponent<Text>().text);
        Press(starter, "BtnClose");

        PushedMinutesAgo(60);
        HomeScenes.ReopenMainMenu();
        Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());

        PushedMinutesAgo(121);
        HomeScenes.ReopenMainMenu();
        var gems = Panel<GUI_PushCoinsPack>(RunToScreen<GUI_Push>(ConstGUI.push));
        Assert.Equal("90", gems.transform.Find("IAPCoinsText").GetComponent<Text>().text);
        Assert.True(OfferManager.Instance.IsInitialized("premiumpack2"));
        StandInStore.PayNext("premiumpack2offer");
        Press(gems, "BtnBuy");
        Assert.IsType<GUIPurchaseSuccess>(Panel<GUIBase>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo)));
        Assert.Equal(120, Gems);
        Assert.True(OfferManager.Instance.OfferFinished("premiumpack2"));

        PushedMinutesAgo(121);
        HomeScenes.ReopenMainMenu();
        Assert.IsType<GUI_PushStarterPack>(Panel<GUIBase>(RunToScreen<GUI_Push>(ConstGUI.push)));
        NoExceptions();
    }

    /// <summary>
    /// The starter pack's window: the in-app store pushes it while it has not started; once its saved end time has
    /// passed, the open popup closes itself, and neither the store nor the push rotation offers it again.
    /// </summary>
    [Fact]
    public void StarterPackOfferEndsWithItsWindow()
    {
        StartToMainMenu();
        HomeScenes.Press("BtnShop");
        RunToScreen<GUI_Push>(ConstGUI.push);
        Assert.True(OfferManager.Instance.IsInitialized("starterpack1"));

        FilePlayerPrefs.SetLong("offer_finish_starterpack1", DateTime.Now.AddMinutes(-1).Ticks);
        Engine.RunFor(2f);

        Assert.Equal(new[] { ConstGUI.mainMenu, ConstGUI.inapStore }, HomeScenes.Stack());
        Press(Top, "BtnClose");
        Engine.RunFor(1f);
        HomeScenes.Press("BtnShop");
        RunToScreen<GUIIAPStore>(ConstGUI.inapStore);
        Engine.Frames(3);
        Assert.Equal(new[] { ConstGUI.mainMenu, ConstGUI.inapStore }, HomeScenes.Stack());

        Configuration.endlessSecondsCount = 8 * 60;
        FilePlayerPrefs.SetInt("Push_index", 0);
        HomeScenes.ReopenMainMenu();
        Assert.IsType<GUI_PushCoinsPack>(Panel<GUIBase>(RunToScreen<GUI_Push>(ConstGUI.push)));
        Assert.Equal(2, FilePlayerPrefs.GetInt("Push_index"));
    }

    /// <summary>
    /// The menu's own offers, each shown once when its conditions hold (before any other popup): the free premium pack
    /// (switched on remotely, after 4 endless runs: it gives 25 × 1.5 gems and the 72 h multiplier), the one-time
    /// offer (switched on remotely, after 4 multiplayer games: its 1 h window starts), the subscription (after 10
    /// endless runs).
    /// </summary>
    [Theory]
    [InlineData("{\"free_premium_pack_is_activated\": true}", ConstGUI.Push.FreePremiumPack)]
    [InlineData("{\"one_time_offer_pack_activated\": true}", ConstGUI.Push.OneTimeOfferPack)]
    [InlineData("{}", ConstGUI.Push.Subscription1)]
    public void MenuOffersShowOnce(string remote, int panel)
    {
        RemoteSettings(remote);
        StartToMainMenu();
        if (panel == ConstGUI.Push.FreePremiumPack) Configuration.playEndlessCount = 4;
        if (panel == ConstGUI.Push.OneTimeOfferPack) Configuration.playMultiplayerCount = 4;
        if (panel == ConstGUI.Push.Subscription1) Configuration.playEndlessCount = 10;

        HomeScenes.ReopenMainMenu();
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

        HomeScenes.ReopenMainMenu();
        Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());
        if (panel == ConstGUI.Push.FreePremiumPack) Assert.Equal(38, Gems);
    }

    /// <summary>
    /// The one-time offer lasts one hour from when it first showed: the store's offer button is there while its saved
    /// end time is ahead and gone once it has passed; bought (paid by the test) from its popup, it gives its coins,
    /// gems and products and is not offered again.
    /// </summary>
    [Theory]
    [InlineData(30, false)]
    [InlineData(30, true)]
    [InlineData(-1, false)]
    public void OneTimeOfferLastsOneHour(int minutesLeft, bool buy)
    {
        RemoteSettings("{\"one_time_offer_pack_activated\": true}");
        StartToMainMenu();
        Configuration.playMultiplayerCount = 4;
        FilePlayerPrefs.SetString("one_time_offer_pack_time_to_finish", DateTime.Now.AddMinutes(minutesLeft).Ticks.ToString());
        PlayerPrefs.SetInt("one_time_offer_pushed", 1);

        HomeScenes.Press("BtnShop");
        Press(Panel<GUI_PushStarterPack>(RunToScreen<GUI_Push>(ConstGUI.push)), "BtnClose");
        var button = RunToScreen<GUIIAPStore>(ConstGUI.inapStore).transform.Find("Scroll/Viewport/Content/OneTimeOfferPanel");
        Assert.Equal(minutesLeft > 0, button.gameObject.activeSelf);
        if (!buy) return;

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
        NoExceptions();
    }

    static void PushedMinutesAgo(int minutes) =>
        FilePlayerPrefs.SetString("Push_last_time", DateTime.Now.AddMinutes(-minutes).Ticks.ToString());

    /// <summary>
    /// The store's second gem pack while its offer runs (started as its push starts it): it shows the offer with its time
    /// left and buys the offer product (80 gems × 1.5), which ends the offer; without the offer it buys the pack (60 × 1.5).
    /// </summary>
    [Theory]
    [InlineData(false, "premiumpack2", 90)]
    [InlineData(true, "premiumpack2offer", 120)]
    public void GemPackBuysItsOfferWhileItRuns(bool offerRunning, string bought, int gems)
    {
        StartToMainMenu();
        if (offerRunning) OfferBusManager.Instance.StartIAPOffer("premiumpack2");
        HomeScenes.Press("BtnShop");
        Press(Panel<GUI_PushStarterPack>(RunToScreen<GUI_Push>(ConstGUI.push)), "BtnClose");
        var pack = RunToScreen<GUIIAPStore>(ConstGUI.inapStore).transform.Find("Scroll/Viewport/Content/PremiumCoinsPack2Panel");
        Assert.Equal(offerRunning, pack.Find("Offer").gameObject.activeSelf);
        if (offerRunning) Assert.Equal("23h 59m", pack.Find("Time").GetComponent<Text>().text);

        StandInStore.PayNext(bought);
        Press(pack, "BtnBuy");

        Assert.IsType<GUIPurchaseSuccess>(Panel<GUIBase>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo)));
        Assert.Equal(gems, Gems);
        Assert.Equal(offerRunning, OfferManager.Instance.OfferFinished("premiumpack2"));
        Assert.False(pack.Find("Offer").gameObject.activeSelf);
        NoExceptions();
    }
}
