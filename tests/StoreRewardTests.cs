using System;
using System.Linq;
using Bridadex;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StoreScenes;

/// <summary>Rewards: free coins for an ad (J21), the prize ticket (J22), the daily gift (J23).</summary>
public class StoreRewardTests : StoreTest
{
    /// <summary>
    /// Free coins for a rewarded ad, from both places that offer them: the no-coins popup (a hoverboard bought without
    /// coins; its free-coins button shows while an ad is filled) and the in-app store's button. An ad watched to the end
    /// gives the remote number of coins (rewarded_ad_coins) and the reward popup, each time; the coins are there at the
    /// next launch.
    /// </summary>
    [Fact]
    public void J21_FreeCoinsForAnAd()
    {
        RemoteSettings("{\"rewarded_ad_coins\": 300}");
        HomeScenes.StartToMainMenu();
        BxAdsNativePlugin.FillRewarded();
        var noCoins = Panel<GUINoCoins>(BuyBoardWithoutCoins());
        Assert.True(noCoins.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        Assert.False(noCoins.transform.Find("BtnStoreBig").gameObject.activeSelf);

        Press(noCoins, "BtnFreeCoins");
        Engine.Frames(2);
        BxAdsNativePlugin.CompleteRewardedAd(true);

        var reward = Panel<GUIRewardedAds>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo));
        Assert.Equal("300", reward.transform.Find("Coins").GetComponent<Text>().text);
        Assert.Equal(300, Coins);
        Assert.DoesNotContain(ConstGUI.noCoins, HomeScenes.Stack());
        Press(reward, "BtnAccept");
        Press(RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop), "BtnBack");
        Assert.True(Program.RunToMainMenu());

        BxAdsNativePlugin.FillRewarded();
        HomeScenes.Press("BtnShop");
        Press(Panel<GUI_PushStarterPack>(RunToScreen<GUI_Push>(ConstGUI.push)), "BtnClose");
        var store = RunToScreen<GUIIAPStore>(ConstGUI.inapStore);
        Assert.True(store.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        Press(store, "BtnFreeCoins");
        Engine.Frames(2);
        BxAdsNativePlugin.CompleteRewardedAd(true);

        Assert.IsType<GUIRewardedAds>(Panel<GUIBase>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo)));
        Assert.Equal(600, Coins);
        Assert.False(store.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        Relaunch();
        Assert.Equal(600, Coins);
        AssertNoExceptions();
    }

    /// <summary>An ad closed before its end gives nothing and says so.</summary>
    [Fact]
    public void AnAdClosedEarlyGivesNothing()
    {
        HomeScenes.StartToMainMenu();
        BxAdsNativePlugin.FillRewarded();
        Press(Panel<GUINoCoins>(BuyBoardWithoutCoins()), "BtnFreeCoins");
        Engine.Frames(2);
        BxAdsNativePlugin.CompleteRewardedAd(false);

        var popup = RunToScreen<GUIPopupsGenerics>(ConstGUI.popupGeneric);
        Assert.Equal(Language.LanguageSettings.GetString("cancelwatchads_title_lbl"), popup.GetStringExtra("title"));
        Assert.Equal(0, Coins);
    }

    /// <summary>
    /// Without a filled ad the no-coins popup offers only the store (its big button), which takes its place (with no
    /// starter pack push on top), and the in-app store has no free coins either.
    /// </summary>
    [Fact]
    public void NoFreeCoinsWithoutAnAd()
    {
        HomeScenes.StartToMainMenu();
        var noCoins = Panel<GUINoCoins>(BuyBoardWithoutCoins());
        Assert.False(noCoins.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        Assert.True(noCoins.transform.Find("BtnStoreBig").gameObject.activeSelf);

        Press(noCoins, "BtnStoreBig");
        var store = RunToScreen<GUIIAPStore>(ConstGUI.inapStore);
        Assert.False(store.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        Assert.Equal(new[] { ConstGUI.consumableShop, ConstGUI.inapStore }, HomeScenes.Stack());
    }

    /// <summary>The consumable store's hoverboard bought with no coins: the no-coins popup (its coins panel).</summary>
    static NoCoinsGUI BuyBoardWithoutCoins()
    {
        HomeScenes.Press("BtnConsumableShop");
        var store = RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop);
        Press(store.transform.Find("Consumables/Viewport/Content/CardBoard"), "BtnBuy");
        return RunToScreen<NoCoinsGUI>(ConstGUI.noCoins);
    }

    /// <summary>
    /// A player with a prize ticket: the main menu's ticket button opens it; scratching less than 35 % of it gives
    /// nothing yet, scratching past that gives the drawn prize (500 coins × 1.5) and uses the ticket. Then the
    /// consumable store's ticket card (no ticket left: its buy button) buys one for its coin price (1000 × 1.5) and
    /// opens it. Both are saved (there at the next launch).
    /// </summary>
    [Fact]
    public void J22_PrizeTicket()
    {
        RunInput.Owns("csmPrizeTicket", 1);
        RunInput.Holds(CurrencyType.virtualCoin, 1000);
        HomeScenes.StartToMainMenu();
        Engine.RunFor(1f);
        HomeScenes.Press("BtnTicket");
        var ticket = RunToScreen<GUITicketPrizeRandom>(ConstGUI.ticketRandom);
        var brush = ticket.GetComponentInChildren<UIBrush>();

        ScreenInput.Scratch(brush, new Vector2(8, 8));
        Engine.Frames(2);
        Assert.Equal(1000, Coins);
        Assert.Equal(1, Tickets);

        ScreenInput.Scratch(brush, new Vector2(24, 8));
        ScreenInput.Scratch(brush, new Vector2(8, 24));
        Engine.Frames(2);
        Assert.Equal(1750, Coins);
        Assert.Equal(0, Tickets);
        Assert.False(FilePlayerPrefs.HasKey("TicketPrizeRandom"));

        Press(ticket, "BtnClose");
        Assert.True(Program.RunToMainMenu());
        var card = OpenTicketCard();
        Assert.False(card.Find("BtnOpen").gameObject.activeSelf);
        Press(card, "BtnBuy");

        RunToScreen<GUITicketPrizeRandom>(ConstGUI.ticketRandom);
        Assert.Equal(1, Tickets);
        Assert.Equal(250, Coins);
        Relaunch();
        Assert.Equal(1, Tickets);
        Assert.Equal(250, Coins);
        AssertNoExceptions();
    }

    /// <summary>The ticket card bought with fewer coins than its price: the no-coins popup and no ticket.</summary>
    [Fact]
    public void TicketNotBoughtWithoutItsCoins()
    {
        RunInput.Holds(CurrencyType.virtualCoin, 1499);
        HomeScenes.StartToMainMenu();
        var card = OpenTicketCard();

        Press(card, "BtnBuy");

        RunToScreen<NoCoinsGUI>(ConstGUI.noCoins);
        Assert.Equal(0, Tickets);
        Assert.Equal(1499, Coins);
        Assert.False(card.Find("BtnOpen").gameObject.activeSelf);
    }

    /// <summary>
    /// The prize drawn for a ticket is kept until the ticket is scratched (reopening shows the same one): a ticket
    /// whose drawn prize was the unique board gives the board, not coins.
    /// </summary>
    [Fact]
    public void TheDrawnPrizeIsKeptUntilScratched()
    {
        RunInput.Owns("csmPrizeTicket", 1);
        FilePlayerPrefs.SetInt("TicketPrizeRandom", 1);
        HomeScenes.StartToMainMenu();
        var card = OpenTicketCard();
        Assert.True(card.Find("BtnOpen").gameObject.activeSelf);
        Press(card, "BtnOpen");
        var brush = RunToScreen<GUITicketPrizeRandom>(ConstGUI.ticketRandom).GetComponentInChildren<UIBrush>();

        ScreenInput.Scratch(brush, new Vector2(8, 8));
        ScreenInput.Scratch(brush, new Vector2(24, 8));
        ScreenInput.Scratch(brush, new Vector2(8, 24));
        Engine.Frames(2);

        Assert.True(Inventory.GetBoardProduct(BoardType.Tron).IsBought());
        Assert.Equal(0, Coins);
        Assert.Equal(0, Tickets);
    }

    static float Tickets => Inventory.GetConsumableProduct(ConsumableType.PrizeTicket).stock;

    /// <summary>The prize ticket's card in the consumable store, opened from the main menu; its price is the coins it costs.</summary>
    static Transform OpenTicketCard()
    {
        HomeScenes.Press("BtnConsumableShop");
        var card = RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop).transform.Find("Consumables/Viewport/Content/CardPrizeTicket");
        Assert.Equal("1500", card.Find("Price").GetComponent<Text>().text);
        return card;
    }

    /// <summary>
    /// The daily gift after a play: the main menu shows it (day 1); accepted, it gives the day's coins and hoverboard and
    /// moves to day 2; the menu does not show it again that day; at a launch 24 h after the claim day 2 gives its coins
    /// and start boost; the gifts are there at the next launch.
    /// </summary>
    [Fact]
    public void J23_DailyGift()
    {
        FilePlayerPrefs.SetInt("PlayCount", 1);
        Assert.True(Program.StartToMainMenu());
        var gift = RunToScreen<GUIDailyGift>(ConstGUI.dailyGift);
        Assert.False(gift.transform.Find("Day1/Done").gameObject.activeSelf);

        Press(gift, "BtnAccept");

        Assert.Equal(100, Coins);
        Assert.Equal(4, Inventory.GetConsumableProduct(ConsumableType.Board).stock);
        Assert.Equal(1, FilePlayerPrefs.GetInt(DailyGiftPrize.currentDayId));
        Assert.True(Program.RunToMainMenu());
        ReopenMainMenu();
        Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());

        RelaunchLater(() => SavedTimeAgo(GUIDailyGift.giveNextDailyGift, TimeSpan.FromHours(24).Add(TimeSpan.FromMinutes(1))));
        gift = RunToScreen<GUIDailyGift>(ConstGUI.dailyGift);
        Assert.True(gift.transform.Find("Day1/Done").gameObject.activeSelf);
        Press(gift, "BtnAccept");

        Assert.Equal(300, Coins);
        Assert.Equal(1, Inventory.GetConsumableProduct(ConsumableType.StartBoost).stock);
        Assert.Equal(2, FilePlayerPrefs.GetInt(DailyGiftPrize.currentDayId));
        Relaunch();
        Assert.Equal(300, Coins);
        Assert.Equal(1, Inventory.GetConsumableProduct(ConsumableType.StartBoost).stock);
        AssertNoExceptions();
    }

    /// <summary>The gift waits for a first play, and 24 h from the last claim.</summary>
    [Theory]
    [InlineData(0, -1)]
    [InlineData(1, 23)]
    public void DailyGiftWaitsForAPlayAnd24Hours(int plays, int claimedHoursAgo)
    {
        FilePlayerPrefs.SetInt("PlayCount", plays);
        if (claimedHoursAgo >= 0) SavedTimeAgo(GUIDailyGift.giveNextDailyGift, TimeSpan.FromHours(claimedHoursAgo));

        HomeScenes.StartToMainMenu();
        Engine.RunFor(1f);

        Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());
    }

    /// <summary>
    /// Day 5's random board: a board the player does not own yet (kept for the day once drawn); with every board owned,
    /// its 1000 coins instead.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DailyGiftBoardOrItsCoins(bool allBoardsOwned)
    {
        FilePlayerPrefs.SetInt("PlayCount", 1);
        FilePlayerPrefs.SetInt(DailyGiftPrize.currentDayId, 4);
        if (allBoardsOwned)
            foreach (BoardType board in Enum.GetValues(typeof(BoardType))) if (board != BoardType.Max) RunInput.Owns("brd" + board, 1);
        Assert.True(Program.StartToMainMenu());
        var owned = Inventory.GetBoards().Where(b => b.IsBought()).Select(b => b.id).ToList();

        Press(RunToScreen<GUIDailyGift>(ConstGUI.dailyGift), "BtnAccept");

        var newBoards = Inventory.GetBoards().Where(b => b.IsBought() && !owned.Contains(b.id)).ToList();
        Assert.Equal(allBoardsOwned ? 0 : 1, newBoards.Count);
        Assert.Equal(500 + (allBoardsOwned ? 1000 : 0), Coins);
        Assert.Equal(0, FilePlayerPrefs.GetInt(DailyGiftPrize.currentDayId));
        Assert.False(FilePlayerPrefs.HasKey("boardid_dailygift"));
    }
}
