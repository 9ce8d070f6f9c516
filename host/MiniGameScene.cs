// The snake mini game's scene ("MiniGame", build index 9), as its scene file holds it: the state, prefs and sound
// managers, the loader of the part databases, the prefab tables, the cameras, the board, Game, GameManager and its four
// UIs with the control HUDs; and the prefabs it spawns and the part databases its LoaderManager loads.
using System.Collections.Generic;
using System.Linq;
using BR;
using Bus.DAO;
using BusRush.MiniGame;
using BusRush.MiniGame.UI;
using DAO;
using Language.Components;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MiniCharacter = BusRush.MiniGame.CharacterController;
using MiniGameManager = BusRush.MiniGame.GameManager;
using MiniSoundManager = BusRush.MiniGame.SoundManager;
using SnakeCollectable = BusRush.MiniGame.CollectableType;

public static class MiniGameScene
{
    /// <summary>The control types (PrefsManager.SetControl): the index of the HUD that HUDController shows; 4 is the DPAD, as Game's tutorial reads it.</summary>
    public const int Swipe = 0, Tap = 1, Dpad = 4;

    /// <summary>Where the head starts (Game's startPosition); the body follows behind it, heading Down.</summary>
    public static readonly PositionVector Start = new PositionVector(7, 10);

    /// <summary>The obstacles Game puts on the board at each start (its m_obstacleNumber).</summary>
    public const int Obstacles = 4;

    const int UILayer = 5, BoardLayer = 9;

    /// <summary>Registers the mini game's scene and the part databases its LoaderManager loads.</summary>
    public static void Register()
    {
        RegisterPartDataBases();
        Engine.RegisterScene(Scenes.MiniGame, 9, Build);
    }

    /// <summary>The scene's objects.</summary>
    static void Build()
    {
        new GameObject("GameStateManager").AddComponent<GameStateManager>();
        var prefs = new GameObject("PrefsManager").AddComponent<PrefsManager>();
        new GameObject("LoaderManager").AddComponent<LoaderManager>();
        AddSoundManager();
        AddPrefabList();

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(7f, 20f, 7f);
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        var cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 8f;
        var fog = new GameObject("Fog");
        var cameraAnimator = camera.AddComponent<CameraAnimator>();
        Engine.SetField(cameraAnimator, "camera", cam);
        Engine.SetField(cameraAnimator, "virtualAspectRatio", 9f / 16f);
        Engine.SetField(cameraAnimator, "scaleMode", ScaleMode.ScaleAndCrop);
        Engine.SetField(cameraAnimator, "fogTransform", fog.transform);
        camera.AddComponent<CameraShaker>();

        // Far from the board, so that its rays meet only the HUD's colliders.
        var guiCamera = new GameObject("GUI Camera");
        guiCamera.transform.position = new Vector3(100f, 100f, -10f);
        var guiCam = guiCamera.AddComponent<Camera>();
        guiCam.orthographic = true;
        guiCam.orthographicSize = 5f;

        var board = new GameObject("Board") { layer = BoardLayer };
        board.transform.position = new Vector3(7f, -0.5f, 7f);
        board.AddComponent<BoxCollider>().size = new Vector3(15f, 1f, 15f);

        // GameManager before Game: it subscribes in Awake, so its UIs switch before Game starts the countdown.
        var manager = new GameObject("GameManager").AddComponent<MiniGameManager>();
        var game = new GameObject("Game").AddComponent<Game>();
        Engine.SetField(game, "startPosition", new PositionVector(Start.x, Start.y));
        Engine.SetField(game, "guidePrefab", Engine.CreatePrefab("Guide", go => go.AddComponent<SpriteRenderer>()));
        Engine.SetField(game, "speedCurve", Linear());
        Engine.SetField(game, "_animationCurve", Linear());
        var gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(Color.green, 0f), new GradientColorKey(Color.red, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        Engine.SetField(game, "guideColorGradient", gradient);
        Engine.SetField(game, "iceSpawnChance", 0.3f);
        Engine.SetField(game, "lightningSpawnChance", 0.3f);
        Engine.SetField(game, "bombSpawnChance", 0.4f);
        Engine.SetField(game, "m_obstacleNumber", Obstacles);

        var canvas = new GameObject("MiniGameCanvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        var ingame = AddIngameUI(canvas, game, guiCam);
        var gameOver = Scenes.Child(canvas, "UIGameOver");
        Screens.Button(gameOver, "BtnHome", manager.MainMenu);
        Screens.Button(gameOver, "BtnRetry", manager.RestartGame);
        var message = AddMessageWindow(canvas);
        var pause = AddPauseUI(canvas, game, prefs);
        foreach (var ui in new[] { ingame, gameOver, message, pause }) ui.SetActive(false);

        var tutorial = Scenes.Child(canvas, "DPADTutorial");
        var tutorialAnimator = tutorial.AddComponent<DPADTutorialAnimationController>();
        foreach (var arrow in new[] { "m_leftImage", "m_rightImage", "m_upImage", "m_downImage" })
            Engine.SetField(tutorialAnimator, arrow, Scenes.Child(tutorial, arrow).AddComponent<Image>());
        Engine.SetField(tutorialAnimator, "animator", tutorial.AddComponent<Animator>());
        tutorial.SetActive(false);
        Engine.SetField(game, "_tutorialAnimator", tutorialAnimator);

        Engine.SetField(manager, "m_cameraAnimator", cameraAnimator);
        Engine.SetField(manager, "m_uis", new[] { ingame, gameOver, message, pause });
    }

    /// <summary>UIs[0]: the countdown, the counters, the pause button and the control HUDs (one per control type).</summary>
    static GameObject AddIngameUI(GameObject canvas, Game game, Camera guiCamera)
    {
        var ui = Scenes.Child(canvas, "UIIngame");
        var ingame = ui.AddComponent<UIIngame>();
        Engine.SetField(ingame, "m_countDownText", Scenes.Child(ui, "CountDownText").AddComponent<Text>());
        Engine.SetField(ingame, "m_counterImage", Scenes.Child(ui, "CounterImage").AddComponent<Image>());
        Engine.SetField(ingame, "m_counterSprite", Enumerable.Range(1, 3).Select(i => Sprite.Create(new Texture2D(8, 8), new Rect(0f, 0f, 8f, 8f), Vector2.zero)).ToArray());

        Engine.SetField(Scenes.Child(ui, "Coins").AddComponent<CoinCounter>(), "m_text", Scenes.Child(ui, "CoinsText").AddComponent<Text>());
        Engine.SetField(Scenes.Child(ui, "Characters").AddComponent<CharCounter>(), "m_text", Scenes.Child(ui, "CharactersText").AddComponent<Text>());
        foreach (var type in new[] { SnakeCollectable.premiumCoin, SnakeCollectable.board, SnakeCollectable.pickupBox })
        {
            var counter = Scenes.Child(ui, "Counter" + type).AddComponent<CollectableCounter>();
            Engine.SetField(counter, "m_collectableType", type);
            Engine.SetField(counter, "m_text", Scenes.Child(counter.gameObject, "Text").AddComponent<Text>());
        }

        var hud = ui.AddComponent<HUDController>();
        var pauseButton = Scenes.Child(ui, "BtnPause").AddComponent<Button>();
        Engine.AddPersistentListener(pauseButton.onClick, game.PauseGame, true);
        Engine.SetField(hud, "buttonPause", pauseButton.gameObject);

        var swipe = Scenes.Child(ui, "HUDSwipe");
        swipe.AddComponent<SwipeV2Controller>();

        var tap = Scenes.Child(ui, "HUDTap");
        tap.layer = UILayer;
        Engine.SetField(tap.AddComponent<TapController>(), "GUICamera", guiCamera);
        foreach (var (name, x) in new[] { ("TurnLeftButton", -3f), ("TurnRightButton", 3f) })
        {
            var button = new GameObject(name) { layer = UILayer };
            button.transform.SetParent(tap.transform, false);
            button.transform.position = guiCamera.transform.position + new Vector3(x, -3f, 10f);
            button.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
        }

        // The pad: its idle image and a part for each direction, which a touch (pointer down) turns that way.
        var dpad = Scenes.Child(ui, "HUDDPad");
        var controller = dpad.AddComponent<DPADController>();
        Engine.SetField(controller, "m_inactiveGo", Scenes.Child(dpad, "m_inactiveGo"));
        foreach (var direction in new[] { "Right", "Left", "Up", "Down" })
        {
            var part = Scenes.Child(dpad, "m_" + direction.ToLower() + "Go");
            part.AddComponent<Image>();
            var press = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
            Engine.AddPersistentListener(press.callback, controller.ActionMove, direction);
            part.AddComponent<EventTrigger>().triggers.Add(press);
            Engine.SetField(controller, part.name, part);
        }

        var huds = new GameObject[5];
        huds[Swipe] = swipe;
        huds[Tap] = tap;
        huds[Dpad] = dpad;
        Engine.SetField(hud, "HUDs", huds);
        return ui;
    }

    /// <summary>UIs[2]: the tutorial's message window; a touch on it closes it.</summary>
    static GameObject AddMessageWindow(GameObject canvas)
    {
        var ui = Scenes.Child(canvas, "UIMessageWindow");
        var window = ui.AddComponent<UIMessageWindow>();
        var touch = Scenes.Child(ui, "TouchArea");
        Engine.SetField(window, "m_touchArea", touch.AddComponent<Image>());
        Engine.AddPersistentListener(touch.AddComponent<Button>().onClick, window.Close);
        var text = Scenes.Child(ui, "Text");
        text.AddComponent<TextMeshProUGUI>();
        Engine.SetField(window, "m_text", text.AddComponent<StringTMSettings>());
        return ui;
    }

    /// <summary>UIs[3]: resume, leave, restart, the sound toggles (on, as saved by default) and the control choice.</summary>
    static GameObject AddPauseUI(GameObject canvas, Game game, PrefsManager prefs)
    {
        var ui = Scenes.Child(canvas, "UIPause");
        var pause = ui.AddComponent<UIPause>();
        Engine.AddPersistentListener(Scenes.Child(ui, "BtnResume").AddComponent<Button>().onClick, game.PauseGame, false);
        Screens.Button(ui, "BtnHome", game.LeaveGame);
        Screens.Button(ui, "BtnRestart", game.RestartFromPause);
        Engine.SetField(pause, "m_sfx", Toggle(ui, "ToggleSfx", pause.OnToggleSFX));
        Engine.SetField(pause, "m_music", Toggle(ui, "ToggleMusic", pause.OnToggleMusic));
        foreach (int control in new[] { Swipe, Tap, Dpad })
            Engine.AddPersistentListener(Scenes.Child(ui, "BtnControl" + control).AddComponent<Button>().onClick, prefs.SetControl, control);
        return ui;
    }

    /// <summary>The mini game's own sound manager: its music and sound sources and its clips.</summary>
    static void AddSoundManager()
    {
        var go = new GameObject("SoundManager");
        var sound = go.AddComponent<MiniSoundManager>();
        Engine.SetField(sound, "musicSource", go.AddComponent<AudioSource>());
        Engine.SetField(sound, "sfxSource", go.AddComponent<AudioSource>());
        foreach (var (field, count) in new[] { ("_inGameMusic", 1), ("_menuMusic", 1), ("_fallingClips", 1), ("_spawningClips", 1),
            ("_hitClips", 1), ("_bombClips", 1), ("_lightningClips", 2), ("_iceClips", 1), ("_turningClips", 1), ("_UISounds", 10) })
            Engine.SetField(sound, field, Enumerable.Range(0, count).Select(i => AudioClip.Create(field + i, 44100, 1, 44100, false)).ToArray());
    }

    /// <summary>
    /// The prefab tables: three food characters, an obstacle, the moving ticket and the flying coin, the three random
    /// collectables, the power-ups by Game's index (ice, lightning, bomb) and the seven effects by Game's index.
    /// </summary>
    static void AddPrefabList()
    {
        var list = new GameObject("PrefabList").AddComponent<PrefabList>();
        Engine.SetField(list, "_characters", new[] { CharacterType.Roy, CharacterType.Darryl, CharacterType.Katie }
            .Select(t => new PrefabList.CharacterObj { character = CharacterPrefab(t), customIndex = new[] { 0 } }).ToList());
        Engine.SetField(list, "_obstacleList", Prefabs(Engine.CreatePrefab("Obstacle", go => go.AddComponent<Rigidbody>())));
        var ticket = Engine.CreatePrefab("Ticket", go =>
        {
            go.AddComponent<Follower>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<Animator>();
        });
        var coin = Engine.CreatePrefab("Coin", go => go.AddComponent<MoveAndGiveCash>());
        Engine.SetField(list, "_coins", new List<GameObject> { ticket, coin });
        Engine.SetField(list, "m_collectable", new[] { SnakeCollectable.premiumCoin, SnakeCollectable.board, SnakeCollectable.pickupBox }
            .Select(t => Engine.CreatePrefab("Collectable" + t, go => go.AddComponent<CollectableRandom>().collectableType = t)).ToList());
        Engine.SetField(list, "_consumableList", Prefabs(Engine.CreatePrefab("Ice"), Engine.CreatePrefab("Lightning"), BombPrefab()));
        Engine.SetField(list, "_effectList", Prefabs(new[] { "Explosion", "LightningStrike", "BombHit", "Snow", "Spawn", "Arrow" }
            .Select(name => Engine.CreatePrefab(name)).Append(FloatingTextPrefab()).ToArray()));
    }

    /// <summary>The bomb: its BombController (no warning sprites) and the model's Animator, whose speed the fuse sets.</summary>
    static GameObject BombPrefab() => Engine.CreatePrefab("Bomb", go =>
    {
        Engine.SetField(go.AddComponent<BombController>(), "spriteTransforms", new Transform[0]);
        var model = new GameObject("Model");
        model.transform.SetParent(go.transform, false);
        model.AddComponent<Animator>();
    });

    /// <summary>Effect 6, the floating text (Game's "$1" over a node the lightning takes): TextFadeEffect lifts and fades its text mesh.</summary>
    static GameObject FloatingTextPrefab() => Engine.CreatePrefab("FloatingText", go =>
    {
        var text = new GameObject("Text");
        text.transform.SetParent(go.transform, false);
        text.AddComponent<MeshRenderer>();
        var fade = go.AddComponent<TextFadeEffect>();
        Engine.SetField(fade, "textMeshes", new[] { text.AddComponent<TextMesh>() });
        Engine.SetField(fade, "textTransform", text.transform);
    });

    /// <summary>
    /// A mini game character: CharacterController, kinematic Rigidbody and SoundList on the root; the pivot (child 0,
    /// which Follower turns) holds the armature with its Animator and the outfit (CharacterCustomizationLite).
    /// </summary>
    static MiniCharacter CharacterPrefab(CharacterType type) => Engine.CreatePrefab(type.ToString(), go =>
    {
        var character = go.AddComponent<MiniCharacter>();
        Engine.SetField(character, "m_characterType", type);
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<SoundList>();
        var pivot = new GameObject("Pivot");
        pivot.transform.SetParent(go.transform, false);
        pivot.AddComponent<Animator>();
        var armature = pivot.AddComponent<CharacterArmature>();
        var outfit = pivot.AddComponent<CharacterCustomizationLite>();
        Engine.SetField(outfit, "m_characterArmature", armature);
        Engine.SetField(outfit, "m_characterController", character);
        var mesh = new GameObject("Body");
        mesh.transform.SetParent(pivot.transform, false);
        mesh.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
    }).GetComponent<MiniCharacter>();

    /// <summary>Resources/DAO/{Head,Chest,Leg,Boots}CustomDataBase: part 000 of each slot (no attachment model here).</summary>
    static void RegisterPartDataBases()
    {
        RegisterPartDataBase<HeadCustomDataBase>();
        RegisterPartDataBase<ChestCustomDataBase>();
        RegisterPartDataBase<LegCustomDataBase>();
        RegisterPartDataBase<BootsCustomDataBase>();
    }

    static void RegisterPartDataBase<C>() where C : PartCustomDataBase<C> =>
        Engine.RegisterResource("DAO/" + typeof(C).Name, Engine.CreateAsset<C>(db =>
        {
            var part = new PartCustomData { id = 0 };
            Engine.SetField(part, "m_clothCharacterAttachment", new Asset());
            db.data = new List<PartCustomData> { part };
        }));

    static SerializablePrefabList Prefabs(params GameObject[] prefabs) =>
        Engine.CreateAsset<SerializablePrefabList>(l => l.objectList = prefabs.ToList());

    static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

    /// <summary>A toggle, on, whose onValueChanged the inspector points at call (dynamic bool).</summary>
    static Toggle Toggle(GameObject parent, string name, UnityEngine.Events.UnityAction<bool> call)
    {
        var toggle = Scenes.Child(parent, name).AddComponent<Toggle>();
        Engine.SetField(toggle, "m_IsOn", true);
        Engine.AddPersistentListener(toggle.onValueChanged, call);
        return toggle;
    }
}
