using System.Linq;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StoreScenes;

public class StoreTests : GameTest
{
    /// <summary>
    /// The consumable store from the main menu: an upgrade bought with coins at the remote price of its level (× the
    /// remote price multiplier 1.5) moves to the next level and price; a hoverboard that the coins left no longer pay
    /// for opens the no-coins popup and changes nothing; what was bought is there after a reload.
    /// </summary>
    [Fact]
    public void J16_UpgradesAndConsumables()
    {
        RemoteSettings("{\"price_upgMagnetTime\": \"500;1000;1500;2000;2500\"}");
        StartToMainMenu();
        Coins = 1000;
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

        Reload();
        Assert.Equal(250, Coins);
        Assert.Equal(1, Inventory.GetUpgradeProduct(PowerUpUpgradeType.MagnetTime).currentLevel);
        Assert.Equal(3, Inventory.GetConsumableProduct(ConsumableType.Board).stock);
        NoExceptions();
    }

    /// <summary>
    /// The magnet upgrade at level 4 of 5 (price 500 × 4 × 1.5 per level × 1.5 remote = 4500): bought, it reaches its
    /// last level and its card shows the completed panel instead of the price and buy button; without the coins, the
    /// no-coins popup and no level.
    /// </summary>
    [Theory]
    [InlineData(4500, 5)]
    [InlineData(4499, 4)]
    public void UpgradeToItsLastLevel(float coins, int level)
    {
        StartToMainMenu();
        Inventory.GetUpgradeProduct(PowerUpUpgradeType.MagnetTime).Give(4);
        Coins = coins;
        HomeScenes.Press("BtnConsumableShop");
        var magnet = RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop).transform.Find("Upgrades/Viewport/Content/CardMagnetTime");
        Assert.Equal("4500", magnet.Find("Price").GetComponent<Text>().text);

        Press(magnet, "BtnBuy");

        Assert.Equal(level, Inventory.GetUpgradeProduct(PowerUpUpgradeType.MagnetTime).currentLevel);
        Assert.Equal(level == 5, magnet.Find("PanelComplete").gameObject.activeSelf);
        Assert.Equal(level != 5, magnet.Find("BtnBuy").gameObject.activeSelf);
        if (level == 5) Assert.Equal(0, Coins);
        else RunToScreen<NoCoinsGUI>(ConstGUI.noCoins);
    }

    /// <summary>
    /// The customizer store opens on the character panel with the selected character marked; choosing another one
    /// makes it the inventory's selected character (broadcast once), choosing it again changes nothing, and the choice
    /// is there after a reload.
    /// </summary>
    [Fact]
    public void J17_CharacterSelection()
    {
        StartToMainMenu();
        int changes = 0;
        Messenger.AddListener<CharacterType>(BusEvent.InventoryEvents.SelectedCharacterChanged, _ => changes++);
        HomeScenes.Press("BtnCustomShop");
        var store = RunToScreen<GUIStoreCustom>(ConstGUI.customizerStore);
        var panel = Panel<GUICharacterSelection>(store);
        Assert.True(CharacterButton(panel, "chrRoy").transform.Find("Selected").gameObject.activeSelf);
        var darryl = CharacterButton(panel, "chrDarryl");
        Assert.True(ButtonOf(darryl, "BtnSelect").gameObject.activeSelf);

        ButtonOf(darryl, "BtnSelect").onClick.Invoke();
        ButtonOf(darryl, "BtnSelect").onClick.Invoke();

        Assert.Equal(CharacterType.Darryl, Inventory.selectedCharacter);
        Assert.Equal(1, changes);
        Assert.True(darryl.transform.Find("Selected").gameObject.activeSelf);
        Assert.False(CharacterButton(panel, "chrRoy").transform.Find("Selected").gameObject.activeSelf);
        Assert.Equal(CharacterType.Darryl, Reload().selectedCharacter);
        NoExceptions();
    }

    static ButtonStoreCustomSprite CharacterButton(GUIBase panel, string id) =>
        panel.GetComponentsInChildren<ButtonStoreCustomSprite>(true).Single(b => b.id == id && b.gameObject.activeSelf);

    /// <summary>
    /// The hats of the selected character (Roy): a hat bought with coins (× 1.5) is his and is worn at once, saved as
    /// his outfit ("RoyCustomization") and not as another character's; the base hat chosen again is worn instead; a
    /// shirt the coins left do not pay for opens the no-coins popup and changes nothing; the bought hat and the outfit
    /// are there after a reload.
    /// </summary>
    [Fact]
    public void J18_Customisation()
    {
        StartToMainMenu();
        Coins = 5000;
        var store = OpenCustomizerStore(ConstGUI.CustomizerStore.hatCustom);
        var hats = Panel<GUIHatCustom>(store);
        var hat = PartButton(hats, "H001");
        Assert.Equal("4500", hat.transform.Find("PriceTag/Price").GetComponent<Text>().text);

        ButtonOf(hat, "BtnBuy").onClick.Invoke();

        Assert.True(Inventory.FindProduct("H001").IsBought());
        Assert.Equal(500, Coins);
        Assert.Equal("H001C000L000B000", FilePlayerPrefs.GetString("RoyCustomization"));
        Assert.Equal("H000C000L000B000", FilePlayerPrefs.GetString("DarrylCustomization", "H000C000L000B000"));
        Assert.True(hat.transform.Find("Selected").gameObject.activeSelf);
        Assert.StartsWith("H001", hats.busRushCharacter.customization.currentPlayerCustomizationSettings);

        ButtonOf(PartButton(hats, "H000"), "BtnSelect").onClick.Invoke();
        Assert.Equal("H000C000L000B000", FilePlayerPrefs.GetString("RoyCustomization"));

        store.ShowSubGui(ConstGUI.CustomizerStore.shirtCustom);
        var shirts = RunToPanel<GUIShirtCustom>(store);
        ButtonOf(PartButton(shirts, "C001"), "BtnBuy").onClick.Invoke();
        var noCoins = RunToScreen<NoCoinsGUI>(ConstGUI.noCoins);
        Assert.Equal("NoAvailableCoins", Panel<GUINoCoins>(noCoins).name);
        Assert.False(Inventory.FindProduct("C001").IsBought());
        Assert.Equal(500, Coins);

        Reload();
        Assert.True(Inventory.FindProduct("H001").IsBought());
        Assert.Equal(500, Coins);
        FilePlayerPrefs.ResetFilePrefs();
        Assert.Equal("H000C000L000B000", FilePlayerPrefs.GetString("RoyCustomization"));
        NoExceptions();
    }

    /// <summary>Opens the customizer store from the main menu and shows the panel of that index (its tab).</summary>
    static GUIStoreCustom OpenCustomizerStore(int panel)
    {
        HomeScenes.Press("BtnCustomShop");
        var store = RunToScreen<GUIStoreCustom>(ConstGUI.customizerStore);
        if (panel != 0) store.ShowSubGui(panel);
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
    /// Darryl's set in the sets panel: its popup totals the four parts (4 × 3000 × 1.5 coins); bought, every part is
    /// his; chosen in the panel, the equip popup dresses him in it (saved as his outfit) and the set manager takes it
    /// as the equipped set. Without the coins for the whole set the no-coins popup opens and no part is bought.
    /// </summary>
    [Theory]
    [InlineData(20000)]
    [InlineData(17999)]
    public void J19_ThemedSets(float coins)
    {
        StartToMainMenu();
        Inventory.selectedCharacter = CharacterType.Darryl;
        Coins = coins;
        var store = OpenCustomizerStore(ConstGUI.CustomizerStore.setsCustom);
        var ninja = SetButton(Panel<GUISetCustom>(store), CharacterCustomizationSet.Ninja);
        ButtonOf(ninja, "BtnSet").onClick.Invoke();
        var popup = RunToScreen<GUISets>(ConstGUI.sets);
        var buy = Panel<GUIBuyCustomSet>(popup);
        Assert.Equal("18000", buy.transform.Find("Prices").GetComponentInChildren<Text>().text.Replace(",", "").Replace(".", ""));

        ButtonOf(buy, "BtnBuy").onClick.Invoke();

        var ninjaParts = new[] { "H002", "C002", "L002", "B002" };
        if (coins < 18000)
        {
            var noCoins = RunToScreen<NoCoinsGUI>(ConstGUI.noCoins);
            Assert.Equal("NoAvailableCoins", Panel<GUINoCoins>(noCoins).name);
            Assert.All(ninjaParts, id => Assert.False(Inventory.FindProduct(id).IsBought()));
            Assert.Equal(coins, Coins);
            return;
        }
        Assert.All(ninjaParts, id => Assert.True(Inventory.FindProduct(id).IsBought()));
        Assert.Equal(2000, Coins);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUIId == ConstGUI.customizerStore, 5f));
        Engine.Frames(3);
        Assert.True(ButtonOf(ninja, "BtnSelect").gameObject.activeSelf);

        ButtonOf(ninja, "BtnSelect").onClick.Invoke();
        var equip = Panel<GUIEquipCustomSet>(RunToScreen<GUISets>(ConstGUI.sets));
        ButtonOf(equip, "BtnEquip").onClick.Invoke();

        Assert.Equal("H002C002L002B002", FilePlayerPrefs.GetString("DarrylCustomization"));
        Assert.Equal(CharacterCustomizationSet.Ninja, SetManager.Instance.equippedSetType);
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUIId == ConstGUI.customizerStore, 5f));
        Assert.All(ninjaParts, id => Assert.True(Reload().FindProduct(id).IsBought()));
        NoExceptions();
    }

    static ButtonStoreCustomSets SetButton(GUIBase panel, CharacterCustomizationSet set) =>
        panel.GetComponentsInChildren<ButtonStoreCustomSets>(true).Single(b => b.characterCustomizationSet == set && b.gameObject.activeSelf);

    /// <summary>
    /// Try a set for one run: at the third endless play the menu offers the set not bought yet (Roy's Loro set; Darryl's
    /// was given); trying it makes the next run's runner wear it, and only that run: the run after wears the saved
    /// outfit, and the set's parts are still not the player's.
    /// </summary>
    [Fact]
    public void J19_TrySetForOneRun()
    {
        StartToMainMenu();
        Configuration.lastCompletedBasicTutorialPhase = TutorialPhase.Completed;
        FilePlayerPrefs.SetInt("EndlessPlaysCount", 2);
        foreach (var id in new[] { "H002", "C002", "L002", "B002" }) Inventory.FindProduct(id).Give(1);

        HomeScenes.Press("BtnModeEndless");
        var trySet = Panel<GUITrySet>(RunToScreen<GUISets>(ConstGUI.sets));
        Press(trySet, "BtnTry");

        Assert.Equal(CharacterCustomizationSet.Loro, SetManager.Instance.GetNextTrySet());
        Assert.Equal(CharacterType.Roy, SetManager.Instance.GetNextTryCharacter());
        Assert.True(HomeScenes.RunToScene(Scenes.Endless));
        var tryRun = SetManager.Instance.GetCurrentCharacter();
        var nextRun = SetManager.Instance.GetCurrentCharacter();
        Assert.Equal("H001C001L001B001", tryRun.customization.currentPlayerCustomizationSettings);
        Assert.Equal(CharacterCustomizationSet.Loro, tryRun.setCustomization.currentSetType);
        Assert.Equal("H000C000L000B000", nextRun.customization.currentPlayerCustomizationSettings);
        Assert.Equal(CharacterCustomizationSet.None, nextRun.setCustomization.currentSetType);
        Assert.False(Inventory.FindProduct("H001").IsBought());
        NoExceptions();
    }

    /// <summary>
    /// Roy's set is the Loro set, won in the levels and not sold: its button opens the Loro popup (no part owned), whose
    /// button takes the player to the levels menu in missions mode.
    /// </summary>
    [Fact]
    public void LoroSetLeadsToTheLevels()
    {
        StartToMainMenu();
        var store = OpenCustomizerStore(ConstGUI.CustomizerStore.setsCustom);
        ButtonOf(SetButton(Panel<GUISetCustom>(store), CharacterCustomizationSet.Loro), "BtnSet").onClick.Invoke();
        var loro = Panel<GUIBuyLoroSet>(RunToScreen<GUISets>(ConstGUI.sets));
        Assert.All(new[] { "PartH", "PartC", "PartL", "PartB" }, part => Assert.False(loro.transform.Find(part + "/Bought").gameObject.activeSelf));

        Press(loro, "BtnLevels");

        RunToScreen<GUILevelsMenu>(ConstGUI.levelsMenu);
        Assert.Equal(GameMode.Mission, Configuration.currentGameMode);
        Assert.Equal(new[] { ConstGUI.levelsMenu }, HomeScenes.Stack());
    }

    /// <summary>A set part won elsewhere (the popup to equip it, as a bus station opens it) leads to its panel of the customizer store with the part on the preview.</summary>
    [Fact]
    public void PartToEquipOpensItsStorePanel()
    {
        StartToMainMenu();
        Inventory.FindProduct("C001").Give(1);
        GUIManager.instance.ShowPopup(ConstGUI.sets, "index", ConstGUI.Sets.showGuiToEquip);
        GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "partProduct", Inventory.GetCharacterCustomizationChestProductById("C001"));
        var toEquip = Panel<GUIShowGUIToEquip>(RunToScreen<GUISets>(ConstGUI.sets));

        Press(toEquip, "BtnGoToCustomStore");

        var store = RunToScreen<GUIStoreCustom>(ConstGUI.customizerStore);
        Engine.Frames(3);
        var shirts = Panel<GUIShirtCustom>(store);
        Assert.Contains("C001", shirts.busRushCharacter.customization.currentPlayerCustomizationSettings);
        Assert.True(ButtonOf(PartButton(shirts, "C001"), "BtnSelect").gameObject.activeSelf);
        NoExceptions();
    }
}
