// What the project's scenes and prefabs hold for the multiplayer jobs (J29–J31), built as the engine would load them:
// the objects that live across scene loads, the screens GUIManager instantiates, the racers, the pickups, the
// "Multiplayer Server Offline" and "Multiplayer Lobby" scenes and the race map.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using AlbeTix;
using BR;
using BR.Multiplayer;
using BR.Multiplayer.Pickup;
using BR.Store;
using BR.UI;
using BR.UI.Multiplayer;
using Bus.DAO;
using DAO;
using Language.Components;
using PrinoNex.UNet;
using RalreZo;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class MultiplayerScenes
{
    public const string ServerOffline = Scenes.MultiplayerOffline;
    public const string Lobby = Scenes.MultiplayerLobby;
    public const string Map = "Multiplayer City";
    public const float StreetLength = 300f;

    /// <summary>The exceptions scripts threw (the engine logs them and goes on), with their stack traces.</summary>
    public static readonly List<string> Errors = new List<string>();

    static readonly CharacterType[] Characters = { CharacterType.Roy, CharacterType.Darryl, CharacterType.Katie, CharacterType.Zoey };
    static readonly MultiplayerConsumableType[] Pickups =
        { MultiplayerConsumableType.Mine, MultiplayerConsumableType.Bubble, MultiplayerConsumableType.Bazooka, MultiplayerConsumableType.SpeedBoost, MultiplayerConsumableType.UltimateOrb };

    /// <summary>The ban list the nickname screen is given: the plainest form of the XML it reads (entries in capitals, as it compares them).</summary>
    public const string BanListXml = "<bannedlist><word>BADWORD</word><word>CHEAT</word></bannedlist>";

    /// <summary>The prizes by finishing place that the game-over screen is set up with (coins, pickup boxes).</summary>
    public static readonly (float coins, float boxes)[] Prizes = { (300f, 2f), (150f, 1f), (50f, 0f) };

    // ------------------------------------------------------------------ the app

    /// <summary>
    /// The objects that outlive scene loads (the boot and main scenes leave them): the boot's (host/: ads, remote configs,
    /// the game manager) with the screens' canvas, the network and the prefab catalogue on or under its GameInit object,
    /// the inventory and the sound manager. pickupStock gives the multiplayer pickups' stock in enum order (Mine, Bubble,
    /// Bazooka, SpeedBoost, UltimateOrb).
    /// </summary>
    public static void BuildApp(float[] pickupStock, float pickupBoxes = 0f, float coins = 0f)
    {
        Errors.Clear();
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Exception) Errors.Add(message + "\n" + stack);
        };
        RegisterAssets();
        Engine.Build(() =>
        {
            var app = Program.AddBootObjects();
            app.AddComponent<AnalyticsEventSender>();
            app.AddComponent<NotificationScheduler>();
            Engine.SetField(app.AddComponent<UNetwork>(), "m_topology", new HostTopology(new ConnectionConfig(), 8));
            BuildPrefabManager(app.transform);
            BuildGuiManager(app.transform);

            BuildInventory(pickupStock, pickupBoxes, coins);
            Scenes.AddSoundManager(new GameObject("SoundManager"));
        });
        // The remote settings arrive one frame after they are first asked for.
        Assert(BxRemoteConfig.instance.Fetched || Engine.RunUntil(() => BxRemoteConfig.instance.Fetched, 1f), "remote config");
        Engine.Frame();
    }

    static void Assert(bool ok, string what)
    {
        if (!ok) throw new InvalidOperationException("not ready: " + what);
    }

    /// <summary>All the scenes the multiplayer flow loads.</summary>
    public static void RegisterScenes()
    {
        Engine.RegisterScene("Home", -1, () => { });
        Engine.RegisterScene(ServerOffline, -1, () => BuildRules<MultiplayerGameRulesOffline>());
        Engine.RegisterScene(Lobby, -1, () =>
        {
            BuildRules<MultiplayerGameRulesOnline>();
            new GameObject("Matchmaking").AddComponent<GameliftMatchmakingClient>();
        });
        Engine.RegisterScene(Map, -1, BuildMap);
    }

    /// <summary>
    /// The main menu's multiplayer button with its lock (grey material and colour while locked, lights and an animation
    /// when it opens), once the boot's Firebase remote config (BuildApp) that it reads is fetched, and the mission levels
    /// (the third one with the given best progress, 1 = complete).
    /// </summary>
    public static MultiplayerButtonLock BuildButtonLock(float level2Progress)
    {
        Catalogue.RegisterLevels();
        string levelId = Resources.Load<Level>("Levels/City1/Level2").levelId;
        FilePlayerPrefs.SetFloat("LevelData_" + levelId + "_Progress", level2Progress);
        Assert(Engine.RunUntil(() => FirebaseRemoteConfigManager.Instance.Fetched, 2f), "firebase remote config");
        return Engine.Build(() =>
        {
            var button = new GameObject("ButtonMultiplayer", typeof(RectTransform));
            var image = button.AddComponent<Image>();
            var label = Ui<Text>(button.transform, "Label");
            var lights = Child(button.transform, "Lights");
            lights.SetActive(false);
            var buttonLock = button.AddComponent<MultiplayerButtonLock>();
            Engine.SetField(buttonLock, "m_LockMaterial", new Material(Shader.Find("UI/Greyscale")));
            Engine.SetField(buttonLock, "m_LockColor", Color.grey);
            Engine.SetField(buttonLock, "m_GraphicChangeMaterial", new Graphic[] { image });
            Engine.SetField(buttonLock, "m_GraphicChangeColor", new Graphic[] { label });
            Engine.SetField(buttonLock, "m_Animation", AnimationWith(button, "UnlockMultiplayer"));
            Engine.SetField(buttonLock, "m_AnimationName", "UnlockMultiplayer");
            Engine.SetField(buttonLock, "m_Lightings", new[] { lights });
            return buttonLock;
        });
    }

    // ------------------------------------------------------------------ assets shared by the prefabs

    static Material s_material;
    static FlagDataBase s_flags;

    static Sprite Icon(string name)
    {
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static void RegisterAssets()
    {
        Engine.DefineLayer(8, "UI3D");
        Engine.DefineLayer(9, "Floor");
        Engine.DefineLayer(10, "Obstacle");
        s_material = new Material(Shader.Find("Unlit/Color"));
        s_flags = Engine.CreateAsset<FlagDataBase>(db => db.data = new List<FlagData>());
        Engine.RegisterResource("Effects/PickupGrabEffect", Engine.CreatePrefab("PickupGrabEffect", go =>
        {
            go.AddComponent<ParticleSystem>();
            go.AddComponent<PowerupGrabEffect>();
        }));
    }

    static AnimationClip Clip(string name, float length)
    {
        return new AnimationClip { name = name, length = length };
    }

    static Animation AnimationWith(GameObject go, params string[] clips)
    {
        var animation = go.AddComponent<Animation>();
        foreach (var clip in clips) animation.AddClip(Clip(clip, 0.5f), clip);
        return animation;
    }

    static GameObject Child(Transform parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Ui<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static ItemsIDforUI PickupIcons(GameObject go)
    {
        var icons = go.AddComponent<ItemsIDforUI>();
        var ids = new List<string>();
        var sprites = new List<Object>();
        foreach (var type in Pickups)
        {
            ids.Add(type.ToString());
            sprites.Add(Icon(type.ToString()));
        }
        Engine.SetField(icons, "m_listIds", ids);
        Engine.SetField(icons, "m_listObjects", sprites);
        return icons;
    }

    /// <summary>A rig that renders a preview: a camera and the "Pivot" the character is put on.</summary>
    static GameObject PreviewRig(string name)
    {
        return Engine.CreatePrefab(name, go =>
        {
            Child(go.transform, "Camera", typeof(Camera));
            Child(go.transform, "Pivot");
        });
    }

    // ------------------------------------------------------------------ the inventory (catalogue of the main scene)

    /// <summary>The main scene's BusInventory with its catalogue (host's Catalogue), with this player's stock in it.</summary>
    static void BuildInventory(float[] pickupStock, float pickupBoxes, float coins)
    {
        var inventory = Catalogue.AddBusInventory(new GameObject("BusInventory"));
        for (int i = 0; i < Pickups.Length; i++)
            inventory.GetMultiplayerConsumableProducts().First(p => p.type == Pickups[i]).stock = pickupStock[i];
        Field<BusConsumableProduct[]>(inventory, "m_consumables").First(p => p.type == ConsumableType.PickupBox).stock = pickupBoxes;
        Field<BusCurrency[]>(inventory, "m_currency").First(c => c.type == CurrencyType.virtualCoin).stock = coins;
    }

    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    // ------------------------------------------------------------------ racers and pickups

    static void BuildPrefabManager(Transform parent)
    {
        var prefabs = Scenes.AddPrefabManager(Child(parent, "PrefabManager"));
        Engine.SetField(prefabs, "m_serializedMultiplayerPickups", new List<MultiplayerPickup>
        {
            BananaPrefab(), BubblePrefab(), RocketPrefab(), SpeedBoostPrefab(), UltimateOrbPrefab(),
        });
    }

    static T PickupPrefab<T>(string name, MultiplayerConsumableType type, Action<GameObject, T> build = null) where T : MultiplayerPickup
    {
        var prefab = Engine.CreatePrefab(name, go =>
        {
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<Rigidbody>().isKinematic = true;
            var pickup = go.AddComponent<T>();
            Engine.SetField(pickup, "m_type", type);
            build?.Invoke(go, pickup);
        });
        return prefab.GetComponent<T>();
    }

    static AudioSource Sound(Transform parent) => Child(parent, "Sound", typeof(AudioSource)).GetComponent<AudioSource>();

    static Banana BananaPrefab() => PickupPrefab<Banana>("Banana", MultiplayerConsumableType.Mine, (go, banana) =>
    {
        var model = Child(go.transform, "Model");
        Engine.SetField(banana, "m_animation", AnimationWith(Child(model.transform, "Anim"), "AnimStepBanana"));
        Engine.SetField(banana, "m_audioBanana", Sound(go.transform));
    });

    static Bubble BubblePrefab() => PickupPrefab<Bubble>("Bubble", MultiplayerConsumableType.Bubble, (go, bubble) =>
        Engine.SetField(bubble, "m_bubbleExplosion", Engine.CreatePrefab("BubbleExplosion", e => e.AddComponent<ParticleSystem>())));

    static Rocket RocketPrefab() => PickupPrefab<Rocket>("Rocket", MultiplayerConsumableType.Bazooka, (go, rocket) =>
    {
        Engine.SetField(rocket, "m_speed", 40f);
        Engine.SetField(rocket, "m_audioSourceHitPlayer", Sound(go.transform));
        Engine.SetField(rocket, "m_audioSourceHitObtacles", Sound(go.transform));
    });

    /// <summary>A speed boost: 1.5 times the speed, easing back to normal over its time.</summary>
    static SpeedBoost SpeedBoostPrefab() => PickupPrefab<SpeedBoost>("SpeedBoost", MultiplayerConsumableType.SpeedBoost, (go, boost) =>
    {
        Engine.SetField(boost, "m_startVelocityMultiplier", 1.5f);
        Engine.SetField(boost, "m_endVelocityMultiplier", 1f);
    });

    static UltimateOrb UltimateOrbPrefab() => PickupPrefab<UltimateOrb>("UltimateOrb", MultiplayerConsumableType.UltimateOrb, (go, orb) =>
    {
        Engine.SetField(orb, "m_speed", 30f);
        var bolt = Engine.CreatePrefab("LightningBolt", b =>
        {
            b.AddComponent<LineRenderer>();
            Engine.SetField(b.AddComponent<LightningBolt>(), "m_audioSource", b.AddComponent<AudioSource>());
        });
        Engine.SetField(orb, "m_lightningBoltPrefab", bolt.GetComponent<LightningBolt>());
    });

    // ------------------------------------------------------------------ screens

    static readonly List<UIData> s_screens = new List<UIData>();

    static void Screen(int id, GameObject prefab)
    {
        string path = "UI/" + prefab.name;
        Engine.RegisterResource(path, prefab);
        var data = new UIData { id = id };
        Engine.SetField(data, "m_ui", new Asset(path));
        s_screens.Add(data);
    }

    static void BuildGuiManager(Transform parent)
    {
        s_screens.Clear();
        Screen(ConstGUI.multiplayerHome, HomeScreen());
        Screen(ConstGUI.nicknameMultiplayer, NicknameScreen());
        Screen(ConstGUI.buyPickupBox, BuyPickupsScreen());
        Screen(ConstGUI.popupGeneric, PopupGenericScreen());
        Screen(ConstGUI.error, ErrorScreen());
        Screen(ConstGUI.multiplayerLobby, LobbyScreen());
        Screen(ConstGUI.ingameMultiplayer, InGameScreen());
        Screen(ConstGUI.gameoverMultiplayer, GameOverScreen());

        var canvasGo = new GameObject("Canvas", typeof(RectTransform));
        canvasGo.transform.SetParent(parent, false);
        canvasGo.AddComponent<Canvas>();
        var manager = canvasGo.AddComponent<GUIManager>();
        Engine.SetField(manager, "m_content", canvasGo.transform);
        Engine.SetField(manager, "m_guiDataBase", Engine.CreateAsset<UIDataBase>(db => db.data = new List<UIData>(s_screens)));
    }

    static GameObject ScreenPrefab<T>(string name, Action<GameObject, T> build) where T : Component
    {
        return Engine.CreatePrefab(name, go =>
        {
            go.AddComponent<RectTransform>();
            var screen = go.AddComponent<T>();
            build(go, screen);
        });
    }

    static Text Label(Transform parent, string name) => Ui<Text>(parent, name);

    static GUIButtonPickup Slot(Transform parent, int index)
    {
        var slot = Ui<GUIButtonPickup>(parent, "Slot" + index);
        ((RectTransform)slot.transform).anchoredPosition = new Vector2(-200 + 200 * index, -200);
        ((RectTransform)slot.transform).sizeDelta = new Vector2(100, 100);
        Engine.SetField(slot, "m_indexSlot", index);
        Engine.SetField(slot, "m_pickupIconSelected", Ui<Image>(slot.transform, "Icon"));
        Engine.SetField(slot, "m_bgSelect", Ui<Image>(slot.transform, "Glow"));
        return slot;
    }

    static GameObject HomeScreen() => ScreenPrefab<GUIMultiplayerHome>("GUIMultiplayerHome", (go, home) =>
    {
        Engine.SetField(home, "m_pickupsIconsUI", PickupIcons(go));
        var itemBase = Ui<GUIButtonItemMultiplayer>(go.transform, "ItemBase");
        ((RectTransform)itemBase.transform).sizeDelta = new Vector2(100, 100);
        Engine.SetField(itemBase, "m_numberAvailable", Label(itemBase.transform, "Count"));
        Engine.SetField(itemBase, "m_imageItemSelected", Ui<Image>(itemBase.transform, "Icon"));
        itemBase.gameObject.SetActive(false);
        Engine.SetField(home, "m_itemBase", itemBase);
        var drag = Ui<Image>(go.transform, "Drag");
        drag.gameObject.SetActive(false);
        Engine.SetField(home, "m_dragButton", drag);
        Engine.SetField(home, "m_transformContent", Ui<RectTransform>(go.transform, "Content"));
        Engine.SetField(home, "m_pickupButtons", new[] { Slot(go.transform, 0), Slot(go.transform, 1), Slot(go.transform, 2) });
        Engine.SetField(home, "m_animationAddItems", AnimationWith(Child(go.transform, "Items"), "HideItemAvailable", "ShowItemAvailable"));
        Engine.SetField(home, "m_goCamera", PreviewRig("HomeCamera"));
        Engine.SetField(home, "m_shadowMaterial", s_material);
        var freePanel = Child(go.transform, "FreeBoxes");
        Engine.SetField(home, "m_pickupsFreePanel", freePanel);
        Engine.SetField(home, "m_pickupsFreeQuantityText", Label(freePanel.transform, "Quantity"));
        Engine.SetField(home, "m_userNameText", Label(go.transform, "UserName"));
        var feedback = Ui<FeedbackHomeMultiplayer>(go.transform, "Feedback");
        Engine.SetField(feedback, "m_PhaseCondition", new FeedbackHomeMultiplayer.PhaseConditions[0]);
        Engine.SetField(home, "m_feedbackHome", feedback);
        var quickMatch = Ui<Image>(go.transform, "QuickMatch");
        Engine.SetField(home, "m_quickMatchToDisable", new List<Graphic> { quickMatch });
        Engine.SetField(home, "m_colorQuickMatchButtonToDisable", new List<Graphic> { quickMatch });
        var random = Ui<Image>(go.transform, "RandomPickups");
        Engine.SetField(home, "m_randomPuckupButtonToDisable", new List<Graphic> { random });
        Engine.SetField(home, "m_colorRandomPickupButtonToDisable", new List<Graphic> { random });
        Engine.SetField(home, "m_greyScaleMaterial", new Material(Shader.Find("UI/Greyscale")));
        Engine.SetField(home, "m_colorDisable", Color.grey);
    });

    static GameObject NicknameScreen() => ScreenPrefab<GUINickNameMultiplayer>("GUINicknameMultiplayer", (go, screen) =>
    {
        var button = Ui<Button>(go.transform, "Continue");
        var buttonImage = button.gameObject.AddComponent<Image>();
        var input = Ui<InputField>(go.transform, "Nickname");
        Engine.SetField(screen, "m_continueButton", button);
        Engine.SetField(screen, "m_graphicContinueButton", new Graphic[] { buttonImage });
        Engine.SetField(screen, "m_disableColor", Color.grey);
        Engine.SetField(screen, "m_nicknameInput", input);
        Engine.SetField(screen, "m_xmlDocument", new TextAsset(BanListXml));
        Engine.SetField(screen, "m_characterMin", 4);
        // The field's events and the button, as the screen's prefab wires them.
        Engine.AddPersistentListener(input.onValueChanged, screen.SetNickname);
        Engine.AddPersistentListener(input.onValueChanged, screen.NicknameCheck);
        Engine.AddPersistentListener(button.onClick, screen.ContinueButtonOnClick);
    });

    static GameObject PopupGenericScreen() => ScreenPrefab<GUIPopupsGenerics>("GUIPopupsGenerics", (go, popup) =>
    {
        var accept = Ui<GUIAcceptInfo>(go.transform, "AcceptNoTitle");
        Engine.SetField(accept, "m_descriptionText", Label(accept.transform, "Description").gameObject.AddComponent<StringTMSettings>());
    });

    static GameObject ErrorScreen() => ScreenPrefab<GUIErrorMultiplayers>("GUIErrorMultiplayers", (go, popup) =>
    {
        Ui<GUIErrorPickupsNoSelected>(go.transform, "PickupsNoSelected");
        var disconnected = Ui<GUIErrorHostDisconnected>(go.transform, "HostDisconnected");
        Engine.SetField(disconnected, "m_descriptionText", Label(disconnected.transform, "Description").gameObject.AddComponent<StringTMSettings>());
        var insufficient = Ui<GUIErrorPickupInsufficient>(go.transform, "PickupInsufficient");
        Engine.SetField(insufficient, "m_buttonText", Label(insufficient.transform, "Button").gameObject.AddComponent<StringTMSettings>());
    });

    /// <summary>A box prize: a pickup type and how many of it.</summary>
    static GameObject Prize(MultiplayerConsumableType type, int quantity) => Engine.CreatePrefab("Prize" + type, go =>
    {
        var prize = go.AddComponent<PickupPrize>();
        Engine.SetField(prize, "m_type", type);
        Engine.SetField(prize, "m_quantity", quantity);
        Engine.SetField(prize, "m_sprite", Icon(type.ToString()));
    });

    /// <summary>The prizes a box can hold, with their chances.</summary>
    public static readonly (MultiplayerConsumableType type, int quantity, float chance)[] BoxPrizes =
        { (MultiplayerConsumableType.Mine, 2, 0.5f), (MultiplayerConsumableType.Bubble, 1, 0.3f), (MultiplayerConsumableType.UltimateOrb, 1, 0.2f) };

    static GameObject BuyPickupsScreen() => ScreenPrefab<GUIBuyPickups>("GUIBuyPickups", (go, screen) =>
    {
        Engine.SetField(screen, "m_priceText", Label(go.transform, "Price"));
        Engine.SetField(screen, "m_uiAnimation", AnimationWith(Child(go.transform, "Anim"), "OpenInterface_GuiBuyPickups",
            "OpenPickupsBox_GuiBuyPickups", "ClosePickupsBox_GuiBuyPickups"));
        Engine.SetField(screen, "m_cameraPickupsBox", Engine.CreatePrefab("PickupsBoxCamera", box =>
        {
            AnimationWith(box, "OpenInterface_PickupsBox", "OpenPickupsBox_PickupBox", "ClosePickupsBox_PickupBox");
            var pivot = Child(box.transform, "PivotBox");
            for (int i = 0; i < 3; i++)
                Child(Child(pivot.transform, "Item" + i).transform, "Prize", typeof(SpriteRenderer));
        }));
        foreach (var name in new[] { "m_buttonOpenFree", "m_infoPanelOpenFree", "m_buttonBuy", "m_infoPanelBuy" })
        {
            var part = Child(go.transform, name.Substring(2));
            part.SetActive(false);
            Engine.SetField(screen, name, part);
        }
        Engine.SetField(screen, "m_quantityOpenFreeText", Label(go.transform, "FreeQuantity").gameObject.AddComponent<StringTMSettings>());
        var random = go.AddComponent<BR.Utils.RandomGameObjectGetter>();
        Engine.SetField(random, "m_globalChance", 1f);
        var elements = new List<BR.Utils.RandomGameObjectGetter.GameObjectChanceElement>();
        foreach (var (type, quantity, chance) in BoxPrizes)
        {
            var element = new BR.Utils.RandomGameObjectGetter.GameObjectChanceElement();
            Engine.SetField(element, "m_gameObject", Prize(type, quantity));
            Engine.SetField(element, "m_chance", chance);
            elements.Add(element);
        }
        Engine.SetField(random, "m_elements", elements);
        Engine.SetField(screen, "m_randomGameObject", random);
    });

    static GUIPlayerInfoPanel PlayerPanel(Transform parent, string name)
    {
        var panel = Ui<GUIPlayerInfoPanel>(parent, name);
        Engine.SetField(panel, "m_pickupsIconsUI", PickupIcons(panel.gameObject));
        Engine.SetField(panel, "m_flagDataBase", s_flags);
        Engine.SetField(panel, "m_playerImage", Ui<RawImage>(panel.transform, "Player"));
        Engine.SetField(panel, "m_panelPlayer", Child(panel.transform, "PanelPlayer"));
        Engine.SetField(panel, "m_waitingPanel", Child(panel.transform, "Waiting"));
        Engine.SetField(panel, "m_imagesIconsPickups", new[] { Ui<Image>(panel.transform, "P0"), Ui<Image>(panel.transform, "P1"), Ui<Image>(panel.transform, "P2") });
        Engine.SetField(panel, "m_nicknameText", Label(panel.transform, "Nickname"));
        Engine.SetField(panel, "m_goCameraBase", PreviewRig("LobbyCamera"));
        Engine.SetField(panel, "m_flagIcon", Ui<Image>(panel.transform, "Flag"));
        return panel;
    }

    static GameObject LobbyScreen() => ScreenPrefab<GUIMultiplayerLobby>("GUIMultiplayerLobby", (go, lobby) =>
    {
        Engine.SetField(lobby, "m_homeButton", Child(go.transform, "Home"));
        Engine.SetField(lobby, "m_localPlayerPanel", PlayerPanel(go.transform, "Local"));
        Engine.SetField(lobby, "m_playerPanels", new List<GUIPlayerInfoPanel> { PlayerPanel(go.transform, "Player2"), PlayerPanel(go.transform, "Player3") });
        Engine.SetField(lobby, "m_loadingMultiplayerPanel", Child(go.transform, "Loading", typeof(Animator)).GetComponent<Animator>());
        Engine.SetField(lobby, "ConnectionChecker", go.AddComponent<InternetChecker>());
    });

    static GameObject InGameScreen() => ScreenPrefab<GUIInGameMultiplayer>("GUIInGameMultiplayer", (go, screen) =>
    {
        var indicators = new List<object>();
        var indicatorType = typeof(GUIInGameMultiplayer).GetNestedType("SerializeNameIndicator", System.Reflection.BindingFlags.NonPublic);
        for (int i = 0; i < 3; i++)
        {
            var indicator = Activator.CreateInstance(indicatorType, true);
            Engine.SetField(indicator, "nameText", Label(go.transform, "Name" + i));
            Engine.SetField(indicator, "rectIndicatorPosition", Ui<RectTransform>(go.transform, "Indicator" + i));
            Engine.SetField(indicator, "rectShotIndicatorPosition", Ui<RectTransform>(go.transform, "Shot" + i));
            indicators.Add(indicator);
        }
        var array = Array.CreateInstance(indicatorType, 3);
        for (int i = 0; i < 3; i++) array.SetValue(indicators[i], i);
        Engine.SetField(screen, "m_serializeNameIndicators", array);
        var warning = Ui<RectTransform>(go.transform, "Warning");
        warning.gameObject.SetActive(false);
        Engine.SetField(screen, "m_warningIndicatorBase", warning);
        Engine.SetField(screen, "m_pickupsIconsUI", PickupIcons(go));
        Engine.SetField(screen, "m_pickupButtonAnim", Child(go.transform, "PickupButton", typeof(Animator)).GetComponent<Animator>());
        var roll = AnimationWith(Child(go.transform, "PickupRoll"), "Roll");
        roll.clip = roll.GetClip("Roll");
        Engine.SetField(screen, "m_pickupButtonRollAnim", roll);
        Engine.SetField(screen, "m_buttonPickupIcon", Ui<Image>(go.transform, "PickupIcon"));
        Engine.SetField(screen, "m_pressPickupArrow", Ui<Image>(go.transform, "PressArrow"));
        Engine.SetField(screen, "m_positionText", Label(go.transform, "Position"));
        var target = Child(go.transform, "Target");
        target.SetActive(false);
        Engine.SetField(screen, "m_targetIndicator", target);
        Engine.SetField(screen, "m_rectTranformBgIndicator", Ui<RectTransform>(go.transform, "TargetBg"));
        Engine.SetField(screen, "m_curveScaleIndicator", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)));
    });

    static GameObject GameOverScreen() => ScreenPrefab<GUIMultiplayerGameOver>("GUIMultiplayerGameOver", (go, screen) =>
    {
        Engine.SetField(screen, "m_flagDataBase", s_flags);
        Engine.SetField(screen, "m_podiumPrefab", Engine.CreatePrefab("Podium", podium =>
        {
            var controller = podium.AddComponent<PodiumController>();
            var pivots = new Transform[3];
            var names = new Text[3];
            var flags = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                pivots[i] = Child(podium.transform, "Pivot" + i).transform;
                names[i] = Label(podium.transform, "Name" + i);
                names[i].gameObject.SetActive(false);
                var flagParent = Child(podium.transform, "Flag" + i, typeof(RectTransform));
                flagParent.SetActive(false);
                flags[i] = Ui<Image>(flagParent.transform, "Icon");
            }
            Engine.SetField(controller, "m_characterPivots", pivots);
            Engine.SetField(controller, "m_playerNames", names);
            Engine.SetField(controller, "m_flagIcon", flags);
            Engine.SetField(controller, "m_flagDataBase", s_flags);
        }));
        var prizes = go.AddComponent<RandomPickupsGameOver>();
        var prizeList = new List<RandomPickupsGameOver.Prize>();
        foreach (var (coins, boxes) in Prizes)
        {
            var prize = new RandomPickupsGameOver.Prize();
            Engine.SetField(prize, "m_coinsQuantity", coins);
            Engine.SetField(prize, "m_pickupsBoxQuantity", boxes);
            prizeList.Add(prize);
        }
        Engine.SetField(prizes, "m_prizes", prizeList);
        Engine.SetField(screen, "m_randomPickupsGameOver", prizes);
        Engine.SetField(screen, "m_playerNames", new[] { Label(go.transform, "Name0"), Label(go.transform, "Name1"), Label(go.transform, "Name2") });
        Engine.SetField(screen, "m_flagIcon", new[] { Ui<Image>(go.transform, "Flag0"), Ui<Image>(go.transform, "Flag1"), Ui<Image>(go.transform, "Flag2") });
        Engine.SetField(screen, "m_animationShowAll", AnimationWith(Child(go.transform, "ShowAll"), "ShowAll"));
        var coinsPrize = AnimationWith(Child(go.transform, "CoinsPrize"), "Coins");
        coinsPrize.clip = coinsPrize.GetClip("Coins");
        Engine.SetField(screen, "m_animationShowCoinsPrize", coinsPrize);
        Engine.SetField(screen, "m_coinsQuantityText", Label(go.transform, "Coins"));
        var boxPrize = AnimationWith(Child(go.transform, "BoxPrize"), "Boxes");
        boxPrize.clip = boxPrize.GetClip("Boxes");
        Engine.SetField(screen, "m_animationShowPickupBoxPrize", boxPrize);
        Engine.SetField(screen, "m_pickupsBoxQuantityText", Label(go.transform, "Boxes"));
    });

    // ------------------------------------------------------------------ scenes

    /// <summary>The rules object of a multiplayer scene with its serialized set-up, and the scene's camera.</summary>
    static T BuildRules<T>() where T : MultiplayerGameRules
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var rules = new GameObject("GameRules").AddComponent<T>();
        Engine.SetField(rules, "m_mapSceneNames", new[] { Map });
        Engine.SetField(rules, "m_startGameTimer", 2f);
        Engine.SetField(rules, "m_baseJumpSpeed", 12f);
        Engine.SetField(rules, "m_characterSpeedCurve", new AnimationCurve(new Keyframe(0, 20), new Keyframe(1000, 20)));
        var chances = new List<PickupChanceConfig>();
        foreach (var type in Pickups) chances.Add(new PickupChanceConfig { pickupType = type, chance = 1f });
        Engine.SetField(rules, "m_firstPlace", chances);
        Engine.SetField(rules, "m_secondPlace", chances);
        Engine.SetField(rules, "m_thirdPlace", chances);
        Engine.SetField(rules, "m_crashPenaltyDurationMultiplier", new[] { 1f, 0.75f, 0.5f });
        Engine.SetField(rules, "m_characterRubberbanding", new GameObject("Rubberbanding").AddComponent<RubberbandingSpeedMultiplier>());
        Engine.SetField(rules, "m_busCharacterIA", Engine.CreatePrefab("BusCharacterIA", go => go.AddComponent<BusCharacterIA>()).GetComponent<BusCharacterIA>());
        return rules;
    }

    /// <summary>The race map: one straight street of three lanes, its finish line at the end and two pickup boxes ahead.</summary>
    static void BuildMap()
    {
        new GameObject("PathController").AddComponent<PathController>();
        var street = new GameObject("Street");
        var curve = street.AddComponent<BezierCurve>();
        curve.points = new[] { Vector3.zero, new Vector3(0, 0, StreetLength / 3), new Vector3(0, 0, 2 * StreetLength / 3), new Vector3(0, 0, StreetLength) };
        var controller = street.AddComponent<StreetController>();
        Engine.SetField(controller, "m_pathCurve", curve);
        Engine.SetField(controller, "m_streetLength", StreetLength);
        Engine.SetField(controller, "m_laneDistance", 3f);
        street.AddComponent<StreetAddToPath>();

        var finish = new GameObject("FinishLine");
        finish.transform.position = new Vector3(0, 0, StreetLength - 10f);
        finish.AddComponent<BoxCollider>().isTrigger = true;
        Engine.SetField(finish.AddComponent<RunFinishLine>(), "m_sharedMessageId", "finishLine");

        foreach (float distance in new[] { 50f, 80f })
        {
            var box = new GameObject("PickupBox");
            box.transform.position = new Vector3(0, 0, distance);
            box.AddComponent<BoxCollider>().isTrigger = true;
            box.AddComponent<PickupBox>();
            Child(box.transform, "Sound", typeof(AudioSource));
        }
    }

    // ------------------------------------------------------------------ the online match's other ends

    /// <summary>
    /// The game server's process for an online match, started on this machine: its host network listening on port
    /// and its session. (The dedicated server is the same game; GameLift starts its session, here the test does.)
    /// </summary>
    public static (UNetwork network, MultiplayerSession session) BuildGameServer(int port)
    {
        var network = Engine.Build(() =>
        {
            var net = new GameObject("GameServer").AddComponent<UNetwork>();
            Engine.SetField(net, "m_topology", new HostTopology(new ConnectionConfig(), 8));
            Engine.SetField(net, "m_isHost", true);
            // Another process: the device's scene loads don't end it.
            Object.DontDestroyOnLoad(net.gameObject);
            return net;
        });
        network.Init();
        Assert(network.OpenSocket(port) >= 0, "server socket");
        return (network, new MultiplayerSession(network, null));
    }

    /// <summary>A player's device connecting to a game server: its own network and session (client side).</summary>
    public static (UNetwork network, MultiplayerSession session) BuildClient(string playerSessionId, Action<bool, string> onSessionConnected)
    {
        var network = Engine.Build(() =>
        {
            var net = new GameObject("Client").AddComponent<UNetwork>();
            Engine.SetField(net, "m_topology", new HostTopology(new ConnectionConfig(), 8));
            return net;
        });
        network.Init();
        return (network, new MultiplayerSession(network, onSessionConnected, playerSessionId));
    }

    /// <summary>The dedicated server's scene: the host network (the app's, set as host), the online rules and the GameLift start-up.</summary>
    public static MultiplayerGameRulesOnline BuildServerScene()
    {
        UNetwork.current.isHost = true;
        return Engine.Build(() =>
        {
            new GameObject("GameLiftServerInit").AddComponent<GameLiftServerInit>();
            return BuildRules<MultiplayerGameRulesOnline>();
        });
    }

    /// <summary>The server's "server.cfg" in its plainest form: the JSON object GameLiftServerConfig reads.</summary>
    public static string ServerConfig(bool playerCollision, int secondsToAddBot, int secondsToStartLoading) =>
        "{\"playerCollisionEnabled\": " + (playerCollision ? "true" : "false") + ", \"secondsToAddBot\": " + secondsToAddBot +
        ", \"secondsToStartLoading\": " + secondsToStartLoading + ", \"overrideVersion\": -1}";

    /// <summary>
    /// Runs frames until condition holds while a real worker (an HTTP request on another thread, a socket) answers:
    /// between frames it gives the worker a moment of real time. False after realSeconds.
    /// </summary>
    public static bool RunUntilAnswered(Func<bool> condition, float realSeconds = 10f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > realSeconds) return false;
            Engine.Frame();
            Thread.Sleep(1);
        }
        return true;
    }
}

/// <summary>
/// The matchmaking service, on this machine for a test: an HttpListener on 127.0.0.1 (a free port) that answers the
/// lobby's connection check (HEAD) with 200 and the join-or-create request with the reply the matchmaking client parses:
/// "result=true,player_session=[[ip_address=…,port=…,session_id=…]]", or "result=false,error=…" when it finds no match.
/// It keeps the requests it was sent, and stops by itself after a few seconds or when disposed.
/// </summary>
public sealed class MatchmakingServer : IDisposable
{
    readonly HttpListener m_listener = new HttpListener();
    readonly Thread m_thread;
    readonly Timer m_stop;
    readonly string m_answer;

    public string Url { get; }
    public List<(string method, System.Collections.Specialized.NameValueCollection query)> Requests { get; } =
        new List<(string, System.Collections.Specialized.NameValueCollection)>();

    /// <summary>A match found on serverPort; sessionId is the player session the client is given.</summary>
    public static MatchmakingServer Match(int serverPort, string sessionId) =>
        new MatchmakingServer("result=true,player_session=[[ip_address=127.0.0.1,port=" + serverPort + ",session_id=" + sessionId +
            ",game_session_id=gsess-1,fleet_id=fleet-1]]");

    public static MatchmakingServer NoMatch(string error) => new MatchmakingServer("result=false,error=" + error);

    MatchmakingServer(string answer)
    {
        m_answer = answer;
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string prefix = "http://127.0.0.1:" + port + "/";
        m_listener.Prefixes.Add(prefix);
        m_listener.Start();
        Url = prefix + "gamelift/JoinOrCreateMatchOnQueue.aspx";
        m_thread = new Thread(Serve) { IsBackground = true };
        m_thread.Start();
        m_stop = new Timer(_ => Dispose(), null, 20000, Timeout.Infinite);
    }

    void Serve()
    {
        try
        {
            while (m_listener.IsListening)
            {
                var context = m_listener.GetContext();
                lock (Requests) Requests.Add((context.Request.HttpMethod, context.Request.QueryString));
                byte[] body = System.Text.Encoding.UTF8.GetBytes(m_answer);
                context.Response.ContentType = "text/plain";
                if (context.Request.HttpMethod == "HEAD")
                    context.Response.ContentLength64 = 0;
                else
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }
        catch (Exception) when (!m_listener.IsListening)
        {
        }
        catch (HttpListenerException)
        {
        }
    }

    public void Dispose()
    {
        m_stop?.Dispose();
        try { m_listener.Close(); } catch (ObjectDisposedException) { }
    }
}
