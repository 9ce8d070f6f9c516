using System.Linq;
using BR;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StoreScenes;

public class StoreTests : StoreTest
{
    /// <summary>
    /// The consumable store from the main menu: an upgrade bought with coins at the remote price of its level (× the
    /// remote price multiplier 1.5) moves to the next level and price; a hoverboard that the coins left no longer pay
    /// for opens the no-coins popup and changes nothing; what was bought is there at the next launch.
    /// </summary>
    [Fact]
    public void J16_UpgradesAndConsumables()
    {
        RemoteSettings("{\"price_upgMagnetTime\": \"500;1000;1500;2000;2500\"}");
        RunInput.Holds(CurrencyType.virtualCoin, 1000);
        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnConsumableShop");
        var store = RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop);
        var magnet = store.transform.Find("Upgrades/Viewport/Content/CardMagnetTime");
        Assert.Equal("750", magnet.Find("Price").GetComponent<Text>().text);

        Press(magnet, "BtnBuy");

        Assert.Equal(1, Inventory.GetUpgradeProduct(PowerUpUpgradeType.MagnetTime).currentLevel);
        Assert.Equal(250, Coins);
        Assert.Equal("1500", magnet.Find("Price").GetComponent<Text>().text);
        Assert.True(magnet.Find("Level0").GetComponent<Image>().enabled);
        Assert.False(magnet.Find("Level1").GetComponent<Image>().enabled);

        var board = store.transform.Find("Consumables/Viewport/Content/CardBoard");
        Assert.Equal("450", board.Find("Price").GetComponent<Text>().text);
        Press(board, "BtnBuy");

        var noCoins = RunToScreen<NoCoinsGUI>(ConstGUI.noCoins);
        Assert.Equal("NoAvailableCoins", Panel<GUINoCoins>(noCoins).name);
        Assert.Equal(3, Inventory.GetConsumableProduct(ConsumableType.Board).stock);
        Assert.Equal(250, Coins);
        Assert.Equal("3", board.Find("Quantity").GetComponent<Text>().text);

        Relaunch();
        Assert.Equal(250, Coins);
        Assert.Equal(1, Inventory.GetUpgradeProduct(PowerUpUpgradeType.MagnetTime).currentLevel);
        Assert.Equal(3, Inventory.GetConsumableProduct(ConsumableType.Board).stock);
        AssertNoExceptions();
    }

    /// <summary>
    /// The magnet upgrade at level 4 of 5 (price 500 × 4 × 1.5 per level × 1.5 remote = 4500) bought with just those
    /// coins: it reaches its last level and its card shows the completed panel instead of the price and buy button.
    /// </summary>
    [Fact]
    public void UpgradeToItsLastLevel()
    {
        RunInput.Owns("upgMagnetTime", 4);
        RunInput.Holds(CurrencyType.virtualCoin, 4500);
        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnConsumableShop");
        var magnet = RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop).transform.Find("Upgrades/Viewport/Content/CardMagnetTime");
        Assert.Equal("4500", magnet.Find("Price").GetComponent<Text>().text);

        Press(magnet, "BtnBuy");

        Assert.Equal(5, Inventory.GetUpgradeProduct(PowerUpUpgradeType.MagnetTime).currentLevel);
        Assert.True(magnet.Find("PanelComplete").gameObject.activeSelf);
        Assert.False(magnet.Find("BtnBuy").gameObject.activeSelf);
        Assert.Equal(0, Coins);
    }

    /// <summary>
    /// The customizer store opens on the character panel with the selected character marked; a character only browsed
    /// (its page turned to, not chosen) is no longer named when the panel is shown again; choosing another one
    /// makes it the inventory's selected character (broadcast once) and marks it selected in place of its select button,
    /// and the choice is there at the next launch.
    /// </summary>
    [Fact]
    public void J17_CharacterSelection()
    {
        HomeScenes.StartToMainMenu();
        int changes = 0;
        Messenger.AddListener<CharacterType>(BusEvent.InventoryEvents.SelectedCharacterChanged, _ => changes++);
        HomeScenes.Press("BtnCustomShop");
        var store = RunToScreen<GUIStoreCustom>(ConstGUI.customizerStore);
        var panel = Panel<GUICharacterSelection>(store);
        Assert.True(CharacterButton(panel, "chrRoy").transform.Find("Selected").gameObject.activeSelf);
        var darryl = CharacterButton(panel, "chrDarryl");
        var name = panel.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>();
        UnityEngine.EventSystems.ExecuteEvents.Execute(darryl.gameObject, new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        Engine.Frames(3);
        Assert.Equal(Inventory.FindProduct("chrDarryl").name, name.text);
        Press(store, "Tab" + ConstGUI.CustomizerStore.boardSelection);
        Press(store, "Tab" + ConstGUI.CustomizerStore.characterSelection);
        Engine.Frames(3);
        Assert.Equal(Inventory.FindProduct("chrRoy").name, name.text);

        Press(darryl, "BtnSelect");

        Assert.Equal(CharacterType.Darryl, Inventory.selectedCharacter);
        Assert.Equal(1, changes);
        Assert.True(darryl.transform.Find("Selected").gameObject.activeSelf);
        Assert.False(ButtonOf(darryl, "BtnSelect").gameObject.activeSelf);
        Assert.False(CharacterButton(panel, "chrRoy").transform.Find("Selected").gameObject.activeSelf);
        Relaunch();
        Assert.Equal(CharacterType.Darryl, Inventory.selectedCharacter);
        AssertNoExceptions();
    }

    /// <summary>
    /// J6's board choice: with a second board owned (Tron), the customizer store's board tab shows a page per board, the
    /// default board chosen; a tap on Tron's page turns the carousel to it and the preview rides it; chosen, it is the
    /// inventory's selected board, and still at the next launch.
    /// </summary>
    [Fact]
    public void BoardChoice()
    {
        RunInput.Owns("brdTron", 1);
        HomeScenes.StartToMainMenu();
        var panel = RunToPanel<GUIBoardSelection>(OpenCustomizerStore(ConstGUI.CustomizerStore.boardSelection));
        var buttons = panel.GetComponentsInChildren<ButtonStoreCustomGO>(true).Where(b => b.gameObject.activeSelf).ToList();
        Assert.Equal(Inventory.GetBoards().Count, buttons.Count);
        Assert.True(buttons.Single(b => b.id == "brdDefaultBoard").transform.Find("Selected").gameObject.activeSelf);
        var tron = buttons.Single(b => b.id == "brdTron");

        UnityEngine.EventSystems.ExecuteEvents.Execute(tron.gameObject, new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        Engine.Frames(3);
        Assert.Equal(BoardType.Tron, Object.FindObjectsOfType<Board>().Single().boardType);
        Press(tron, "BtnSelect");

        Assert.Equal(BoardType.Tron, Inventory.selectedBoard);
        Assert.True(tron.transform.Find("Selected").gameObject.activeSelf);
        Relaunch();
        Assert.Equal(BoardType.Tron, Inventory.selectedBoard);
        AssertNoExceptions();
    }

    static ButtonStoreCustomSprite CharacterButton(GUIBase panel, string id) =>
        panel.GetComponentsInChildren<ButtonStoreCustomSprite>(true).Single(b => b.id == id && b.gameObject.activeSelf);

    /// <summary>
    /// The hats of the selected character (Roy): a hat bought with coins (× 1.5) is his and is worn at once, saved as
    /// his outfit ("RoyCustomization") and not as another character's; the base hat chosen again is worn instead; a
    /// shirt (its tab) the coins left do not pay for opens the no-coins popup and changes nothing; the bought hat and the
    /// outfit are there at the next launch.
    /// </summary>
    [Fact]
    public void J18_Customisation()
    {
        RunInput.Holds(CurrencyType.virtualCoin, 5000);
        HomeScenes.StartToMainMenu();
        var store = OpenCustomizerStore(ConstGUI.CustomizerStore.hatCustom);
        var hats = Panel<GUIHatCustom>(store);
        var hat = PartButton(hats, "H001");
        Assert.Equal("4500", hat.transform.Find("PriceTag/Price").GetComponent<Text>().text);

        Press(hat, "BtnBuy");

        Assert.True(Inventory.FindProduct("H001").IsBought());
        Assert.Equal(500, Coins);
        Assert.Equal("H001C000L000B000", FilePlayerPrefs.GetString("RoyCustomization"));
        Assert.Equal("H000C000L000B000", FilePlayerPrefs.GetString("DarrylCustomization", "H000C000L000B000"));
        Assert.True(hat.transform.Find("Selected").gameObject.activeSelf);
        Assert.StartsWith("H001", hats.busRushCharacter.customization.currentPlayerCustomizationSettings);

        Press(PartButton(hats, "H000"), "BtnSelect");
        Assert.Equal("H000C000L000B000", FilePlayerPrefs.GetString("RoyCustomization"));

        Press(store, "Tab" + ConstGUI.CustomizerStore.shirtCustom);
        var shirts = RunToPanel<GUIShirtCustom>(store);
        Press(PartButton(shirts, "C001"), "BtnBuy");
        var noCoins = RunToScreen<NoCoinsGUI>(ConstGUI.noCoins);
        Assert.Equal("NoAvailableCoins", Panel<GUINoCoins>(noCoins).name);
        Assert.False(Inventory.FindProduct("C001").IsBought());
        Assert.Equal(500, Coins);

        Relaunch();
        Assert.True(Inventory.FindProduct("H001").IsBought());
        Assert.Equal(500, Coins);
        Assert.Equal("H000C000L000B000", FilePlayerPrefs.GetString("RoyCustomization"));
        AssertNoExceptions();
    }

    /// <summary>Opens the customizer store from the main menu and presses the tab of the panel of that index.</summary>
    static GUIStoreCustom OpenCustomizerStore(int panel)
    {
        HomeScenes.Press("BtnCustomShop");
        var store = RunToScreen<GUIStoreCustom>(ConstGUI.customizerStore);
        if (panel != 0) Press(store, "Tab" + panel);
        Engine.Frames(3);
        return store;
    }

    static T RunToPanel<T>(GUIBase store) where T : GUIBase
    {
        Engine.Frames(3);
        return Panel<T>(store);
    }

    static ButtonStoreCustomSprite PartButton(GUIBase panel, string id) =>
        panel.GetComponentsInChildren<ButtonStoreCustomSprite>(true).Single(b => b.id == id && b.gameObject.activeSelf);

    /// <summary>
    /// Darryl (chosen in the character panel) and his set in the sets panel: its popup totals the four parts (4 × 3000
    /// × 1.5 coins); bought, every part is his; chosen in the panel, the equip popup dresses him in it (saved as his
    /// outfit) and the set manager takes it as the equipped set. The set is there at the next launch.
    /// </summary>
    [Fact]
    public void J19_ThemedSets()
    {
        RunInput.Holds(CurrencyType.virtualCoin, 20000);
        HomeScenes.StartToMainMenu();
        var store = OpenCustomizerStore(ConstGUI.CustomizerStore.characterSelection);
        Press(CharacterButton(Panel<GUICharacterSelection>(store), "chrDarryl"), "BtnSelect");
        Press(store, "Tab" + ConstGUI.CustomizerStore.setsCustom);
        Engine.Frames(3);
        var ninja = SetButton(Panel<GUISetCustom>(store), CharacterCustomizationSet.Ninja);
        Press(ninja, "BtnSet");
        var buy = Panel<GUIBuyCustomSet>(RunToScreen<GUISets>(ConstGUI.sets));
        Assert.Equal("18000", buy.transform.Find("Prices").GetComponentInChildren<Text>().text.Replace(",", "").Replace(".", ""));

        Press(buy, "BtnBuy");

        Assert.All(NinjaParts, id => Assert.True(Inventory.FindProduct(id).IsBought()));
        Assert.Equal(2000, Coins);
        RunToScreen<GUIStoreCustom>(ConstGUI.customizerStore);
        Assert.True(ButtonOf(ninja, "BtnSelect").gameObject.activeSelf);

        Press(ninja, "BtnSelect");
        var equip = Panel<GUIEquipCustomSet>(RunToScreen<GUISets>(ConstGUI.sets));
        Press(equip, "BtnEquip");

        Assert.Equal("H002C002L002B002", FilePlayerPrefs.GetString("DarrylCustomization"));
        Assert.Equal(CharacterCustomizationSet.Ninja, SetManager.Instance.equippedSetType);
        RunToScreen<GUIStoreCustom>(ConstGUI.customizerStore);

        Relaunch();
        Assert.All(NinjaParts, id => Assert.True(Inventory.FindProduct(id).IsBought()));
        Assert.Equal(CharacterType.Darryl, Inventory.selectedCharacter);
        AssertNoExceptions();
    }

    static readonly string[] NinjaParts = { "H002", "C002", "L002", "B002" };

    /// <summary>A set is bought whole: without the coins for all its parts, the no-coins popup and no part bought.</summary>
    [Fact]
    public void SetNotBoughtWithoutTheCoinsForAllItsParts()
    {
        RunInput.Holds(CurrencyType.virtualCoin, 17999);
        HomeScenes.StartToMainMenu();
        var store = OpenCustomizerStore(ConstGUI.CustomizerStore.characterSelection);
        Press(CharacterButton(Panel<GUICharacterSelection>(store), "chrDarryl"), "BtnSelect");
        Press(store, "Tab" + ConstGUI.CustomizerStore.setsCustom);
        Engine.Frames(3);
        Press(SetButton(Panel<GUISetCustom>(store), CharacterCustomizationSet.Ninja), "BtnSet");

        Press(Panel<GUIBuyCustomSet>(RunToScreen<GUISets>(ConstGUI.sets)), "BtnBuy");

        Assert.Equal("NoAvailableCoins", Panel<GUINoCoins>(RunToScreen<NoCoinsGUI>(ConstGUI.noCoins)).name);
        Assert.All(NinjaParts, id => Assert.False(Inventory.FindProduct(id).IsBought()));
        Assert.Equal(17999, Coins);
    }

    /// <summary>
    /// Roy's set is the Loro set, won in the levels and not sold: its button opens the Loro popup (no part owned), whose
    /// button takes the player to the levels menu in missions mode.
    /// </summary>
    [Fact]
    public void LoroSetLeadsToTheLevels()
    {
        HomeScenes.StartToMainMenu();
        var store = OpenCustomizerStore(ConstGUI.CustomizerStore.setsCustom);
        Press(SetButton(Panel<GUISetCustom>(store), CharacterCustomizationSet.Loro), "BtnSet");
        var loro = Panel<GUIBuyLoroSet>(RunToScreen<GUISets>(ConstGUI.sets));
        Assert.All(new[] { "PartH", "PartC", "PartL", "PartB" }, part => Assert.False(loro.transform.Find(part + "/Bought").gameObject.activeSelf));

        Press(loro, "BtnLevels");

        RunToScreen<GUILevelsMenu>(ConstGUI.levelsMenu);
        Assert.Equal(GameMode.Mission, Configuration.currentGameMode);
        Assert.Equal(new[] { ConstGUI.levelsMenu }, HomeScenes.Stack());
    }

    static ButtonStoreCustomSets SetButton(GUIBase panel, CharacterCustomizationSet set) =>
        panel.GetComponentsInChildren<ButtonStoreCustomSets>(true).Single(b => b.characterCustomizationSet == set && b.gameObject.activeSelf);

    /// <summary>
    /// Try a set for one run: at the third endless play the menu offers the set not bought yet (Roy's Loro set; Darryl's
    /// is owned); tried, the run the game starts has its runner wear it, and only that run: restarted from the pause
    /// screen, the next run's runner wears the saved outfit, and the set's parts are still not the player's.
    /// </summary>
    [Fact]
    public void TrySetForOneRun()
    {
        FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)TutorialPhase.Completed);
        FilePlayerPrefs.SetInt("EndlessPlaysCount", 2);
        foreach (var id in NinjaParts) RunInput.Owns(id, 1);
        HomeScenes.StartToMainMenu();

        HomeScenes.Press("BtnModeEndless");
        Press(Panel<GUITrySet>(RunToScreen<GUISets>(ConstGUI.sets)), "BtnTry");

        var tryRun = RunToRun(null);
        Assert.Equal("H001C001L001B001", tryRun.customization.currentPlayerCustomizationSettings);
        Assert.Equal(CharacterCustomizationSet.Loro, tryRun.setCustomization.currentSetType);
        // The runner runs a moment (the run's opening is over), then the player pauses and restarts.
        Engine.RunFor(1f);
        ScreenInput.Press("BtnPause");
        ScreenInput.Press("BtnRestart");
        var nextRun = RunToRun(tryRun);
        Assert.Equal(CharacterType.Roy, nextRun.characterType);
        Assert.Equal("H000C000L000B000", nextRun.customization.currentPlayerCustomizationSettings);
        Assert.Equal(CharacterCustomizationSet.None, nextRun.setCustomization.currentSetType);
        Assert.False(Inventory.FindProduct("H001").IsBought());
        AssertNoExceptions();
    }

    /// <summary>Runs frames until an endless run other than the last one has its runner and its in-game screen taking input; its runner.</summary>
    static BusRushCharacter RunToRun(BusRushCharacter last)
    {
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && GUIManager.instance.currentGUI.inputActive
            && EndlessGameRules.current != null && EndlessGameRules.current.character != null && EndlessGameRules.current.character != last, 20f),
            "no endless run; on top: " + GUIManager.instance.currentGUI);
        return EndlessGameRules.current.character;
    }
}
