// The store, customisation and reward screens: prefabs with their serialized references (buttons wired as the
// inspector wires them), in the GUIManager's UIDataBase by ConstGUI id: consumable store, no-coins popup, purchase
// results, customizer store, sets, in-app store, offers, prize ticket, daily gift.
using System;
using System.Collections.Generic;
using System.Linq;
using BR.Store;
using BR.UI;
using BR.GUI;
using BR.Utils;
using Language.Components;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Screens;

/// <summary>
/// Every builder here is static, and All calls each screen builder once per call, so a second call
/// of All builds a second, separate set of prefabs. The private helpers at the end of the class
/// (cards, carousels, button templates, prizes, preview rigs) are shared by several screens, and
/// each of their calls makes new objects rather than reusing earlier ones.
/// </summary>
public static class StoreScreens
{
    /// <summary>The screens of this part, by ConstGUI id.</summary>
    public static IEnumerable<(int id, GameObject prefab)> All() => new List<(int id, GameObject prefab)>
        {
            (ConstGUI.consumableShop, ConsumableStore()),
            (ConstGUI.noCoins, NoCoins()),
            (ConstGUI.transactionInfo, TransactionInfo()),
            (ConstGUI.customizerStore, CustomizerStore()),
            (ConstGUI.sets, Sets()),
            (ConstGUI.inapStore, IAPStore()),
            (ConstGUI.push, Push()),
            (ConstGUI.ticketRandom, TicketRandom()),
            (ConstGUI.dailyGift, DailyGift()),
        };

    /// <summary>
    /// GUIConsumableStore: two snap carousels, the consumables (hoverboard, start boost, the prize ticket's card with buy
    /// and open) and the upgrades (magnet, jetpack: level marks, price, max-level panel), each card with its buy and
    /// information buttons; the centre marker the cards compare with, the buttons that stop the first scroll.
    /// </summary>
    public static GameObject ConsumableStore() => Engine.CreatePrefab("GUIConsumableStore", go =>
    {
        // The GUIConsumableStore is added first because its methods (CancelConsumableAutoDrag,
        // CancelUpgradeAutoDrag, OnCancel) are wired as button handlers further down.
        var store = go.AddComponent<GUIConsumableStore>();
        // This one centre transform goes to every card in both carousels through m_ScreenOfCenter,
        // so they all compare against the same marker.
        var centre = Child(go, "ScreenOfCenter").transform;
        // Carousel returns the ScrollRect with a HorizontalScrollSnap on it; the cards are made
        // children of its content, so the carousel's page order is the order the cards are built
        // here.
        var consumables = Carousel(go, "Consumables");
        // Board and StartBoost use the base ButtonStoreConsumables, so the consumable pages run:
        // board, start boost, then the prize ticket built below.
        foreach (var type in new[] { ConsumableType.Board, ConsumableType.StartBoost })
        {
            // Card wires only the information button; the buy button is added here because the
            // ticket card needs its buy and open buttons stored in fields instead.
            var button = Card<ButtonStoreConsumables>(consumables, centre, type);
            Button(button.gameObject, "BtnBuy", button.ButtonBuyOnClick);
        }
        // Card's constraint shows ButtonStoreTicket is a ButtonStoreConsumables, so Card fills the
        // ticket's shared fields and the next two lines add the ticket's own buy and open buttons.
        var ticket = Card<ButtonStoreTicket>(consumables, centre, ConsumableType.PrizeTicket);
        Engine.SetField(ticket, "m_buyButton", Button(ticket.gameObject, "BtnBuy", ticket.ButtonBuyOnClick).gameObject);
        Engine.SetField(ticket, "m_openButton", Button(ticket.gameObject, "BtnOpen", ticket.OpenButtonOnClick).gameObject);
        // The upgrade cards are built inline, not by Card, because Card takes a ConsumableType
        // while these are PowerUpUpgradeType values.
        var upgrades = Carousel(go, "Upgrades");
        foreach (var type in new[] { PowerUpUpgradeType.MagnetTime, PowerUpUpgradeType.JetpackTime })
        {
            // The name comes from the enum value's name, e.g. PowerUpUpgradeType.MagnetTime gives
            // "CardMagnetTime".
            var card = Child(upgrades.content.gameObject, "Card" + type);
            // The same two information animation states the consumable cards get in Card.
            Animation(card, "showInformation", "hideInformation");
            var button = card.AddComponent<ButtonStoreUpgrade>();
            Engine.SetField(button, "m_ScreenOfCenter", centre);
            Engine.SetField(button, "m_consumableType", type);
            // Five level marks named Level0 to Level4, one Image each, in index order in
            // m_iconLevelUpgrade.
            Engine.SetField(button, "m_iconLevelUpgrade", Enumerable.Range(0, 5).Select(i => Child(card, "Level" + i).AddComponent<Image>()).ToArray());
            Engine.SetField(button, "m_textPrice", Text(card, "Price"));
            Engine.SetField(button, "m_buttonBuy", Button(card, "BtnBuy", button.ButtonBuyOnClick).gameObject);
            Engine.SetField(button, "m_panelPrice", Child(card, "PanelPrice"));
            // The complete-upgrade panel starts inactive while the price panel next to it is left
            // active.
            Engine.SetField(button, "m_panelCompleteUpgrade", Inactive(Child(card, "PanelComplete")));
            Engine.SetField(button, "m_buttonInformation", Button(card, "BtnInformation", button.ButtonInformationOnClick).gameObject);
        }
        // GetComponent finds the snap that Carousel added to the carousel's object.
        Engine.SetField(store, "m_HorizontalConsumable", consumables.GetComponent<HorizontalScrollSnap>());
        // The consumable and upgrade carousels are given the same first-entry scroll speed, 2.
        Engine.SetField(store, "m_ConsumableSpeedScrollFirstEnter", 2f);
        // Each carousel has its own cancel button, built inactive, wired to the store's cancel
        // method for that carousel.
        Engine.SetField(store, "m_ConsumableAutoCancelDragButton", Inactive(Button(go, "BtnCancelConsumableScroll", store.CancelConsumableAutoDrag).gameObject));
        Engine.SetField(store, "m_HorizontalUpgrade", upgrades.GetComponent<HorizontalScrollSnap>());
        Engine.SetField(store, "m_UpgradeSpeedScrollFirstEnter", 2f);
        Engine.SetField(store, "m_UpgradeAutoCancelDragButton", Inactive(Button(go, "BtnCancelUpgradeScroll", store.CancelUpgradeAutoDrag).gameObject));
        Button(go, "BtnBack", store.OnCancel);
    });

    /// <summary>A consumable's card in the carousel ("Card&lt;type&gt;"): its quantity and price, its information button and animation.</summary>
    static T Card<T>(ScrollRect carousel, Transform centre, ConsumableType type) where T : ButtonStoreConsumables
    {
        // The card sits under the carousel's content, so the snap counts it as a page; its name
        // uses the ConsumableType name, e.g. "CardBoard".
        var card = Child(carousel.content.gameObject, "Card" + type);
        Animation(card, "showInformation", "hideInformation");
        // Adding T rather than the base type lets ButtonStoreTicket get the same shared wiring as
        // the plain consumable cards.
        var button = card.AddComponent<T>();
        Engine.SetField(button, "m_ScreenOfCenter", centre);
        Engine.SetField(button, "m_consumableType", type);
        // Quantity and price are separate text children of the card, each stored in its own field
        // of the button.
        Engine.SetField(button, "m_textQuantity", Text(card, "Quantity"));
        Engine.SetField(button, "m_textPrice", Text(card, "Price"));
        Engine.SetField(button, "m_buttonInformation", Button(card, "BtnInformation", button.ButtonInformationOnClick).gameObject);
        // The card is returned as T so the caller can set fields that only the subclass has.
        return button;
    }

    /// <summary>
    /// NoCoinsGUI: its panels in ConstGUI.NoCoins order: no coins, no gems, neither (GUINoCoins, each with its free-coins,
    /// store and close buttons) and the gem pack offered directly (GUINoPremiumCoins: its pack, quantity, store, close).
    /// </summary>
    public static GameObject NoCoins() => Engine.CreatePrefab("NoCoinsGUI", go =>
    {
        // NoCoinsGUI is given no references here; its panels are its children, created in the
        // order below.
        go.AddComponent<NoCoinsGUI>();
        // The three GUINoCoins panels share one layout and differ only in their name and the
        // premiumCoins flag.
        foreach (var name in new[] { "NoAvailableCoins", "NoAvailableGems", "NoAvailableCoinsGems" })
        {
            var panel = Child(go, name).AddComponent<GUINoCoins>();
            Engine.SetField(panel, "m_buttonFreeCoins", Button(panel.gameObject, "BtnFreeCoins", panel.ButtonRewardOnClick).gameObject);
            Engine.SetField(panel, "m_buttonStoreSmall", Button(panel.gameObject, "BtnStoreSmall", panel.ButtonStoreOnClick).gameObject);
            // Both the small and the big store button call the same ButtonStoreOnClick; the big
            // one differs only by its label child.
            var big = Button(panel.gameObject, "BtnStoreBig", panel.ButtonStoreOnClick);
            // The label gets a Text and a StringLanguageSettings on the same object, but no string
            // id and no field reference are set on it here.
            Child(big.gameObject, "Label").AddComponent<Text>().gameObject.AddComponent<StringLanguageSettings>();
            Engine.SetField(panel, "m_buttonStoreBig", big.gameObject);
            Engine.SetField(panel, "description", Label(panel.gameObject, "Description"));
            // premiumCoins is false only for "NoAvailableCoins"; the gems panel and the
            // coins-and-gems panel both get true.
            Engine.SetField(panel, "premiumCoins", name != "NoAvailableCoins");
            Button(panel.gameObject, "BtnClose", panel.ButtonCloseOnClick);
        }
        // The gem-pack panel is built after the loop, so it is the fourth child of the screen.
        var premium = Child(go, "NoPremiumAvailable").AddComponent<GUINoPremiumCoins>();
        Engine.SetField(premium, "m_PremiumCoinsButton", Button(premium.gameObject, "BtnPremiumCoins", premium.PremiumCoinsButtonOnClick).gameObject);
        Engine.SetField(premium, "m_QuantityText", Child(premium.gameObject, "Quantity").AddComponent<TextMeshProUGUI>());
        Button(premium.gameObject, "BtnStore", premium.GoStoreButton);
        Button(premium.gameObject, "BtnClose", premium.ButtonCloseOnClick);
    });

    /// <summary>GUITransactionInfo: the purchase failed, purchase succeeded, rewarded ad and starter pack panels (ConstGUI.TransactionInfo).</summary>
    public static GameObject TransactionInfo() => Engine.CreatePrefab("GUITransactionInfo", go =>
    {
        // GUITransactionInfo gets no fields; its four panels are children in the order failed,
        // success, rewarded ad, starter pack.
        go.AddComponent<GUITransactionInfo>();
        var failed = Child(go, "PurchaseFailed").AddComponent<GUIPurchaseFailed>();
        // Every accept button on this screen is wired to its own panel's OnCancel.
        Button(failed.gameObject, "BtnAccept", failed.OnCancel);
        var success = Child(go, "PurchaseSuccess").AddComponent<GUIPurchaseSuccess>();
        Button(success.gameObject, "BtnAccept", success.OnCancel);
        var rewarded = Child(go, "RewardedAds").AddComponent<GUIRewardedAds>();
        // The rewarded-ad panel alone keeps a reference to a coins text.
        Engine.SetField(rewarded, "m_coinsNumberText", Text(rewarded.gameObject, "Coins"));
        Button(rewarded.gameObject, "BtnAccept", rewarded.OnCancel);
        var starter = Child(go, "StarterPackPurchased").AddComponent<GUIPurchaseStarterPack>();
        Engine.SetField(starter, "m_descriptionText", Label(starter.gameObject, "Description"));
        // The starter pack panel has a choose button as well as its accept button.
        Button(starter.gameObject, "BtnChoose", starter.ChooseButtonOnClick);
        Button(starter.gameObject, "BtnAccept", starter.OnCancel);
    });

    /// <summary>
    /// GUIStoreCustom: its panels in ConstGUI.CustomizerStore order (characters, boards, boots, hats, shirts, pants,
    /// sets; inactive until shown), a tab per panel ("Tab&lt;index&gt;": its button shows the panel, its animator) and the
    /// back button.
    /// </summary>
    public static GameObject CustomizerStore()
    {
        // The preview rig and both databases are built once, outside the prefab's setup, and the
        // same objects are handed to every panel that takes them.
        var camera = PreviewCamera("CameraCustom");
        var characters = CharacterDataBase();
        // The board panel's database comes from Scenes.BoardDataBase rather than a builder in this
        // class.
        var boardData = Scenes.BoardDataBase();
        return Engine.CreatePrefab("GUIStoreCustom", go =>
        {
            var store = go.AddComponent<GUIStoreCustom>();
            // A tab per panel: its animator, and its button that shows that panel.
            Engine.SetField(store, "m_animatorButtons", Enumerable.Range(0, 7).Select(i =>
            {
                var tab = Button(go, "Tab" + i, null);
                Engine.AddPersistentListener(tab.onClick, store.ShowSubGui, i);
                // m_animatorButtons holds the tabs' Animators in tab index order, so index i of
                // that array belongs to Tab i.
                return tab.gameObject.AddComponent<Animator>();
            }).ToArray());

            // The panel object is made inactive before its component is added, so the panel starts
            // hidden.
            var selection = Inactive(Child(go, "CharacterSelection")).AddComponent<GUICharacterSelection>();
            Engine.SetField(selection, "m_characterDataBase", characters);
            // The button template sits under the panel itself, beside the carousel, not inside the
            // carousel's content.
            Engine.SetField(selection, "m_buttonBasic", PartButton(selection.gameObject));
            Engine.SetField(selection, "m_nameCharacterText", Child(selection.gameObject, "Name").AddComponent<TextMeshProUGUI>());
            // Pages registers selection.ItemShown on the carousel snap's page-change event and
            // returns the snap stored in m_horizontal.
            Engine.SetField(selection, "m_horizontal", Pages(Carousel(selection.gameObject, "Carousel"), selection.ItemShown));
            Engine.SetField(selection, "m_goCamera", camera);
            // Each panel gets its own new material from the "Unlit/Transparent" shader rather than
            // sharing one.
            Engine.SetField(selection, "m_shadowMaterial", new Material(Shader.Find("Unlit/Transparent")));
            Engine.SetField(selection, "m_uiObjectRotator", Child(selection.gameObject, "Rotator").AddComponent<UIObjectRotator>());

            // The board panel uses BoardButton, whose icon is a pivot for an object, where the
            // character panel's template has a sprite icon.
            var boards = Inactive(Child(go, "BoardSelection")).AddComponent<GUIBoardSelection>();
            Engine.SetField(boards, "m_boardDataBase", boardData);
            Engine.SetField(boards, "m_buttonBasic", BoardButton(boards.gameObject));
            Engine.SetField(boards, "m_goCamera", camera);
            Engine.SetField(boards, "m_shadowMaterial", new Material(Shader.Find("Unlit/Transparent")));
            Engine.SetField(boards, "m_horizontal", Pages(Carousel(boards.gameObject, "Carousel"), boards.ItemShown));
            Engine.SetField(boards, "m_uiObjectRotator", Child(boards.gameObject, "Rotator").AddComponent<UIObjectRotator>());

            // The four part panels share one layout (carousel, scaled items, sprite button
            // template, the shared rig) and differ only in their component type and name.
            PartsPanel<GUIBootsCustom>(go, "BootsCustom", camera);
            PartsPanel<GUIHatCustom>(go, "HatCustom", camera);
            PartsPanel<GUIShirtCustom>(go, "ShirtCustom", camera);
            PartsPanel<GUIPantCustom>(go, "PantCustom", camera);

            // The sets panel is built last, so it is the seventh panel child after the four part
            // panels.
            var sets = Inactive(Child(go, "SetsCustom")).AddComponent<GUISetCustom>();
            var setCarousel = Carousel(sets.gameObject, "Carousel");
            Engine.SetField(sets, "m_buttonBasic", SetButton(sets.gameObject));
            Engine.SetField(sets, "m_horizontal", Pages(setCarousel, sets.ItemShown));
            // ScaleItems goes on the same carousel whose snap reports page changes, so both act on
            // the same pages.
            Engine.SetField(sets, "m_scaleItemCenter", ScaleItems(setCarousel));
            // One icon per CharacterCustomizationSet name, looked up by Icons under "UI/Icons/".
            Engine.SetField(sets, "m_itemsIcons", Icons(sets.gameObject, Enum.GetNames(typeof(CharacterCustomizationSet))));
            Engine.SetField(sets, "m_goCamera", camera);
            Engine.SetField(sets, "m_uiObjectRotator", Child(sets.gameObject, "Rotator").AddComponent<UIObjectRotator>());

            // Back is created after all the panels, so it comes after them among the screen's
            // children.
            Button(go, "BtnBack", store.Back);
        });
    }

    /// <summary>
    /// GUISets: its panels in ConstGUI.Sets order: buy a set (its parts, the total per currency), equip a bought set
    /// (preview), the Loro set (won in the levels), a part to equip, try a set for one run.
    /// </summary>
    public static GameObject Sets()
    {
        // A rig of its own, "CameraSets", separate from the customizer store's; the equip and try
        // panels share it.
        var camera = PreviewCamera("CameraSets");
        return Engine.CreatePrefab("GUISets", go =>
        {
            // GUISets gets no fields; its five panels are its children in the order built below.
            go.AddComponent<GUISets>();

            var buy = Child(go, "BuyCustomSet").AddComponent<GUIBuyCustomSet>();
            // One icon per CurrencyType name, used for the per-currency totals.
            Engine.SetField(buy, "m_itemsIcons", Icons(buy.gameObject, Enum.GetNames(typeof(CurrencyType))));
            // One entry per element of Catalogue.OutfitSlots: the slot's "Part<slot>" child
            // carries the part's Image, a "Bought" child Image and a CanvasGroup.
            Engine.SetField(buy, "m_objsToShowPart", Catalogue.OutfitSlots.Select(slot =>
            {
                var part = Child(buy.gameObject, "Part" + slot.slot);
                return new GUIBuyCustomSet.SerializableObjShowPart { customizationPart = slot.slot, partIcon = part.AddComponent<Image>(),
                    boughtImage = Child(part, "Bought").AddComponent<Image>(), canvasGroup = part.AddComponent<CanvasGroup>() };
            }).ToArray());
            Engine.SetField(buy, "m_titleText", Label(buy.gameObject, "Title"));
            // The price base is an inactive template holding a currency icon and a price text,
            // kept apart from the "Prices" content it is stored beside.
            var price = Inactive(Child(buy.gameObject, "PriceBase"));
            Child(price, "CurrencyIcon").AddComponent<Image>();
            Text(price, "PriceText");
            Engine.SetField(buy, "m_priceBasePanelPivot", price);
            Engine.SetField(buy, "m_pricePanelsContent", (RectTransform)Child(buy.gameObject, "Prices").transform);
            Button(buy.gameObject, "BtnBuy", buy.BtnBuyOnClick);
            Button(buy.gameObject, "BtnClose", buy.OnCancel);

            // The equip panel shows each part with an icon only, without the bought mark or
            // CanvasGroup the buy panel has.
            var equip = Child(go, "EquipCustomSet").AddComponent<GUIEquipCustomSet>();
            Engine.SetField(equip, "m_characterCamera", camera);
            Engine.SetField(equip, "m_itemsIcons", Icons(equip.gameObject, Enum.GetNames(typeof(CurrencyType))));
            Engine.SetField(equip, "m_objsToShowPart", Catalogue.OutfitSlots.Select(slot => new GUIEquipCustomSet.SerializableObjShowPart
                { customizationPart = slot.slot, partIcon = Child(equip.gameObject, "Part" + slot.slot).AddComponent<Image>() }).ToArray());
            Engine.SetField(equip, "m_titleText", Label(equip.gameObject, "Title"));
            // equipButton is assigned directly as a field, not through Engine.SetField, unlike the
            // other references here.
            equip.equipButton = Button(equip.gameObject, "BtnEquip", equip.EquipCustomSetButtonOnClick).gameObject;
            Button(equip.gameObject, "BtnClose", equip.OnCancel);

            // The Loro panel reuses the buy panel's part layout but has no title, no prices, and a
            // levels button in place of buy.
            var loro = Child(go, "BuyLoroSet").AddComponent<GUIBuyLoroSet>();
            Engine.SetField(loro, "m_itemsIcons", Icons(loro.gameObject, Enum.GetNames(typeof(CurrencyType))));
            Engine.SetField(loro, "m_objsToShowPart", Catalogue.OutfitSlots.Select(slot =>
            {
                var part = Child(loro.gameObject, "Part" + slot.slot);
                return new GUIBuyLoroSet.SerializableObjShowPart { customizationPart = slot.slot, partIcon = part.AddComponent<Image>(),
                    boughtImage = Child(part, "Bought").AddComponent<Image>(), canvasGroup = part.AddComponent<CanvasGroup>() };
            }).ToArray());
            // The levels button calls ShowLevelsMenuButtonOnClick.
            Button(loro.gameObject, "BtnLevels", loro.ShowLevelsMenuButtonOnClick);
            Button(loro.gameObject, "BtnClose", loro.OnCancel);

            var toEquip = Child(go, "ShowGUIToEquip").AddComponent<GUIShowGUIToEquip>();
            Engine.SetField(toEquip, "m_setPartIcon", Child(toEquip.gameObject, "PartIcon").AddComponent<Image>());
            // Both buttons are stored as GameObjects; the first calls ShowSetPartInCustomStore,
            // the accept button calls OnCancel.
            Engine.SetField(toEquip, "m_btnGoToCustomStore", Button(toEquip.gameObject, "BtnGoToCustomStore", toEquip.ShowSetPartInCustomStore).gameObject);
            Engine.SetField(toEquip, "m_btnAccept", Button(toEquip.gameObject, "BtnAccept", toEquip.OnCancel).gameObject);

            var trySet = Child(go, "TrySet").AddComponent<GUITrySet>();
            // The try panel shares the same rig as the equip panel.
            Engine.SetField(trySet, "m_characterCamera", camera);
            Button(trySet.gameObject, "BtnTry", trySet.TryButtonOnClick);
            Button(trySet.gameObject, "BtnClose", trySet.OnCancel);
        });
    }

    /// <summary>A part panel (GUIStoreCustomBase): its carousel of part buttons, the preview rig and rotator.</summary>
    static void PartsPanel<T>(GameObject store, string name, GameObject camera) where T : GUIStoreCustomBase
    {
        // The panel's object is made inactive before T is added, so each part panel starts hidden.
        var panel = Inactive(Child(store, name)).AddComponent<T>();
        var carousel = Carousel(panel.gameObject, "Carousel");
        // The sprite button template is built under the panel, next to the carousel.
        Engine.SetField(panel, "m_buttonBasic", PartButton(panel.gameObject));
        Engine.SetField(panel, "m_horizontal", Pages(carousel, panel.ItemShown));
        // The items are scaled on the same carousel whose page changes reach ItemShown.
        Engine.SetField(panel, "m_scaleItemCenter", ScaleItems(carousel));
        Engine.SetField(panel, "m_goCamera", camera);
        Engine.SetField(panel, "m_uiObjectRotator", Child(panel.gameObject, "Rotator").AddComponent<UIObjectRotator>());
    }

    /// <summary>The inactive button template a panel clones per product, its icon an image (ButtonStoreCustomSprite).</summary>
    static ButtonStoreCustomSprite PartButton(GameObject panel)
    {
        // StoreButton leaves its "Icon" child without components; this adds the Image and keeps it
        // as m_iconSprite.
        var button = StoreButton<ButtonStoreCustomSprite>(panel);
        Engine.SetField(button, "m_iconSprite", button.transform.Find("Icon").gameObject.AddComponent<Image>());
        return button;
    }

    /// <summary>The inactive button template of the board panel (ButtonStoreCustomGO): the board's icon object goes under its "Icon".</summary>
    static ButtonStoreCustomGO BoardButton(GameObject panel)
    {
        var button = StoreButton<ButtonStoreCustomGO>(panel);
        // The board template keeps the bare "Icon" transform itself as the pivot rather than
        // adding an Image.
        Engine.SetField(button, "m_iconPivot", button.transform.Find("Icon"));
        return button;
    }

    /// <summary>
    /// The inactive button template a panel clones per product (a ButtonStoreCustomBase): its icon, buy, buy with the
    /// second currency, select, free, selected mark, gift button, free display, price tag with its currency icon.
    /// </summary>
    static T StoreButton<T>(GameObject panel) where T : Component
    {
        // The template object is made inactive before its component is added.
        var go = Inactive(Child(panel, "ButtonBasic"));
        var button = go.AddComponent<T>();
        // The icon child is created empty here; PartButton or BoardButton decides what it holds,
        // and both look it up by the name "Icon".
        Child(go, "Icon");
        // The buttons are made with a null handler, so no click listener is wired on them here.
        Engine.SetField(button, "m_buttonBuy", Button(go, "BtnBuy", null));
        Engine.SetField(button, "m_buyButtonSecondary", Button(go, "BtnBuySecondary", null));
        Engine.SetField(button, "m_buttonSelect", Button(go, "BtnSelect", null));
        Engine.SetField(button, "m_buttonFree", Button(go, "BtnFree", null));
        // Selected and FreeDisplay are stored as plain objects with no component added.
        Engine.SetField(button, "m_buttonSelected", Child(go, "Selected"));
        Engine.SetField(button, "m_buttonFacebookGift", Button(go, "BtnFacebookGift", null));
        Engine.SetField(button, "m_freeDisplay", Child(go, "FreeDisplay"));
        var tag = Child(go, "PriceTag");
        Engine.SetField(button, "m_priceText", Text(tag, "Price"));
        Engine.SetField(button, "m_currencyIconImage", Child(tag, "CurrencyIcon").AddComponent<Image>());
        // The currency icons go in an "Icons" child of the template itself, one per CurrencyType
        // name.
        Engine.SetField(button, "m_currencyIconsUI", Icons(go, Enum.GetNames(typeof(CurrencyType))));
        return button;
    }

    /// <summary>The inactive button template of the sets panel (ButtonStoreCustomSets): icon, set, select and selected.</summary>
    static ButtonStoreCustomSets SetButton(GameObject panel)
    {
        // The sets template is built on its own rather than through StoreButton, so it has only
        // these four references.
        var go = Inactive(Child(panel, "ButtonBasic"));
        var button = go.AddComponent<ButtonStoreCustomSets>();
        Engine.SetField(button, "m_iconSprite", Child(go, "Icon").AddComponent<Image>());
        Engine.SetField(button, "m_setButton", Button(go, "BtnSet", null));
        Engine.SetField(button, "m_selectButton", Button(go, "BtnSelect", null));
        Engine.SetField(button, "m_buttonSelected", Child(go, "Selected").AddComponent<Image>());
        return button;
    }

    /// <summary>The carousel's snap, whose page change the inspector points at shown (the panel's ItemShown).</summary>
    static HorizontalScrollSnap Pages(ScrollRect carousel, UnityAction<int> shown)
    {
        // The carousel must come from Carousel; a ScrollRect built by Scroll alone has no
        // HorizontalScrollSnap to find.
        var snap = carousel.GetComponent<HorizontalScrollSnap>();
        // The page-change handler is added as a persistent listener, so it counts as serialized
        // with the prefab.
        Engine.AddPersistentListener(snap.OnSelectionPageChangedEvent, shown);
        return snap;
    }

    /// <summary>The carousel's ScaleItemCenter: scales each page's "Icon" by its distance to the centre.</summary>
    static ScaleItemCenter ScaleItems(ScrollRect carousel)
    {
        // ScaleItemCenter sits on the carousel's object, next to its snap.
        var scale = carousel.gameObject.AddComponent<ScaleItemCenter>();
        Engine.SetField(scale, "m_content", carousel.content);
        // Items are matched by the child name "Icon", the name the button templates give their
        // icons.
        Engine.SetField(scale, "nameObject", "Icon");
        Engine.SetField(scale, "m_scaleCenter", Vector3.one);
        // The centred item keeps scale 1 and the others 0.8, so an icon 100 units wide shows 80
        // wide away from the centre.
        Engine.SetField(scale, "m_scaleNormal", Vector3.one * 0.8f);
        return scale;
    }

    /// <summary>An ItemsIDforUI that gives a sprite per id (the icons the project holds under those names).</summary>
    static ItemsIDforUI Icons(GameObject parent, IEnumerable<string> ids)
    {
        // Each call adds its own "Icons" child under the given parent.
        var icons = Child(parent, "Icons").AddComponent<ItemsIDforUI>();
        // The ids and the loaded objects are built from the same sequence in the same order, so
        // index i of m_listIds pairs with index i of m_listObjects.
        Engine.SetField(icons, "m_listIds", ids.ToList());
        // The sprite is loaded from "UI/Icons/<id>", e.g. "UI/Icons/virtualCoin"; Resources.Load
        // gives null when no sprite is at that path, and the null keeps its index.
        Engine.SetField(icons, "m_listObjects", ids.Select(id => (UnityEngine.Object)Resources.Load<Sprite>("UI/Icons/" + id)).ToList());
        return icons;
    }

    /// <summary>A preview rig prefab: a "Pivot" the character stands on and its camera.</summary>
    static GameObject PreviewCamera(string name) => Engine.CreatePrefab(name, go =>
    {
        // Pivot and CharacterCamera are empty children; only the "Camera" child gets a Camera
        // component.
        Child(go, "Pivot");
        Child(go, "CharacterCamera");
        Child(go, "Camera").AddComponent<Camera>();
    });

    /// <summary>The characters (prefabs at Resources "Characters/&lt;type&gt;", as the Home scene's PrefabManager registers them) and their icons.</summary>
    static Bus.DAO.CharacterDataBase CharacterDataBase() => Engine.CreateAsset<Bus.DAO.CharacterDataBase>(db =>
    {
        // The list is created fresh and gets one entry per CharacterType value.
        db.data = new List<Bus.DAO.CharacterData>();
        foreach (CharacterType type in Enum.GetValues(typeof(CharacterType)))
        {
            // The entry's id is the enum's integer value.
            var data = new Bus.DAO.CharacterData { id = (int)type };
            // Both paths use the enum name, e.g. "Characters/<name>" for the model and
            // "Characters/Icons/<name>" for the icon.
            Engine.SetField(data, "m_character", new DAO.Asset("Characters/" + type));
            Engine.SetField(data, "m_characterIcon", new DAO.Asset("Characters/Icons/" + type));
            db.data.Add(data);
        }
    });

    /// <summary>
    /// GUIIAPStore: the free-coins (rewarded ad) button, the remove-ads panel, and a scroll of packs: coins, gems (the
    /// second with its discount offer), the 72 h premium multiplier, the subscription, the one-time offer, restore.
    /// </summary>
    public static GameObject IAPStore() => Engine.CreatePrefab("GUIIAPStore", go =>
    {
        // The GUIIAPStore is added first, so its handlers exist for the free-coins and close
        // buttons.
        var store = go.AddComponent<GUIIAPStore>();
        Engine.SetField(store, "m_rewardAdButton", Button(go, "BtnFreeCoins", store.ButtonRewardOnClick).gameObject);
        Engine.SetField(store, "m_removeAdsPanel", Child(go, "RemoveAdsPanel"));
        Button(go, "BtnClose", store.OnCancel);
        // Scroll is used instead of Carousel, so the pack list has no snap paging.
        var content = Scroll(go, "Scroll").content.gameObject;

        // The coins pack sells the store id "coinspack1"; its quantity text and offer panel are
        // set after Pack builds the shared parts.
        var coins = Pack<CoinsPackButton>(content, "Coinspack1Panel", "coinspack1");
        Engine.SetField(coins, "m_quantityText", Text(coins.gameObject, "Quantity"));
        Engine.SetField(coins, "m_offerPanel", Child(coins.gameObject, "Offer"));
        // Two gem packs, "PremiumCoinsPack1Panel" with "premiumpack1" and "PremiumCoinsPack2Panel"
        // with "premiumpack2", both with an offer panel.
        foreach (var n in new[] { 1, 2 })
        {
            var gems = Pack<PremiumCoinsPackButton>(content, "PremiumCoinsPack" + n + "Panel", "premiumpack" + n);
            Engine.SetField(gems, "m_quantityText", Text(gems.gameObject, "Quantity"));
            Engine.SetField(gems, "m_offerPanel", Child(gems.gameObject, "Offer"));
        }
        // The multiplier pack adds its active text and its temporary and permanent activated marks
        // to the parts Pack made.
        var enhance = Pack<EnhancePremiumButton>(content, "EnhancePremiumPanel", "premiumCoinMultiplier");
        Engine.SetField(enhance, "m_ActiveText", Child(enhance.gameObject, "Active"));
        Engine.SetField(enhance, "activatedTemp", Child(enhance.gameObject, "ActivatedTemp"));
        Engine.SetField(enhance, "activatedPermanet", Child(enhance.gameObject, "ActivatedPermanent"));
        // Find("BtnBuy") finds the buy button Pack created, so it has to run after Pack.
        Engine.SetField(enhance, "buyBtn", enhance.transform.Find("BtnBuy").gameObject);
        var subscription = Pack<SubscriptionButton>(content, "Subscription1Panel", "subscrip1");
        // The subscription pack's index is the ConstGUI.Push value for the first subscription.
        Engine.SetField(subscription, "m_index", ConstGUI.Push.Subscription1);
        Engine.SetField(subscription, "m_ActiveText", Child(subscription.gameObject, "Active"));
        Engine.SetField(subscription, "m_PerMonthText", Child(subscription.gameObject, "PerMonth"));
        Engine.SetField(subscription, "activatedPermanet", Child(subscription.gameObject, "Activated"));
        // As with the multiplier pack, the buy button is looked up from what Pack built.
        Engine.SetField(subscription, "buyBtn", subscription.transform.Find("BtnBuy").gameObject);
        // The one-time offer pack uses only the parts Pack builds.
        Pack<OneTimeOfferButton>(content, "OneTimeOfferPanel", "onetimeofferpack");
        // Restore is not an AIAPButton pack: it has no store id, price or timer, only its restore
        // button.
        var restore = Child(content, "RestorePurchases").AddComponent<RestorePurchaseButton>();
        Button(restore.gameObject, "BtnRestore", restore.RestorePucheaseButtonOnClick);
    });

    /// <summary>A pack of the in-app store (an AIAPButton for storeId): its price and timer texts and its buy button.</summary>
    static T Pack<T>(GameObject content, string name, string storeId) where T : AIAPButton
    {
        // The panel is named after the pack, and a "BtnBuy" child is added that other builders
        // look up by that name.
        var panel = Child(content, name);
        var pack = panel.AddComponent<T>();
        // m_storeId is the product id the pack stands for, e.g. "coinspack1".
        Engine.SetField(pack, "m_storeId", storeId);
        Engine.SetField(pack, "m_priceText", Text(panel, "Price"));
        Engine.SetField(pack, "m_timeText", Text(panel, "Time"));
        // The buy button is wired to the pack's own ButtonOnClick.
        Button(panel, "BtnBuy", pack.ButtonOnClick);
        return pack;
    }

    /// <summary>
    /// GUI_Push: the offer popups in ConstGUI.Push order: starter packs 1 and 2, discounted gem pack, one-time offer, free
    /// premium pack, subscription; each with its texts and buy and close buttons.
    /// </summary>
    public static GameObject Push() => Engine.CreatePrefab("GUI_Push", go =>
    {
        // GUI_Push gets no fields; the popups are its children in the order built below.
        go.AddComponent<GUI_Push>();
        foreach (var n in new[] { 1, 2 })
        {
            var starter = Child(go, "StarterPack" + n).AddComponent<GUI_PushStarterPack>();
            // The two starter packs get the ids "starterpack1" and "starterpack2".
            Engine.SetField(starter, "m_starterPackId", "starterpack" + n);
            // Substring(2) drops the "m_" prefix, so the field "m_coinsText" is filled from a
            // child named "coinsText".
            foreach (var label in new[] { "m_coinsText", "m_csmBoardsText", "m_csmJetpackText", "m_premiumCoins" })
                Engine.SetField(starter, label, Label(starter.gameObject, label.Substring(2)));
            // The price and timer fields use the Text helper where the contents fields above use
            // Label, with the same child naming.
            foreach (var text in new[] { "m_lastPriceText", "m_priceText", "m_timeText" })
                Engine.SetField(starter, text, Text(starter.gameObject, text.Substring(2)));
            // The starter packs get an Animation with no state names, where the other popups name
            // theirs.
            Animation(starter.gameObject);
            Button(starter.gameObject, "BtnBuy", starter.BuyButtonOnClick);
            Button(starter.gameObject, "BtnClose", starter.OnCancel);
        }

        var coins = Child(go, "CoinsPack").AddComponent<GUI_PushCoinsPack>();
        Engine.SetField(coins, "m_IAPNameText", Child(coins.gameObject, "Name").AddComponent<TextMeshProUGUI>());
        Engine.SetField(coins, "m_IAPImage", Child(coins.gameObject, "Icon").AddComponent<Image>());
        // Same naming rule: "m_IAPCoinsText" is filled from a child called "IAPCoinsText".
        foreach (var text in new[] { "m_IAPCoinsText", "m_lastPriceText", "m_priceText", "m_timeText" })
            Engine.SetField(coins, text, Text(coins.gameObject, text.Substring(2)));
        Button(coins.gameObject, "BtnBuy", coins.BuyButtonOnClick);
        Button(coins.gameObject, "BtnClose", coins.OnCancel);

        var oneTime = Child(go, "OneTimeOfferPack").AddComponent<GUI_OneTimeOfferPack>();
        // The product id is the same string the one-time offer pack uses in the in-app store.
        Engine.SetField(oneTime, "m_ProductIAPId", "onetimeofferpack");
        foreach (var text in new[] { "m_timeText", "m_lastPriceText", "m_priceText" })
            Engine.SetField(oneTime, text, Text(oneTime.gameObject, text.Substring(2)));
        Engine.SetField(oneTime, "m_coinsText", Label(oneTime.gameObject, "Coins"));
        Engine.SetField(oneTime, "m_premiumCoins", Label(oneTime.gameObject, "PremiumCoins"));
        Animation(oneTime.gameObject, "GUI_OneTimeOfferPackIdle");
        Button(oneTime.gameObject, "BtnBuy", oneTime.BuyButtonOnClick);
        Button(oneTime.gameObject, "BtnClose", oneTime.OnCancel);

        var free = Child(go, "FreePremiumPack").AddComponent<GUIFreePremiumPack>();
        Engine.SetField(free, "m_GemsText", Label(free.gameObject, "Gems"));
        Animation(free.gameObject, "GUI_FreePremiumPackIdle");
        Button(free.gameObject, "BtnAccept", free.OnCancel);

        var subscription = Child(go, "Subscription1").AddComponent<GUISubscriptionPopup>();
        // The popup's product id matches the "subscrip1" store id of the subscription pack in the
        // in-app store.
        Engine.SetField(subscription, "m_ProductId", "subscrip1");
        Engine.SetField(subscription, "m_PriceText", Text(subscription.gameObject, "Price"));
        Engine.SetField(subscription, "m_SubscribenGo", Child(subscription.gameObject, "Subscribe"));
        // The free-trial field is an array holding one object.
        Engine.SetField(subscription, "m_FreeTrialGo", new[] { Child(subscription.gameObject, "FreeTrial") });
        Animation(subscription.gameObject, "GUI_Subscription1Popup");
        Button(subscription.gameObject, "BtnSubscribe", subscription.BuySubcriptionBtn);
        Button(subscription.gameObject, "BtnPrivacy", subscription.PrivacyPolicyButtonOnClick);
        Button(subscription.gameObject, "BtnClose", subscription.OnCancel);
    });

    /// <summary>
    /// TicketSize sets both the scratch area's width and height and the cover texture's size;
    /// BrushSize sets the brush texture's side.
    /// </summary>
    public const int TicketSize = 40, BrushSize = 16;

    /// <summary>
    /// GUITicketPrizeRandom: the scratch area (UIBrush: the ticket's cover texture, a 16-pixel fully transparent brush; fed
    /// by the drag events of its EventTrigger), the ticket's and the screen's animations, the prizes
    /// (BR.Utils.RandomGameObjectGetter: 500 coins, drawn always; a Tron board, unique, never drawn), the gift preview rig,
    /// the title and description, close and reopen.
    /// </summary>
    public static GameObject TicketRandom()
    {
        // The ticket's preview rig is built before the screen, and its pivot has a "RotatePivot"
        // animation.
        var rig = Engine.CreatePrefab("CameraTicket", go =>
        {
            Animation(Child(go, "Pivot"), "RotatePivot");
            Child(go, "Camera").AddComponent<Camera>();
        });
        // The coins prize gives 500 of "virtualCoin" and is not unique; the board prize gives 1
        // and is unique.
        var coins = Prize("PrizeCoins", "virtualCoin", 500, false);
        var board = Prize("PrizeBoard", "brdTron", 1, true);
        return Engine.CreatePrefab("GUITicketPrizeRandom", go =>
        {
            var ticket = go.AddComponent<GUITicketPrizeRandom>();
            // The screen's own animation states, separate from the ticket card's states set below.
            Animation(go, "GUITicketRandom_ShowGift", "GUITicketRandom_ShowGiftReopen", "GUITicketRandom_Reset");
            Engine.SetField(ticket, "m_titleText", Label(go, "Title"));
            Engine.SetField(ticket, "m_descriptionText", Label(go, "Description"));
            var card = Child(go, "Ticket");
            // The value Animation returns for the ticket card is what m_animationTicket keeps.
            Engine.SetField(ticket, "m_animationTicket", Animation(card, "TicketSelected", "TicketComplete", "TicketReset"));
            var area = Child(card, "ScratchArea");
            var rect = (RectTransform)area.transform;
            // With the pivot at (0, 0) the area grows right and up from its position when sized
            // below.
            rect.pivot = Vector2.zero;
            // Both sides are TicketSize, giving a 40 by 40 area, the same size as the cover
            // texture.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, TicketSize);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TicketSize);
            area.AddComponent<Image>();
            var brush = area.AddComponent<UIBrush>();
            // The cover texture is plain white at TicketSize by TicketSize.
            Engine.SetField(brush, "m_texturePaint", Texture(TicketSize, TicketSize, Color.white));
            Engine.SetField(brush, "m_shaderBrush", Shader.Find("UI/ScratchMask"));
            // Every brush pixel is (0, 0, 0, 0): black with zero alpha.
            Engine.SetField(brush, "m_textureBrush", Texture(BrushSize, BrushSize, new Color(0f, 0f, 0f, 0f)));
            // The brush is given the camera name "GUI Camera" as a string, not a camera reference.
            Engine.SetField(brush, "m_nameCameraRender", "GUI Camera");
            Engine.SetField(brush, "m_brushSize", 1f);
            // An EventTrigger entry for the Drag event whose callback calls brush.OnDrag as a
            // persistent listener; the entry is then added to the area's trigger list.
            var drag = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.Drag };
            Engine.AddPersistentListener(drag.callback, brush.OnDrag);
            area.AddComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(drag);
            Engine.SetField(ticket, "m_brushTicket", brush);
            // The prize getter is a component on the screen's root, next to GUITicketPrizeRandom.
            var prizes = go.AddComponent<BR.Utils.RandomGameObjectGetter>();
            Engine.SetField(prizes, "m_globalChance", 1f);
            // The list holds the coins prize with chance 1 first, then the board prize with chance
            // 0.
            Engine.SetField(prizes, "m_elements", new List<BR.Utils.RandomGameObjectGetter.GameObjectChanceElement> { Chance(coins, 1f), Chance(board, 0f) });
            Engine.SetField(ticket, "m_randomPrize", prizes);
            Engine.SetField(ticket, "m_cameraRender", rig);
            Button(go, "BtnClose", ticket.ButtonCloseOnClick);
            Button(go, "BtnReopen", ticket.ReopenTicket);
        });
    }

    /// <summary>
    /// Builds one list element from a prize prefab and its chance.
    /// </summary>
    static BR.Utils.RandomGameObjectGetter.GameObjectChanceElement Chance(GameObject prize, float chance)
    {
        var element = new BR.Utils.RandomGameObjectGetter.GameObjectChanceElement();
        Engine.SetField(element, "m_gameObject", prize);
        Engine.SetField(element, "m_chance", chance);
        return element;
    }

    /// <summary>A prize (BusPrize): what it gives (a product or currency id and how many), its text and its 3D model.</summary>
    static GameObject Prize(string name, string storeId, int quantity, bool unique)
    {
        // Every prize gets its own model prefab, named after the prize with "Model" added, with
        // nothing else set up on it.
        var model = Engine.CreatePrefab(name + "Model");
        return Engine.CreatePrefab(name, go =>
        {
            var prize = go.AddComponent<BusPrize>();
            Engine.SetField(prize, "m_storeId", storeId);
            Engine.SetField(prize, "m_quantity", quantity);
            Engine.SetField(prize, "m_unique", unique);
            // The description id follows the store id, e.g. "virtualCoin" gives
            // "prize_virtualCoin_lbl".
            Engine.SetField(prize, "m_description", "prize_" + storeId + "_lbl");
            Engine.SetField(prize, "m_scaleLocal", Vector3.one);
            Engine.SetField(prize, "m_gObject", model);
        });
    }

    /// <summary>
    /// The five days' gifts of the daily gift (its DailyGiftPrize prefab, when remote config does not change them):
    /// coins and up to three products a day; day 5 a random board not owned yet, or 1000 coins when every board is.
    /// </summary>
    public static readonly (int coins, int boards, int boosts, int tickets, bool board)[] GiftDays =
        { (100, 1, 0, 0, false), (200, 0, 1, 0, false), (300, 0, 0, 1, false), (400, 2, 0, 0, false), (500, 0, 0, 0, true) };

    /// <summary>
    /// GUIDailyGift: the five day slots (animator, day text, done mark, icon), the prize prefab (DailyGiftPrize with
    /// GiftDays), the prize models by id (coins, the gift products, every board), the slots that show the day's prizes
    /// (a render of each and its quantity), the preview rig, the accept and skip buttons.
    /// </summary>
    public static GameObject DailyGift()
    {
        // One DailyGiftPrize.Prize per GiftDays entry, in table order, so day 1 is element 0.
        var prizes = Engine.CreatePrefab("DailyGiftPrize", go =>
        {
            var gift = go.AddComponent<DailyGiftPrize>();
            // Every day gets one coin prize and all three product entries, even those with
            // quantity 0; day 2, (200, 0, 1, 0, false), gives 200 coins, csmBoard 0, csmStartBoost
            // 1, csmPrizeTicket 0, and an inactive random board whose fallback is still 1000
            // coins.
            Engine.SetField(gift, "m_prize", GiftDays.Select(day => new DailyGiftPrize.Prize
            {
                currencyPrize = new[] { new DailyGiftPrize.CurrencyPrize { currency = CurrencyType.virtualCoin, quantity = day.coins } },
                products = new[] { ("csmBoard", day.boards), ("csmStartBoost", day.boosts), ("csmPrizeTicket", day.tickets) }
                    .Select(p => new DailyGiftPrize.ProductPrize { productId = p.Item1, quantity = p.Item2 }).ToArray(),
                boardRandom = new DailyGiftPrize.BoardRandomPrize { active = day.board,
                    prizeAlternative = new DailyGiftPrize.CurrencyPrize { currency = CurrencyType.virtualCoin, quantity = 1000 } },
            }).ToArray());
        });
        // The models are the four fixed ids followed by "brd" plus every BoardType name except
        // "Max"; each gets its own "Gift<id>" prize prefab with quantity 1, not unique.
        var models = new[] { "virtualCoin", "csmBoard", "csmStartBoost", "csmPrizeTicket" }
            .Concat(Enum.GetNames(typeof(BoardType)).Where(b => b != "Max").Select(b => "brd" + b))
            .Select(id => Prize("Gift" + id, id, 1, false).GetComponent<BusPrize>()).ToArray();
        var rig = PreviewCamera("CameraDailyGift");
        // Both slot types are non-public types nested in GUIDailyGift, so they are found by
        // reflection and built with Activator below.
        var objectDay = typeof(GUIDailyGift).GetNestedType("ObjectDay", System.Reflection.BindingFlags.NonPublic);
        var prizeInfo = typeof(GUIDailyGift).GetNestedType("PrizeInfo", System.Reflection.BindingFlags.NonPublic);
        return Engine.CreatePrefab("GUIDailyGift", go =>
        {
            var screen = go.AddComponent<GUIDailyGift>();
            Engine.SetField(screen, "m_animatorShowPrizes", go.AddComponent<Animator>());
            Engine.SetField(screen, "m_skipButton", Button(go, "BtnSkip", screen.SkipButtonOnClick).gameObject);
            Engine.SetField(screen, "m_dailyGiftPrize", prizes.GetComponent<DailyGiftPrize>());
            // One day slot per GiftDays entry, named Day1 onwards, so adding a day to the table
            // also adds a slot.
            Engine.SetField(screen, "m_objectDay", Enumerable.Range(1, GiftDays.Length).Select(n =>
            {
                var slot = Child(go, "Day" + n);
                var day = Activator.CreateInstance(objectDay);
                Engine.SetField(day, "objDayAnimation", slot.AddComponent<Animator>());
                Engine.SetField(day, "m_dayText", Label(slot, "DayText"));
                // The done mark starts inactive in every slot.
                Engine.SetField(day, "m_iconComplete", Inactive(Child(slot, "Done")));
                Engine.SetField(day, "iconImage", Child(slot, "Icon").AddComponent<Image>());
                // Every day slot loads the same "UI/DailyGift/Alternative" sprite.
                Engine.SetField(day, "iconAlternative", Resources.Load<Sprite>("UI/DailyGift/Alternative"));
                return day;
            }).ToArray());
            var objects = Child(go, "PrizeModels").AddComponent<DailyGiftObjectPrize>();
            Engine.SetField(objects, "m_busPrizes", models);
            Engine.SetField(screen, "m_dailyGiftObjectsPrizes", objects);
            // Four prize slots, Prize1 to Prize4, the same as the four entries each day builds:
            // one coin prize and three products.
            Engine.SetField(screen, "m_prizesInfo", Enumerable.Range(1, 4).Select(n =>
            {
                var slot = Child(go, "Prize" + n);
                var info = Activator.CreateInstance(prizeInfo);
                // The icon is a RawImage, which shows a texture such as the preview rig's render.
                Engine.SetField(info, "icon", slot.AddComponent<RawImage>());
                var quantity = Child(slot, "Quantity");
                // The quantity's container object and its text are stored separately, the text
                // being a child of the container.
                Engine.SetField(info, "quantityTextContent", quantity);
                Engine.SetField(info, "quantityText", Text(quantity, "Text"));
                return info;
            }).ToArray());
            // The daily gift rig is built outside the screen's setup and stored as
            // m_cameraBaseDailyGift.
            Engine.SetField(screen, "m_cameraBaseDailyGift", rig);
            // Only accept is wired here; skip was wired and stored in a field earlier.
            Button(go, "BtnAccept", screen.AcceptButtonOnClick);
        });
    }

    // ---------------------------------------------------------------- parts

    /// <summary>A horizontal snap carousel (ScrollRect with its viewport and content); its pages are the content's children.</summary>
    static ScrollRect Carousel(GameObject parent, string name)
    {
        // The same object as Scroll, with a HorizontalScrollSnap added.
        var scroll = Scroll(parent, name);
        scroll.gameObject.AddComponent<HorizontalScrollSnap>();
        return scroll;
    }

    /// <summary>A ScrollRect with its viewport and content.</summary>
    static ScrollRect Scroll(GameObject parent, string name)
    {
        // The scroll object is given a width of 400; its height is left as created.
        var go = Child(parent, name);
        ((RectTransform)go.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 400f);
        // The ScrollRect goes on the named object, with a "Viewport" child below it and a
        // "Content" child below that.
        var scroll = go.AddComponent<ScrollRect>();
        var viewport = Child(go, "Viewport");
        // The returned ScrollRect's content is the object every caller puts its cards, panels or
        // packs under.
        scroll.content = (RectTransform)Child(viewport, "Content").transform;
        return scroll;
    }
}
