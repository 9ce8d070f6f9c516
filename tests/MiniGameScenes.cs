// Builders for the Snake mini game (job J32): the "MiniGame" scene as its scene file holds it (state, prefs and sound
// managers, the prefab tables, the cameras, the board, Game, GameManager and its four UIs with the control HUDs), the
// prefabs it spawns and the part databases its LoaderManager loads; and a driver that plays it as a player would.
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
using UnityEngine.UI;
using MiniCharacter = BusRush.MiniGame.CharacterController;
using MiniGameManager = BusRush.MiniGame.GameManager;
using MiniSoundManager = BusRush.MiniGame.SoundManager;
using SnakeDirection = BusRush.MiniGame.Direction;
using SnakeCollectable = BusRush.MiniGame.CollectableType;
using static Screens;

public static class MiniGameScenes
{
	public const string SceneName = "MiniGame";
	public const int BuildIndex = 9;

	/// <summary>Control types (PrefsManager.SetControl): the index of the HUD that HUDController shows; 4 is the DPAD, as Game's tutorial reads it.</summary>
	public const int Swipe = 0, Tap = 1, Dpad = 4;

	/// <summary>Where the head starts: column 7 (kept free of obstacles), body behind it at y+1 and y+2, heading Down.</summary>
	public static readonly PositionVector Start = new PositionVector(7, 10);

	public const int UILayer = 5, BoardLayer = 9;

	/// <summary>
	/// Registers the scene under its name and build index (in place of the empty one the host registers). obstacles:
	/// Game's m_obstacleNumber (4 in the scene; fewer where a test steers across the board).
	/// </summary>
	public static void Register(int obstacles = 4) => Engine.RegisterScene(SceneName, BuildIndex, () => BuildMiniGameScene(obstacles));

	public static void BuildMiniGameScene(int obstacles)
	{
		RegisterPartDataBases();
		new GameObject("GameStateManager").AddComponent<GameStateManager>();
		var prefs = new GameObject("PrefsManager").AddComponent<PrefsManager>();
		new GameObject("LoaderManager").AddComponent<LoaderManager>();
		BuildSoundManager();
		BuildPrefabList();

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

		// Far from the board so its rays meet only the HUD colliders.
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
		Engine.SetField(game, "m_obstacleNumber", obstacles);

		var canvas = new GameObject("MiniGameCanvas", typeof(RectTransform));
		canvas.AddComponent<Canvas>();
		var ingame = BuildIngameUI(canvas, game, guiCam);
		var gameOver = Child(canvas, "UIGameOver");
		Button(gameOver, "BtnHome", manager.MainMenu);
		Button(gameOver, "BtnRetry", manager.RestartGame);
		var message = BuildMessageWindow(canvas);
		var pause = BuildPauseUI(canvas, game, prefs);
		foreach (var ui in new[] { ingame, gameOver, message, pause }) ui.SetActive(false);

		var tutorial = Child(canvas, "DPADTutorial");
		var tutorialAnimator = tutorial.AddComponent<DPADTutorialAnimationController>();
		foreach (var arrow in new[] { "m_leftImage", "m_rightImage", "m_upImage", "m_downImage" })
			Engine.SetField(tutorialAnimator, arrow, Child(tutorial, arrow).AddComponent<Image>());
		Engine.SetField(tutorialAnimator, "animator", tutorial.AddComponent<Animator>());
		tutorial.SetActive(false);
		Engine.SetField(game, "_tutorialAnimator", tutorialAnimator);

		Engine.SetField(manager, "m_cameraAnimator", cameraAnimator);
		Engine.SetField(manager, "m_uis", new[] { ingame, gameOver, message, pause });
	}

	/// <summary>UIs[0]: countdown, the counters, the pause button and the control HUDs (one per control type).</summary>
	static GameObject BuildIngameUI(GameObject canvas, Game game, Camera guiCamera)
	{
		var ui = Child(canvas, "UIIngame");
		var ingame = ui.AddComponent<UIIngame>();
		Engine.SetField(ingame, "m_countDownText", Child(ui, "CountDownText").AddComponent<Text>());
		Engine.SetField(ingame, "m_counterImage", Child(ui, "CounterImage").AddComponent<Image>());
		Engine.SetField(ingame, "m_counterSprite", Enumerable.Range(1, 3).Select(i => Sprite.Create(new Texture2D(8, 8), new Rect(0f, 0f, 8f, 8f), Vector2.zero)).ToArray());

		Engine.SetField(Child(ui, "Coins").AddComponent<CoinCounter>(), "m_text", Child(ui, "CoinsText").AddComponent<Text>());
		Engine.SetField(Child(ui, "Characters").AddComponent<CharCounter>(), "m_text", Child(ui, "CharactersText").AddComponent<Text>());
		foreach (var type in new[] { SnakeCollectable.premiumCoin, SnakeCollectable.board, SnakeCollectable.pickupBox })
		{
			var counter = Child(ui, "Counter" + type).AddComponent<CollectableCounter>();
			Engine.SetField(counter, "m_collectableType", type);
			Engine.SetField(counter, "m_text", Child(counter.gameObject, "Text").AddComponent<Text>());
		}

		var hud = ui.AddComponent<HUDController>();
		var pauseButton = Child(ui, "BtnPause").AddComponent<Button>();
		pauseButton.onClick.AddListener(() => game.PauseGame(true));
		Engine.SetField(hud, "buttonPause", pauseButton.gameObject);

		var swipe = Child(ui, "HUDSwipe");
		swipe.AddComponent<SwipeV2Controller>();

		var tap = Child(ui, "HUDTap");
		tap.layer = UILayer;
		Engine.SetField(tap.AddComponent<TapController>(), "GUICamera", guiCamera);
		foreach (var (name, x) in new[] { ("TurnLeftButton", -3f), ("TurnRightButton", 3f) })
		{
			var button = new GameObject(name) { layer = UILayer };
			button.transform.SetParent(tap.transform, false);
			button.transform.position = guiCamera.transform.position + new Vector3(x, -3f, 10f);
			button.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
		}

		var dpad = Child(ui, "HUDDPad");
		var controller = dpad.AddComponent<DPADController>();
		foreach (var part in new[] { "m_inactiveGo", "m_rightGo", "m_leftGo", "m_upGo", "m_downGo" })
			Engine.SetField(controller, part, Child(dpad, part));

		var huds = new GameObject[5];
		huds[Swipe] = swipe;
		huds[Tap] = tap;
		huds[Dpad] = dpad;
		Engine.SetField(hud, "HUDs", huds);
		return ui;
	}

	/// <summary>UIs[2]: the tutorial's message window; a touch on it closes it.</summary>
	static GameObject BuildMessageWindow(GameObject canvas)
	{
		var ui = Child(canvas, "UIMessageWindow");
		var window = ui.AddComponent<UIMessageWindow>();
		var touch = Child(ui, "TouchArea");
		Engine.SetField(window, "m_touchArea", touch.AddComponent<Image>());
		Engine.AddPersistentListener(touch.AddComponent<Button>().onClick, window.Close);
		var text = Child(ui, "Text");
		text.AddComponent<TextMeshProUGUI>();
		Engine.SetField(window, "m_text", text.AddComponent<StringTMSettings>());
		return ui;
	}

	/// <summary>UIs[3]: resume, leave, restart, the sound toggles (on, as saved by default) and the control choice.</summary>
	static GameObject BuildPauseUI(GameObject canvas, Game game, PrefsManager prefs)
	{
		var ui = Child(canvas, "UIPause");
		var pause = ui.AddComponent<UIPause>();
		Child(ui, "BtnResume").AddComponent<Button>().onClick.AddListener(() => game.PauseGame(false));
		Button(ui, "BtnHome", game.LeaveGame);
		Button(ui, "BtnRestart", game.RestartFromPause);
		Engine.SetField(pause, "m_sfx", Toggle(ui, "ToggleSfx", pause.OnToggleSFX));
		Engine.SetField(pause, "m_music", Toggle(ui, "ToggleMusic", pause.OnToggleMusic));
		foreach (int control in new[] { Swipe, Tap, Dpad })
			Child(ui, "BtnControl" + control).AddComponent<Button>().onClick.AddListener(() => prefs.SetControl(control));
		return ui;
	}

	static void BuildSoundManager()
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
	/// collectables and seven effects.
	/// </summary>
	static void BuildPrefabList()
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
		// No power-ups (ice, lightning, bomb): they fall at random cells, and no job item covers them.
		Engine.SetField(list, "_consumableList", Prefabs());
		Engine.SetField(list, "_effectList", Prefabs(Enumerable.Range(0, 7).Select(i => Engine.CreatePrefab("Effect" + i)).ToArray()));
	}

	/// <summary>
	/// A mini game character: CharacterController, kinematic Rigidbody and SoundList on the root; the pivot (child 0,
	/// which Follower turns) holds the armature with its Animator and the outfit (CharacterCustomizationLite).
	/// </summary>
	public static MiniCharacter CharacterPrefab(CharacterType type) => Engine.CreatePrefab(type.ToString(), go =>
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
		mesh.AddComponent<MeshRenderer>();
	}).GetComponent<MiniCharacter>();

	/// <summary>Resources/DAO/{Head,Chest,Leg,Boots}CustomDataBase: part 000 of each slot (no attachment model here).</summary>
	public static void RegisterPartDataBases()
	{
		Register<HeadCustomDataBase>();
		Register<ChestCustomDataBase>();
		Register<LegCustomDataBase>();
		Register<BootsCustomDataBase>();
	}

	static void Register<C>() where C : PartCustomDataBase<C>
	{
		if (Resources.Load<C>("DAO/" + typeof(C).Name) != null) return;
		Engine.RegisterResource("DAO/" + typeof(C).Name, Engine.CreateAsset<C>(db =>
		{
			var part = new PartCustomData { id = 0 };
			Engine.SetField(part, "m_clothCharacterAttachment", new Asset());
			db.data = new List<PartCustomData> { part };
		}));
	}

	static SerializablePrefabList Prefabs(params GameObject[] prefabs) =>
		Engine.CreateAsset<SerializablePrefabList>(l => l.objectList = prefabs.ToList());

	static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

	/// <summary>A button whose onClick the inspector points at call.</summary>
	static Button Button(GameObject parent, string name, UnityEngine.Events.UnityAction call)
	{
		var button = Child(parent, name).AddComponent<Button>();
		Engine.AddPersistentListener(button.onClick, call);
		return button;
	}

	/// <summary>A toggle, on, whose onValueChanged the inspector points at call (dynamic bool).</summary>
	static Toggle Toggle(GameObject parent, string name, UnityEngine.Events.UnityAction<bool> call)
	{
		var toggle = Child(parent, name).AddComponent<Toggle>();
		Engine.SetField(toggle, "m_IsOn", true);
		Engine.AddPersistentListener(toggle.onValueChanged, call);
		return toggle;
	}
}

/// <summary>
/// Plays the mini game as a player would: the input of each control (DPAD keys, swipes, taps on the turn buttons) and a
/// greedy steering of the head onto a cell. Reads only what is on the board (objects and the snake's cells).
/// </summary>
public static class SnakeDriver
{
	public static Game RunningGame => Object.FindObjectOfType<Game>();

	/// <summary>A scene object under the mini game's canvas by path, e.g. "UIPause/BtnHome" (inactive ones too).</summary>
	public static GameObject Ui(string path) => GameObject.Find("MiniGameCanvas").transform.Find(path).gameObject;

	public static void Click(string path) => Ui(path).GetComponent<Button>().onClick.Invoke();

	public static (int x, int y) Head => (RunningGame.snake.position.x, RunningGame.snake.position.y);

	public static (int x, int y) Cell(GameObject go) => (Mathf.RoundToInt(go.transform.position.x), Mathf.RoundToInt(go.transform.position.z));

	/// <summary>The character waiting on the board to be eaten (none while the next one is held back).</summary>
	public static GameObject Food() => Object.FindObjectsOfType<MiniCharacter>().Select(c => c.gameObject)
		.FirstOrDefault(go => !RunningGame.snake.GetNodes().Any(n => n.gameObject == go));

	public static CollectableRandom Collectable() => Object.FindObjectOfType<CollectableRandom>();

	/// <summary>DPAD: the keyboard keys it reads (W up, S down, D right, A left).</summary>
	public static void Dpad(SnakeDirection direction)
	{
		var key = direction == SnakeDirection.Up ? KeyCode.W : direction == SnakeDirection.Down ? KeyCode.S : direction == SnakeDirection.Right ? KeyCode.D : KeyCode.A;
		Engine.PressKey(key);
		Engine.Frame();
		Engine.ReleaseKey(key);
	}

	/// <summary>Swipe: a finger put down mid-screen, moved 200 px that way (screen up is the board's Up) and lifted.</summary>
	public static void Swipe(SnakeDirection direction)
	{
		var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
		var end = start + 200f * (direction == SnakeDirection.Up ? Vector2.up : direction == SnakeDirection.Down ? Vector2.down
			: direction == SnakeDirection.Right ? Vector2.right : Vector2.left);
		foreach (var (position, phase) in new[] { (start, TouchPhase.Began), (end, TouchPhase.Moved), (end, TouchPhase.Ended) })
		{
			Engine.SetMousePosition(position);
			Engine.SetTouches(new Touch { position = position, phase = phase });
			Engine.Frame();
		}
	}

	/// <summary>Tap: a touch on the turn button (TurnLeft / TurnRight), where the GUI camera shows it.</summary>
	public static void Tap(SnakeDirection turn)
	{
		var button = GameObject.Find(turn == SnakeDirection.TurnLeft ? "TurnLeftButton" : "TurnRightButton");
		var position = GameObject.Find("GUI Camera").GetComponent<Camera>().WorldToScreenPoint(button.transform.position);
		Engine.SetTouches(new Touch { position = position, phase = TouchPhase.Began });
		Engine.Frame();
	}

	/// <summary>
	/// Steers the head onto the target cell with press, one turn per step: straight on while it brings the head closer,
	/// else a turn toward the target (a target behind is reached by a turn toward the board's centre first).
	/// True once the head is there (or the target went as the head got there); false once the run is no longer in play,
	/// or after maxSeconds.
	/// </summary>
	public static bool SteerTo(System.Func<GameObject> target, System.Action<SnakeDirection> press, float maxSeconds = 20f)
	{
		var game = RunningGame;
		(int x, int y)? cell = null;
		for (int frame = 0; frame < maxSeconds * 60; frame++)
		{
			if (GameStateManager.instance.state != BusRush.MiniGame.GameState.InGame) return false;
			var go = target();
			var (hx, hy) = Head;
			if (go == null) return cell == (hx, hy);
			var (x, y) = (cell = Cell(go)).Value;
			if (hx == x && hy == y) return true;
			var current = game.nextDirection;
			if (current == game.currentDirection)
			{
				var wanted = Wanted(current, x - hx, y - hy, hx, hy);
				if (wanted != current) press(wanted);
			}
			Engine.Frame();
		}
		return false;
	}

	static SnakeDirection Wanted(SnakeDirection current, int dx, int dy, int hx, int hy)
	{
		var alongX = dx > 0 ? SnakeDirection.Right : dx < 0 ? SnakeDirection.Left : SnakeDirection.None;
		var alongY = dy > 0 ? SnakeDirection.Up : dy < 0 ? SnakeDirection.Down : SnakeDirection.None;
		bool horizontal = current == SnakeDirection.Left || current == SnakeDirection.Right;
		var (straight, side) = horizontal ? (alongX, alongY) : (alongY, alongX);
		if (straight == current) return current;
		if (side != SnakeDirection.None) return side;
		// The target is straight behind: turn aside toward the centre first.
		return horizontal ? (hy < 7 ? SnakeDirection.Up : SnakeDirection.Down) : (hx < 7 ? SnakeDirection.Right : SnakeDirection.Left);
	}
}

