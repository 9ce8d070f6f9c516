// The multiplayer screens: prefabs with their serialized references (buttons wired as the inspector wires them), in
// the GUIManager's UIDataBase by ConstGUI id: the multiplayer home, nickname, pickup box, errors, lobby, in-game screen
// and game over (with its podium).
using System;
using System.Collections.Generic;
using System.Linq;
using BR.Multiplayer;
using BR.UI;
using BR.UI.Multiplayer;
using Bus.DAO;
using DAO;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Screens;
using Condition = BR.FeedbackHomeMultiplayer.Condition;
using Feedback = BR.FeedbackHomeMultiplayer.Feedback;

public static class MultiplayerScreens
{
    /// <summary>The multiplayer pickups, in the order of MultiplayerConsumableType.</summary>
    static readonly MultiplayerConsumableType[] Pickups = { MultiplayerConsumableType.Mine, MultiplayerConsumableType.Bubble,
        MultiplayerConsumableType.Bazooka, MultiplayerConsumableType.SpeedBoost, MultiplayerConsumableType.UltimateOrb };

    /// <summary>What a pickup box can hold: a pickup, how many, and its chance.</summary>
    static readonly (MultiplayerConsumableType type, int quantity, float chance)[] BoxPrizes =
    {
        (MultiplayerConsumableType.Mine, 2, 0.3f), (MultiplayerConsumableType.Bubble, 1, 0.2f), (MultiplayerConsumableType.Bazooka, 1, 0.2f),
        (MultiplayerConsumableType.SpeedBoost, 1, 0.2f), (MultiplayerConsumableType.UltimateOrb, 1, 0.1f),
    };

    /// <summary>The prize by finishing place (first, second, third): coins and pickup boxes.</summary>
    public static readonly (float coins, float boxes)[] Prizes = { (300f, 2f), (150f, 1f), (50f, 0f) };

    /// <summary>The countries the players come from (the bots' and "default"), each with its flag.</summary>
    static readonly string[] Countries = { "es", "ar", "cl", "ph", "pl", "tr", "br", "co", "fr", "us", "pk", "pe", "ru", "mx", "gr", "in", "default" };

    /// <summary>The screens of this part, by ConstGUI id.</summary>
    public static IEnumerable<(int id, GameObject prefab)> All()
    {
        var flags = Flags();
        return new List<(int id, GameObject prefab)>
        {
            (ConstGUI.multiplayerHome, MultiplayerHome()),
            (ConstGUI.nicknameMultiplayer, Nickname()),
            (ConstGUI.buyPickupBox, BuyPickups()),
            (ConstGUI.error, Error()),
            (ConstGUI.multiplayerLobby, Lobby(flags)),
            (ConstGUI.ingameMultiplayer, InGame()),
            (ConstGUI.gameoverMultiplayer, GameOver(flags)),
        };
    }

    /// <summary>
    /// GUIMultiplayerHome: the pickup items (an icon per multiplayer consumable, laid out in a row that takes taps and
    /// drags), the three pickup slots (each a button that selects it), the preview camera rig, the nickname and
    /// free-boxes texts, its buttons (quick match, random pickups, pickup box, nickname, home, settings, show and hide the
    /// items) and its hints (FeedbackHomeMultiplayer: a phase for each hint the code names). Left online as the prefab
    /// holds it (m_isOffline false).
    /// </summary>
    public static GameObject MultiplayerHome()
    {
        var rig = Engine.CreatePrefab("CameraMultiplayer", go =>
        {
            Child(go, "Pivot");
            Child(go, "Camera").AddComponent<Camera>();
        });
        return Engine.CreatePrefab("GUIMultiplayerHome", go =>
        {
            var home = go.AddComponent<GUIMultiplayerHome>();
            var feedback = go.AddComponent<BR.FeedbackHomeMultiplayer>();
            Engine.SetField(home, "m_feedbackHome", feedback);
            Engine.SetField(home, "m_pickupsIconsUI", PickupIcons(go));

            // The items panel slides in and out; its row of items takes the taps and drags the home handles.
            var panel = Child(go, "ItemsPanel");
            Engine.SetField(home, "m_animationAddItems", Animation(panel, "HideItemAvailable", "ShowItemAvailable"));
            Button(panel, "BtnShowItems", home.ShowPanelItems);
            Button(panel, "BtnHideItems", home.HidePanelItems);
            var items = Child(panel, "Items");
            Place(items, new Vector2(0f, 200f), new Vector2(700f, 100f));
            Engine.SetField(items.AddComponent<HorizontalLayoutGroup>(), "m_Spacing", 20f);
            var trigger = items.AddComponent<EventTrigger>();
            Trigger(trigger, EventTriggerType.PointerClick, home.Select);
            Trigger(trigger, EventTriggerType.BeginDrag, home.OnBeginDrag);
            Trigger(trigger, EventTriggerType.Drag, home.OnDrag);
            Trigger(trigger, EventTriggerType.EndDrag, home.OnEndDrag);
            Engine.SetField(home, "m_transformContent", items.GetComponent<RectTransform>());
            var item = Child(go, "ItemBase");
            item.AddComponent<Image>();
            var itemButton = item.AddComponent<GUIButtonItemMultiplayer>();
            Engine.SetField(itemButton, "m_numberAvailable", Text(item, "Number"));
            Engine.SetField(itemButton, "m_imageItemSelected", Child(item, "Icon").AddComponent<Image>());
            item.SetActive(false);
            Engine.SetField(home, "m_itemBase", itemButton);
            var drag = Child(go, "DragButton").AddComponent<Image>();
            drag.gameObject.SetActive(false);
            Engine.SetField(home, "m_dragButton", drag);

            Engine.SetField(home, "m_pickupButtons", new[] { 0, 1, 2 }.Select(i =>
            {
                var slot = Button(go, "PickupSlot" + i, null);
                Place(slot.gameObject, new Vector2(-200f + 200f * i, -100f), new Vector2(100f, 100f));
                var pickup = slot.gameObject.AddComponent<GUIButtonPickup>();
                Engine.SetField(pickup, "m_indexSlot", i);
                Engine.SetField(pickup, "m_pickupIconSelected", Child(slot.gameObject, "Icon").AddComponent<Image>());
                var selected = Child(slot.gameObject, "Selected");
                selected.SetActive(false);
                Engine.SetField(pickup, "m_bgSelect", selected.AddComponent<Image>());
                Engine.AddPersistentListener(slot.onClick, home.SelectButton, pickup);
                return pickup;
            }).ToArray());

            Engine.SetField(home, "m_goCamera", rig);
            Engine.SetField(home, "m_shadowMaterial", new Material(Shader.Find("Unlit/Transparent")));
            Engine.SetField(home, "m_greyScaleMaterial", new Material(Shader.Find("UI/Grayscale")));
            Engine.SetField(home, "m_colorDisable", new Color(0.5f, 0.5f, 0.5f, 1f));
            // The pickup box button shows how many boxes wait to be opened.
            var buyBox = Button(go, "BtnBuyBox", home.ButtonBuyBoxOnClick);
            var freeBoxes = Child(buyBox.gameObject, "PickupsFree");
            Engine.SetField(home, "m_pickupsFreePanel", freeBoxes);
            Engine.SetField(home, "m_pickupsFreeQuantityText", Text(freeBoxes, "Quantity"));
            Engine.SetField(home, "m_userNameText", Text(Button(go, "BtnUserName", home.ChangeUserNameButtonOnClick).gameObject, "UserName"));
            var random = Button(go, "BtnRandomPickups", home.EquipRandomPickups).GetComponent<Image>();
            var quickMatch = Button(go, "BtnQuickMatch", home.QuickMatch).GetComponent<Image>();
            Engine.SetField(home, "m_randomPuckupButtonToDisable", new List<Graphic> { random });
            Engine.SetField(home, "m_colorRandomPickupButtonToDisable", new List<Graphic> { random });
            Engine.SetField(home, "m_quickMatchToDisable", new List<Graphic> { quickMatch });
            Engine.SetField(home, "m_colorQuickMatchButtonToDisable", new List<Graphic> { quickMatch });
            Button(go, "BtnHome", home.ButtonHomeOnClick);
            Button(go, "BtnConfig", home.ButtonConfigOnClick);

            // The hints: quick match until a first race is completed, the nickname and the slots until pressed, the box
            // button while fewer than three pickups are in stock (or, tinted, while boxes wait to be opened).
            Engine.SetField(feedback, "m_PhaseCondition", new[]
            {
                Hint(quickMatch.gameObject, Feedback.QuickMatch, (Condition.Lower, 1)),
                Hint(go.transform.Find("BtnUserName").gameObject, Feedback.UserName, (Condition.Pressed, 0)),
                Hint(go, Feedback.PickupSlots, (Condition.Pressed, 0)),
                Hint(buyBox.gameObject, Feedback.PickUpBoxes, (Condition.Pickups, 0)),
            });
            Engine.SetField(feedback, "m_outOfBoxesColor", new Color(1f, 0.6f, 0f, 1f));
        });
    }

    /// <summary>
    /// A hint phase of the multiplayer home: its hint on the object it points at (hidden, an image with its Animation,
    /// off until the phase shows) and its conditions.
    /// </summary>
    static BR.FeedbackHomeMultiplayer.PhaseConditions Hint(GameObject at, Feedback feedback, params (Condition method, int value)[] conditions)
    {
        var hint = Inactive(Child(at, feedback + "Hint"));
        hint.AddComponent<Image>();
        var animation = Animation(hint, "Hint" + feedback);
        animation.enabled = false;
        return new BR.FeedbackHomeMultiplayer.PhaseConditions
        {
            m_feedback = feedback,
            m_animationObj = new[] { hint },
            m_animation = animation,
            m_conditions = conditions.Select(c => new BR.FeedbackHomeMultiplayer.Conditions { m_compareMethod = c.method, m_value = c.value }).ToArray(),
        };
    }

    /// <summary>
    /// GUINickNameMultiplayer: the name field (its changes go to SetNickname and NicknameCheck), the continue button that
    /// greys out below four letters, the back button, and the list of banned words (Resources "Multiplayer/BannedNicknames").
    /// </summary>
    public static GameObject Nickname() => Engine.CreatePrefab("GUINicknameMultiplayer", go =>
    {
        var screen = go.AddComponent<GUINickNameMultiplayer>();
        var input = Child(go, "Nickname").AddComponent<InputField>();
        Engine.AddPersistentListener(input.onValueChanged, screen.SetNickname);
        Engine.AddPersistentListener(input.onValueChanged, screen.NicknameCheck);
        var button = Button(go, "BtnContinue", screen.ContinueButtonOnClick);
        Engine.SetField(screen, "m_continueButton", button);
        Engine.SetField(screen, "m_graphicContinueButton", new Graphic[] { button.GetComponent<Image>() });
        Engine.SetField(screen, "m_disableColor", new Color(0.5f, 0.5f, 0.5f, 1f));
        Engine.SetField(screen, "m_nicknameInput", input);
        Engine.SetField(screen, "m_xmlDocument", Resources.Load<TextAsset>("Multiplayer/BannedNicknames"));
        Engine.SetField(screen, "m_characterMin", 4);
        Button(go, "BtnBack", screen.OnCancel);
    });

    /// <summary>
    /// GUIBuyPickups: the price, its animations, the 3D box (three prize slots under "PivotBox"), the open-free and buy
    /// buttons with their panels (shown by the screen), OK (which also swaps in the buy button once no box is left), back,
    /// and the prizes a box draws from.
    /// </summary>
    public static GameObject BuyPickups() => Engine.CreatePrefab("GUIBuyPickups", go =>
    {
        var screen = go.AddComponent<GUIBuyPickups>();
        Engine.SetField(screen, "m_priceText", Text(go, "Price"));
        Engine.SetField(screen, "m_uiAnimation", Animation(go, "OpenInterface_GuiBuyPickups", "OpenPickupsBox_GuiBuyPickups", "ClosePickupsBox_GuiBuyPickups"));
        Engine.SetField(screen, "m_cameraPickupsBox", Engine.CreatePrefab("PickupsBoxCamera", box =>
        {
            Animation(box, "OpenInterface_PickupsBox", "OpenPickupsBox_PickupBox", "ClosePickupsBox_PickupBox");
            Child(box, "Camera").AddComponent<Camera>();
            var pivot = Child(box, "PivotBox");
            for (int i = 0; i < 3; i++) Child(Child(pivot, "Item" + i), "Prize").AddComponent<SpriteRenderer>();
        }));
        Engine.SetField(screen, "m_buttonOpenFree", Inactive(Button(go, "BtnOpenFree", screen.ButtonOpenFreeOnClick).gameObject));
        var freePanel = Inactive(Child(go, "InfoPanelOpenFree"));
        Engine.SetField(screen, "m_infoPanelOpenFree", freePanel);
        Engine.SetField(screen, "m_quantityOpenFreeText", Label(freePanel, "Quantity"));
        Engine.SetField(screen, "m_buttonBuy", Inactive(Button(go, "BtnBuy", screen.ButtonBuyOnClick).gameObject));
        Engine.SetField(screen, "m_infoPanelBuy", Inactive(Child(go, "InfoPanelBuy")));
        var ok = Button(go, "BtnOk", screen.ButtonOkOnClick);
        Engine.AddPersistentListener(ok.onClick, screen.CheckChangeButtons);
        Button(go, "BtnBack", screen.OnCancel);

        var random = go.AddComponent<BR.Utils.RandomGameObjectGetter>();
        Engine.SetField(random, "m_globalChance", 1f);
        Engine.SetField(random, "m_elements", BoxPrizes.Select(p =>
        {
            var element = new BR.Utils.RandomGameObjectGetter.GameObjectChanceElement();
            Engine.SetField(element, "m_gameObject", Engine.CreatePrefab("Prize" + p.type, prizeGo =>
            {
                var prize = prizeGo.AddComponent<PickupPrize>();
                Engine.SetField(prize, "m_type", p.type);
                Engine.SetField(prize, "m_quantity", p.quantity);
                Engine.SetField(prize, "m_sprite", PickupIcon(p.type));
            }));
            Engine.SetField(element, "m_chance", p.chance);
            return element;
        }).ToList());
        Engine.SetField(screen, "m_randomGameObject", random);
    });

    /// <summary>
    /// GUIErrorMultiplayers: its panels by ConstGUI.Error index (hidden until the popup shows one): pickups not selected
    /// (equip at random, close), connection error (its message, accept), pickups insufficient (open or buy a box, close).
    /// </summary>
    public static GameObject Error() => Engine.CreatePrefab("GUIErrorMultiplayers", go =>
    {
        go.AddComponent<GUIErrorMultiplayers>();
        var noSelected = Child(go, "PickupsNoSelected").AddComponent<GUIErrorPickupsNoSelected>();
        Button(noSelected.gameObject, "BtnEquip", noSelected.EquipButtonOnClick);
        Button(noSelected.gameObject, "BtnClose", noSelected.OnCancel);
        var disconnected = Child(go, "HostDisconnected").AddComponent<GUIErrorHostDisconnected>();
        Engine.SetField(disconnected, "m_descriptionText", Label(disconnected.gameObject, "Description"));
        Button(disconnected.gameObject, "BtnAccept", disconnected.OnCancel);
        var insufficient = Child(go, "PickupInsufficient").AddComponent<GUIErrorPickupInsufficient>();
        Engine.SetField(insufficient, "m_buttonText", Label(Button(insufficient.gameObject, "BtnBox", insufficient.OnClick).gameObject, "Label"));
        Button(insufficient.gameObject, "BtnClose", insufficient.OnCancel);
        foreach (Transform panel in go.transform) panel.gameObject.SetActive(false);
    });

    /// <summary>
    /// GUIMultiplayerLobby: the home button (hidden until the lobby shows it), the local player's panel and two more, the
    /// loading animator and the connection checker.
    /// </summary>
    public static GameObject Lobby(FlagDataBase flags) => Engine.CreatePrefab("GUIMultiplayerLobby", go =>
    {
        var lobby = go.AddComponent<GUIMultiplayerLobby>();
        Engine.SetField(lobby, "m_homeButton", Button(go, "BtnHome", lobby.Exit).gameObject);
        Engine.SetField(lobby, "m_localPlayerPanel", PlayerPanel(go, "LocalPlayer", flags));
        Engine.SetField(lobby, "m_playerPanels", new List<GUIPlayerInfoPanel> { PlayerPanel(go, "Player2", flags), PlayerPanel(go, "Player3", flags) });
        Engine.SetField(lobby, "m_loadingMultiplayerPanel", Child(go, "Loading").AddComponent<Animator>());
        Engine.SetField(lobby, "ConnectionChecker", go.AddComponent<InternetChecker>());
    });

    /// <summary>A lobby panel: the player's picture (its own camera rig), name, flag, three pickup icons, waiting and player panels.</summary>
    static GUIPlayerInfoPanel PlayerPanel(GameObject lobby, string name, FlagDataBase flags)
    {
        var panel = Child(lobby, name).AddComponent<GUIPlayerInfoPanel>();
        var go = panel.gameObject;
        Engine.SetField(panel, "m_pickupsIconsUI", PickupIcons(go));
        Engine.SetField(panel, "m_flagDataBase", flags);
        Engine.SetField(panel, "m_playerImage", Child(go, "Player").AddComponent<RawImage>());
        Engine.SetField(panel, "m_panelPlayer", Child(go, "PanelPlayer"));
        Engine.SetField(panel, "m_waitingPanel", Child(go, "Waiting"));
        Engine.SetField(panel, "m_imagesIconsPickups", new[] { 0, 1, 2 }.Select(i => Child(go, "Pickup" + i).AddComponent<Image>()).ToArray());
        Engine.SetField(panel, "m_nicknameText", Text(go, "Nickname"));
        Engine.SetField(panel, "m_goCameraBase", Engine.CreatePrefab("CameraLobby" + name, rig =>
        {
            Child(rig, "Camera").AddComponent<Camera>();
            Child(rig, "Pivot");
        }));
        Engine.SetField(panel, "m_flagIcon", Child(go, "Flag").AddComponent<Image>());
        return panel;
    }

    /// <summary>
    /// GUIInGameMultiplayer: a name indicator per rival, the warning indicator it copies, the pickup button (its animator,
    /// roll animation, icon and the press hint), the place text and the target indicator.
    /// </summary>
    public static GameObject InGame() => Engine.CreatePrefab("GUIInGameMultiplayer", go =>
    {
        var screen = go.AddComponent<GUIInGameMultiplayer>();
        var indicatorType = typeof(GUIInGameMultiplayer).GetNestedType("SerializeNameIndicator", System.Reflection.BindingFlags.NonPublic);
        var indicators = Array.CreateInstance(indicatorType, 3);
        for (int i = 0; i < 3; i++)
        {
            var indicator = Activator.CreateInstance(indicatorType, true);
            Engine.SetField(indicator, "nameText", Text(go, "Name" + i));
            Engine.SetField(indicator, "rectIndicatorPosition", Child(go, "Indicator" + i).GetComponent<RectTransform>());
            Engine.SetField(indicator, "rectShotIndicatorPosition", Child(go, "ShotIndicator" + i).GetComponent<RectTransform>());
            indicators.SetValue(indicator, i);
        }
        Engine.SetField(screen, "m_serializeNameIndicators", indicators);
        Engine.SetField(screen, "m_warningIndicatorBase", Inactive(Child(go, "WarningIndicator")).GetComponent<RectTransform>());
        Engine.SetField(screen, "m_pickupsIconsUI", PickupIcons(go));
        var pickup = Button(go, "BtnPickup", screen.ActivePickupOnClick);
        Engine.SetField(screen, "m_pickupButtonAnim", pickup.gameObject.AddComponent<Animator>());
        Engine.SetField(screen, "m_pickupButtonRollAnim", Animation(Child(pickup.gameObject, "Roll"), "Roll"));
        Engine.SetField(screen, "m_buttonPickupIcon", Child(pickup.gameObject, "Icon").AddComponent<Image>());
        Engine.SetField(screen, "m_pressPickupArrow", Child(pickup.gameObject, "PressArrow").AddComponent<Image>());
        Engine.SetField(screen, "m_positionText", Text(go, "Position"));
        Engine.SetField(screen, "m_targetIndicator", Inactive(Child(go, "Target")));
        Engine.SetField(screen, "m_rectTranformBgIndicator", Child(go, "TargetBackground").GetComponent<RectTransform>());
        Engine.SetField(screen, "m_curveScaleIndicator", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
    });

    /// <summary>
    /// GUIMultiplayerGameOver: the ranking rows (name and flag), the podium it shows, the prize by place and its
    /// animations, and the play-again, home and share buttons.
    /// </summary>
    public static GameObject GameOver(FlagDataBase flags) => Engine.CreatePrefab("GUIMultiplayerGameOver", go =>
    {
        var screen = go.AddComponent<GUIMultiplayerGameOver>();
        Engine.SetField(screen, "m_flagDataBase", flags);
        Engine.SetField(screen, "m_podiumPrefab", Podium(flags));
        var prizes = go.AddComponent<RandomPickupsGameOver>();
        Engine.SetField(prizes, "m_prizes", Prizes.Select(p =>
        {
            var prize = new RandomPickupsGameOver.Prize();
            Engine.SetField(prize, "m_coinsQuantity", p.coins);
            Engine.SetField(prize, "m_pickupsBoxQuantity", p.boxes);
            return prize;
        }).ToArray());
        Engine.SetField(screen, "m_randomPickupsGameOver", prizes);
        Engine.SetField(screen, "m_playerNames", new[] { 0, 1, 2 }.Select(i => Text(go, "Name" + i)).ToArray());
        Engine.SetField(screen, "m_flagIcon", new[] { 0, 1, 2 }.Select(i => Child(go, "Flag" + i).AddComponent<Image>()).ToArray());
        Engine.SetField(screen, "m_animationShowAll", Animation(go, "ShowAll"));
        var coins = Child(go, "CoinsPrize");
        Engine.SetField(screen, "m_animationShowCoinsPrize", Animation(coins, "ShowCoinsPrize"));
        Engine.SetField(screen, "m_coinsQuantityText", Text(coins, "Quantity"));
        var boxes = Child(go, "PickupBoxPrize");
        Engine.SetField(screen, "m_animationShowPickupBoxPrize", Animation(boxes, "ShowPickupBoxPrize"));
        Engine.SetField(screen, "m_pickupsBoxQuantityText", Text(boxes, "Quantity"));
        Button(go, "BtnPlay", screen.Play);
        Button(go, "BtnExit", screen.Exit);
        Button(go, "BtnShare", screen.ShareScreen);
    });

    /// <summary>
    /// The podium ("PodiumView", which the multiplayer share screen finds): a pivot per place for the racer's character,
    /// with its name and flag (hidden until filled), and its camera with the CameraShare that the share renders through.
    /// </summary>
    public static GameObject Podium(FlagDataBase flags) => Engine.CreatePrefab("PodiumView", go =>
    {
        var podium = go.AddComponent<PodiumController>();
        var camera = Child(go, "Camera");
        Engine.SetField(camera.AddComponent<CameraShare>(), "m_camera", camera.AddComponent<Camera>());
        Engine.SetField(podium, "m_characterPivots", new[] { 0, 1, 2 }.Select(i => Child(go, "Pivot" + i).transform).ToArray());
        Engine.SetField(podium, "m_playerNames", new[] { 0, 1, 2 }.Select(i => Inactive(Child(go, "Name" + i)).AddComponent<Text>()).ToArray());
        Engine.SetField(podium, "m_flagIcon", new[] { 0, 1, 2 }.Select(i => Child(Inactive(Child(go, "Flag" + i)), "Icon").AddComponent<Image>()).ToArray());
        Engine.SetField(podium, "m_flagDataBase", flags);
    });

    /// <summary>The flags of the players' countries (Resources "Flags/&lt;country&gt;").</summary>
    static FlagDataBase Flags() => Engine.CreateAsset<FlagDataBase>(db => db.data = Countries.Select(country =>
    {
        var flag = new FlagData();
        Engine.SetField(flag, "m_flagName", country);
        Engine.SetField(flag, "m_icon", new Asset("Flags/" + country));
        return flag;
    }).ToList());

    /// <summary>The pickups' icons by MultiplayerConsumableType name (Resources "UI/Pickups/&lt;type&gt;").</summary>
    static ItemsIDforUI PickupIcons(GameObject go)
    {
        var icons = go.AddComponent<ItemsIDforUI>();
        Engine.SetField(icons, "m_listIds", Pickups.Select(t => t.ToString()).ToList());
        Engine.SetField(icons, "m_listObjects", Pickups.Select(t => (UnityEngine.Object)PickupIcon(t)).ToList());
        return icons;
    }

    static Sprite PickupIcon(MultiplayerConsumableType type) => Resources.Load<Sprite>("UI/Pickups/" + type);

    /// <summary>An inspector call of the event trigger's entry for that event.</summary>
    static void Trigger(EventTrigger trigger, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        Engine.AddPersistentListener(entry.callback, call);
        trigger.triggers.Add(entry);
    }

    /// <summary>Places a UI object at that position (from its parent's centre) with that size.</summary>
    static void Place(GameObject go, Vector2 position, Vector2 size)
    {
        var rect = go.GetComponent<RectTransform>();
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
    }
}
