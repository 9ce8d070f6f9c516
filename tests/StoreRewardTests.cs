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
public class StoreRewardTests : GameTest
{
    /// <summary>
    /// Free coins from the no-coins popup: with a rewarded ad filled its free-coins button shows; an ad watched to
    /// the end gives the remote number of coins (rewarded_ad_coins) and the reward popup, an ad closed early gives
    /// nothing and says so.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J21_FreeCoinsForAnAd(bool watched)
    {
        RemoteSettings("{\"rewarded_ad_coins\": 300}");
        StartToMainMenu();
        BxAdsNativePlugin.FillRewarded();
        var noCoins = Panel<GUINoCoins>(BuyBoardWithoutCoins());
        Assert.True(noCoins.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        Assert.False(noCoins.transform.Find("BtnStoreBig").gameObject.activeSelf);

        Press(noCoins, "BtnFreeCoins");
        Engine.Frames(2);
        BxAdsNativePlugin.CompleteRewardedAd(watched);

        if (watched)
        {
            var result = RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo);
            Assert.Equal("300", Panel<GUIRewardedAds>(result).transform.Find("Coins").GetComponent<Text>().text);
            Assert.Equal(300, Coins);
            Assert.DoesNotContain(ConstGUI.noCoins, HomeScenes.Stack());
            Assert.Equal(300, Reload().GetCurrencyStock(CurrencyType.virtualCoin));
        }
        else
        {
            var popup = RunToScreen<GUIPopupsGenerics>(ConstGUI.popupGeneric);
            Assert.Equal(Language.LanguageSettings.GetString("cancelwatchads_title_lbl"), popup.GetStringExtra("title"));
            Assert.Equal(0, Coins);
        }
        NoExceptions();
    }

    /// <summary>
    /// Without a filled ad the no-coins popup offers only the store (its big button), which takes its place (with no
    /// starter pack push on top), and the in-app store has no free coins either.
    /// </summary>
    [Fact]
    public void NoFreeCoinsWithoutAnAd()
    {
        StartToMainMenu();
        var noCoins = Panel<GUINoCoins>(BuyBoardWithoutCoins());
        Assert.False(noCoins.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        Assert.True(noCoins.transform.Find("BtnStoreBig").gameObject.activeSelf);

        Press(noCoins, "BtnStoreBig");
        var store = RunToScreen<GUIIAPStore>(ConstGUI.inapStore);
        Assert.False(store.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        Assert.Equal(new[] { ConstGUI.consumableShop, ConstGUI.inapStore }, HomeScenes.Stack());
    }

    /// <summary>Free coins from the in-app store's button: a watched ad gives the coins and the reward popup.</summary>
    [Fact]
    public void FreeCoinsInTheInAppStore()
    {
        StartToMainMenu();
        BxAdsNativePlugin.FillRewarded();
        HomeScenes.Press("BtnShop");
        Press(Panel<GUI_PushStarterPack>(RunToScreen<GUI_Push>(ConstGUI.push)), "BtnClose");
        var store = RunToScreen<GUIIAPStore>(ConstGUI.inapStore);
        Assert.True(store.transform.Find("BtnFreeCoins").gameObject.activeSelf);

        Press(store, "BtnFreeCoins");
        Engine.Frames(2);
        BxAdsNativePlugin.CompleteRewardedAd(true);

        Assert.IsType<GUIRewardedAds>(Panel<GUIBase>(RunToScreen<GUITransactionInfo>(ConstGUI.transactionInfo)));
        Assert.Equal(250, Coins);
        Assert.False(store.transform.Find("BtnFreeCoins").gameObject.activeSelf);
        NoExceptions();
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
    /// The prize ticket from the main menu's ticket button (shown once tickets are owned): scratching less than 35 %
    /// of it gives nothing yet; scratching past that gives the drawn prize (500 coins × 1.5), uses one ticket, and
    /// both are saved (there after a reload).
    /// </summary>
    [Fact]
    public void J22_PrizeTicket()
    {
        StartToMainMenu();
        Inventory.GetConsumableProduct(ConsumableType.PrizeTicket).Give(2);
        HomeScenes.ReopenMainMenu();
        Engine.RunFor(1f);
        HomeScenes.MenuButton("BtnTicket").onClick.Invoke();
        var brush = RunToScreen<GUITicketPrizeRandom>(ConstGUI.ticketRandom).GetComponentInChildren<UIBrush>();

        Scratch(brush, 8, 8);
        Engine.Frames(2);
        Assert.Equal(0, Coins);
        Assert.Equal(2, Tickets);

        Scratch(brush, 24, 8);
        Scratch(brush, 8, 24);
        Engine.Frames(2);

        Assert.Equal(750, Coins);
        Assert.Equal(1, Tickets);
        Assert.False(FilePlayerPrefs.HasKey("TicketPrizeRandom"));
        Reload();
        Assert.Equal(1, Tickets);
        Assert.Equal(750, Coins);
        NoExceptions();
    }

    /// <summary>
    /// The prize drawn for a ticket is kept until the ticket is scratched (reopening shows the same one): a ticket
    /// whose drawn prize was the unique board gives the board, not coins.
    /// </summary>
    [Fact]
    public void TheDrawnPrizeIsKeptUntilScratched()
    {
        StartToMainMenu();
        Inventory.GetConsumableProduct(ConsumableType.PrizeTicket).Give(1);
        FilePlayerPrefs.SetInt("TicketPrizeRandom", 1);
        var brush = OpenTicketFromTheStore().GetComponentInChildren<UIBrush>();

        Scratch(brush, 8, 8);
        Scratch(brush, 24, 8);
        Scratch(brush, 8, 24);
        Engine.Frames(2);

        Assert.True(Inventory.GetBoardProduct(BoardType.Tron).IsBought());
        Assert.Equal(0, Coins);
        Assert.Equal(0, Tickets);
    }

    /// <summary>
    /// The consumable store's ticket card: with a ticket it offers to open it (the ticket screen); without one, buying
    /// it with the coins the player lacks opens the no-coins popup and gives no ticket.
    /// </summary>
    [Fact]
    public void TicketCardInTheConsumableStore()
    {
        StartToMainMenu();
        HomeScenes.Press("BtnConsumableShop");
        var card = RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop).transform.Find("Consumables/Viewport/Content/CardPrizeTicket");
        Assert.False(card.Find("BtnOpen").gameObject.activeSelf);

        Press(card, "BtnBuy");

        RunToScreen<NoCoinsGUI>(ConstGUI.noCoins);
        Assert.Equal(0, Tickets);
        Assert.False(card.Find("BtnOpen").gameObject.activeSelf);
    }

    static float Tickets => Inventory.GetConsumableProduct(ConsumableType.PrizeTicket).stock;

    static GUITicketPrizeRandom OpenTicketFromTheStore()
    {
        HomeScenes.Press("BtnConsumableShop");
        var card = RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop).transform.Find("Consumables/Viewport/Content/CardPrizeTicket");
        Assert.True(card.Find("BtnOpen").gameObject.activeSelf);
        Press(card, "BtnOpen");
        return RunToScreen<GUITicketPrizeRandom>(ConstGUI.ticketRandom);
    }

    /// <summary>
    /// The daily gift after a play: the main menu shows it (day 1); accepted, it gives the day's coins and hoverboard and
    /// moves to day 2; the menu does not show it again until 24 h after the claim (the saved claim time moved back),
    /// then day 2 gives its coins and start boost; the gifts are there after a reload.
    /// </summary>
    [Fact]
    public void J23_DailyGift()
    {
        StartToMainMenu();
        Configuration.playCount = 1;
        HomeScenes.ReopenMainMenu();
        var gift = RunToScreen<GUIDailyGift>(ConstGUI.dailyGift);
        Assert.False(gift.transform.Find("Day1/Done").gameObject.activeSelf);

        Press(gift, "BtnAccept");

        Assert.Equal(100, Coins);
        Assert.Equal(4, Inventory.GetConsumableProduct(ConsumableType.Board).stock);
        Assert.Equal(1, FilePlayerPrefs.GetInt(DailyGiftPrize.currentDayId));
        Assert.False(GUIDailyGift.isDailyGiftAvailable());
        HomeScenes.ReopenMainMenu();
        Assert.Equal(new[] { ConstGUI.mainMenu }, HomeScenes.Stack());

        ClaimedHoursAgo(24);
        HomeScenes.ReopenMainMenu();
        gift = RunToScreen<GUIDailyGift>(ConstGUI.dailyGift);
        Assert.True(gift.transform.Find("Day1/Done").gameObject.activeSelf);
        Press(gift, "BtnAccept");

        Assert.Equal(300, Coins);
        Assert.Equal(1, Inventory.GetConsumableProduct(ConsumableType.StartBoost).stock);
        Assert.Equal(2, FilePlayerPrefs.GetInt(DailyGiftPrize.currentDayId));
        Reload();
        Assert.Equal(300, Coins);
        Assert.Equal(1, Inventory.GetConsumableProduct(ConsumableType.StartBoost).stock);
        NoExceptions();
    }

    /// <summary>The gift waits for a first play and then 24 h from the last claim (never claimed: at once).</summary>
    [Theory]
    [InlineData(0, -1, false)]
    [InlineData(1, -1, true)]
    [InlineData(1, 23, false)]
    [InlineData(3, 24, true)]
    public void DailyGiftWaitsForAPlayAnd24Hours(int plays, int claimedHoursAgo, bool shown)
    {
        StartToMainMenu();
        Configuration.playCount = plays;
        if (claimedHoursAgo >= 0) ClaimedHoursAgo(claimedHoursAgo);

        HomeScenes.ReopenMainMenu();

        Assert.Equal(shown, HomeScenes.Stack().Contains(ConstGUI.dailyGift));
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
        StartToMainMenu();
        Configuration.playCount = 1;
        FilePlayerPrefs.SetInt(DailyGiftPrize.currentDayId, 4);
        if (allBoardsOwned) foreach (var board in Inventory.GetBoards()) board.Give(1);
        var owned = Inventory.GetBoards().Where(b => b.IsBought()).Select(b => b.id).ToList();
        HomeScenes.ReopenMainMenu();

        Press(RunToScreen<GUIDailyGift>(ConstGUI.dailyGift), "BtnAccept");

        var newBoards = Inventory.GetBoards().Where(b => b.IsBought() && !owned.Contains(b.id)).ToList();
        Assert.Equal(allBoardsOwned ? 0 : 1, newBoards.Count);
        Assert.Equal(500 + (allBoardsOwned ? 1000 : 0), Coins);
        Assert.Equal(0, FilePlayerPrefs.GetInt(DailyGiftPrize.currentDayId));
        Assert.False(FilePlayerPrefs.HasKey("boardid_dailygift"));
    }

    static void ClaimedHoursAgo(int hours) =>
        FilePlayerPrefs.SetString(GUIDailyGift.giveNextDailyGift, DateTime.Now.AddHours(-hours).AddMinutes(-1).Ticks.ToString());
}
