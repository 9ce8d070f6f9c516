// Builders for the gameplay tests (J4–J14): the managers a game scene finds (boot objects, store, sound, sets, the
// GUIManager with the screens of a run), the game scene of a mode (rules + GameStarter, PathController, PrefabManager,
// ReadControls, CoinSpawnerManager, LeaderboardManager) and the prefabs and resources the engine would load for it
// (character, street, spawn scripts, obstacles, collectables, effects, levels, screens).
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeTix;
using BR;
using BR.Attachment;
using BR.Store;
using BR.UI;
using Bus.DAO;
using DAO;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Screens;

public static class GameplayScenes
{
	public const int CharacterLayer = 8, FloorLayer = 9, ObstacleLayer = 10, UI3DLayer = 11;
	public const float StreetLength = 120f, LaneDistance = 3f, BaseSpeed = 10f;

	/// <summary>
	/// What lives before a game scene loads: the boot objects and Main's managers (host/: ads, remote config, GameManager
	/// with the mode scenes; store, sound, sets, push popups), the GUIManager with the screens of a run. Runs a frame so
	/// their Start runs.
	/// </summary>
	public static void BuildManagers(params string[] levelsMap)
	{
		Program.DefineLayers();
		Engine.Build(Program.AddBootObjects);
		// As the boot does, Main comes once both remote configs are fetched.
		Engine.RunUntil(() => BxRemoteConfig.instance.Fetched && FirebaseRemoteConfigManager.Instance.Fetched, 5f);
		Engine.Build(() => Scenes.BuildManagers(GameplayScreens.CreateDataBase(levelsMap)));
		Engine.Frame();
	}

	// ------------------------------------------------------------------ the game scene

	/// <summary>The endless game scene (build index 5), as its scene file holds it; GameStarter starts the run on its Start.</summary>
	public static EndlessGameRules BuildEndlessScene() => Engine.Build(CreateEndlessScene);

	/// <summary>The objects of the endless scene (also its builder when a screen loads the scene by name).</summary>
	public static EndlessGameRules CreateEndlessScene() => CreateEndlessScene(false);

	/// <param name="skatePark">With the skate park bonus: its cutscene, the camera rig and skybox it drives, its board.</param>
	public static EndlessGameRules CreateEndlessScene(bool skatePark)
	{
		RegisterEffects();
		var prefabs = BuildGameSceneCommon();
		var rules = new GameObject("GameRules");
		var endless = rules.AddComponent<EndlessGameRules>();
		SetRulesFields(endless, prefabs, EndlessSpawnerPrefab());
		rules.AddComponent<GameStarter>();
		new GameObject("ReadControls").AddComponent<ReadControls>();
		if (skatePark) AddSkateParkObjects(prefabs);
		return endless;
	}

	/// <summary>
	/// What a scene with the skate park bonus holds for it: the camera rig (CameraController with its five configurations,
	/// the main camera, the shake manager), the skybox controller with its default and skate park sets, the bonus cutscene
	/// (a PlayableDirector beside the end camera it moves) and the skate board in the boards database.
	/// </summary>
	static void AddSkateParkObjects(PrefabManager prefabs)
	{
		RenderSettings.skybox = new Material(Shader.Find("Skybox/Custom"));
		var rig = new GameObject("CameraRig");
		rig.AddComponent<CameraShakeManager>();
		var mainCamera = Child(rig, "Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		var cameraController = rig.AddComponent<CameraController>();
		Engine.SetField(cameraController, "m_floorLayers", (LayerMask)(1 << FloorLayer));
		Engine.SetField(cameraController, "m_cameraConfigurations", Enumerable.Range(0, 5).Select(i => new CameraConfiguration
		{
			m_targetOffset = new Vector3(0f, 3f, i == 4 ? -12f : -5f), m_targetFoV = 60f, m_sideThreshold = 1f,
			m_ceilThreshold = 4f,
		}).ToArray());

		var skybox = new GameObject("Skybox").AddComponent<SkyboxLightingController>();
		Engine.SetField(skybox, "m_SkyboxCustomSet", Enumerable.Range(0, 2).Select(i =>
		{
			var set = new SkyboxLightingController.SkyboxCustomSet();
			set.lightingConfigurations = new[] { new LightingConfiguration { m_transitionDuration = 0.5f, m_fogColor = Color.gray } };
			return set;
		}).ToArray());

		var cutscene = new GameObject("SkateParkCutscene");
		var director = Child(cutscene, "Director").AddComponent<UnityEngine.Playables.PlayableDirector>();
		director.playOnAwake = false;
		director.extrapolationMode = UnityEngine.Playables.DirectorWrapMode.None;
		// The cutscene: one camera shot (5 s).
		director.playableAsset = Engine.CreateAsset<UnityEngine.Timeline.TimelineAsset>(t =>
			t.CreateTrack<Cinemachine.Timeline.CinemachineTrack>(null, "Cameras").CreateClip<Cinemachine.Timeline.CinemachineShot>());
		Child(cutscene, "CM vcam PositionFinalCamera");

		foreach (var name in new[] { "SkateBoardChispas", "TrailSkateBoard" })
			Engine.RegisterResource("ParticlesSystem/" + name, Engine.CreatePrefab(name, go => go.AddComponent<ParticleSystem>()));
	}

	/// <summary>
	/// The skate park bonus: its setting (rules, bonus spawner with one spawn list and the tutorial's, speed curve, skate animator and sound
	/// databases) and the spring on the street that sends the runner there. The stage's street ends in the finish line,
	/// whose chest holds the coins given.
	/// </summary>
	public static BonusStateSpring SkateParkSpringPrefab(int chestCoins)
	{
		var stageStreet = StreetPrefab("SkateParkStreet");
		var finish = Engine.CreatePrefab("FinishLine", go =>
		{
			go.AddComponent<ObstacleModule>();
			var line = Child(go, "Line");
			Engine.SetField(line.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(0f, 0f, 80f));
			var trigger = line.AddComponent<BoxCollider>();
			trigger.isTrigger = true;
			trigger.size = new Vector3(LaneDistance * 3, 4f, 2f);
			var finishLine = line.AddComponent<SkateparkFinishLine>();
			var box = Child(line, "BonusBox");
			box.AddComponent<Animator>();
			Engine.SetField(finishLine, "m_bonusBox", box);
			Engine.SetField(finishLine, "m_prizesData", new List<PrizesChances>
			{
				new PrizesChances { m_percentage = 1f, m_prizes = new List<BoxPrizes> { new BoxPrizes { m_type = PrizeType.VirtualCoin, m_amount = chestCoins } } },
			});
			var prize = Child(box, "Prize");
			Engine.SetField(finishLine, "m_objectPrizes", new List<GUIPrizeObjects>
			{
				new GUIPrizeObjects { elemSprite = prize.AddComponent<SpriteRenderer>(), elemText = Child(prize, "Amount").AddComponent<TextMesh>() },
			});
			Engine.SetField(finishLine, "m_openBoxAnim", "OpenBox");
			Engine.SetField(finishLine, "m_fadeInAnim", "FadeIn");
			Engine.SetField(finishLine, "m_idleAnim", "Idle");
		}).GetComponent<ObstacleModule>();
		var spawnList = Engine.CreatePrefab("SkateParkList", go =>
		{
			var list = go.AddComponent<BonusSpawnList>();
			Engine.SetField(list, "m_streets", new List<StreetController> { stageStreet });
			Engine.SetField(list, "m_obstacles", new List<ObstacleModule> { finish });
		}).GetComponent<BonusSpawnList>();
		var setting = Engine.CreatePrefab("SkateParkBonus", go =>
		{
			var bonus = go.AddComponent<SkateParkBonusSetting>();
			Engine.SetField(bonus, "m_Spawner", Engine.CreatePrefab("BonusSpawner", s =>
			{
				var spawner = s.AddComponent<BonusSpawner>();
				Engine.SetField(spawner, "m_spawnLists", new List<BonusSpawnList> { spawnList });
				Engine.SetField(spawner, "m_TutorialSpawnScript", Engine.CreatePrefab("SkateParkTutorialList", t =>
				{
					var list = t.AddComponent<BonusSpawnList>();
					Engine.SetField(list, "m_streets", new List<StreetController> { stageStreet });
					Engine.SetField(list, "m_obstacles", new List<ObstacleModule> { SkateParkTutorialPoints(), finish });
				}).GetComponent<BonusSpawnList>());
			}).GetComponent<BonusSpawner>());
			Engine.SetField(bonus, "m_BonusRules", Engine.CreatePrefab("SkateParkRules", r => r.AddComponent<SkateParkBonusRules>()).GetComponent<SkateParkBonusRules>());
			bonus.m_speedCurve = new AnimationCurve(new Keyframe(0f, 12f), new Keyframe(1000f, 12f));
			Engine.SetField(bonus, "m_PlayerAnimator", new RuntimeAnimatorController { name = "SkateParkAnimator" });
			Engine.SetField(bonus, "m_PlayerSoundDataBase", Engine.CreateAsset<SoundDataBase>(db => db.data = new List<SoundData>()));
			Engine.SetField(bonus, "m_MusicDataBase", Engine.CreateAsset<SoundDataBase>(db => db.data = new List<SoundData>()));
		}).GetComponent<SkateParkBonusSetting>();
		return Engine.CreatePrefab("BonusSpring", go =>
		{
			go.AddComponent<BoxCollider>().isTrigger = true;
			Engine.SetField(go.AddComponent<BonusStateSpring>(), "m_BonusSetting", setting);
		}).GetComponent<BonusStateSpring>();
	}

	/// <summary>The skate park tutorial's street: a point every 8 m for each step, JumpStep1 to Completed.</summary>
	static ObstacleModule SkateParkTutorialPoints() => Engine.CreatePrefab("TutorialPoints", go =>
	{
		go.AddComponent<ObstacleModule>();
		for (var phase = SkateParkTutorialPhase.JumpStep1; phase <= SkateParkTutorialPhase.Completed; phase++)
		{
			var point = Child(go, phase.ToString());
			Engine.SetField(point.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(0f, 0f, 8f * ((int)phase + 1)));
			Engine.SetField(point.AddComponent<SkateParkTutorialPoint>(), "m_TutorialPhase", phase);
		}
	}).GetComponent<ObstacleModule>();

	/// <summary>The objects of the missions scene (its builder when a screen loads it): MissionGameRules load the level chosen.</summary>
	public static MissionGameRules CreateMissionsScene()
	{
		RegisterEffects();
		var prefabs = BuildGameSceneCommon();
		var rules = new GameObject("GameRules");
		var missions = rules.AddComponent<MissionGameRules>();
		SetRulesFields(missions, prefabs, EndlessSpawnerPrefab());
		rules.AddComponent<GameStarter>();
		new GameObject("ReadControls").AddComponent<ReadControls>();
		return missions;
	}

	/// <summary>
	/// The level prefabs (Resources "Levels/&lt;id&gt;"): level n is "level&lt;n&gt;", an objective of collecting coins
	/// (an ObjectiveCounter that the coin event feeds through its MessageSubscriber), stars at 1, 2 and 3 coins.
	/// </summary>
	public static void RegisterLevels(int count)
	{
		var coins = Engine.CreatePrefab("CollectCoins", go =>
		{
			var counter = go.AddComponent<ObjectiveCounter>();
			Engine.SetField(counter, "m_description", "levelobjective_coins_lbl");
			var subscriber = go.AddComponent<MessageSubscriber>();
			Engine.SetField(subscriber, "m_targetComponent", counter);
			Engine.SetField(subscriber, "m_targetGameObject", go);
			Engine.SetField(subscriber, "m_methodToCallName", "AddOne");
			Engine.SetField(subscriber, "m_paramTypes", new[] { typeof(Collectable).ToString() });
			subscriber.m_eventId = (uint)BusEvent.CollectableEvents.Coin;
		}).GetComponent<ObjectiveCounter>();
		for (int n = 1; n <= count; n++)
		{
			int number = n;
			Engine.RegisterResource("Levels/level" + n, Engine.CreatePrefab("level" + n, go =>
			{
				var level = go.AddComponent<Level>();
				Engine.SetField(level, "m_levelNumber", number);
				Engine.SetField(level, "m_levelId", "level" + number);
				Engine.SetField(level, "m_levelName", "Level " + number);
				Engine.SetField(level, "m_firstStarQuantity", 1);
				Engine.SetField(level, "m_secondStarQuantity", 2);
				Engine.SetField(level, "m_thirdStarQuantity", 3);
				Engine.SetField(level, "m_objectiveCounter", coins);
			}));
		}
	}

	/// <summary>A bus station prefab (Resources "BusStations/&lt;id&gt;") whose one prize is coins.</summary>
	public static void RegisterBusStation(string id, int coins)
	{
		var prize = Engine.CreatePrefab("PrizeCoins", go =>
		{
			var busPrize = go.AddComponent<BusPrize>();
			Engine.SetField(busPrize, "m_storeId", CurrencyType.virtualCoin.ToString());
			Engine.SetField(busPrize, "m_quantity", coins);
			Engine.SetField(busPrize, "m_description", "busstation_prize_coins_lbl");
			Engine.SetField(busPrize, "m_scaleLocal", Vector3.one);
			Engine.SetField(busPrize, "m_gObject", Engine.CreatePrefab("CoinsModel"));
		});
		Engine.RegisterResource("BusStations/" + id, Engine.CreatePrefab(id, go =>
		{
			var station = go.AddComponent<BusStation>();
			Engine.SetField(station, "m_busStationId", id);
			Engine.SetField(station, "m_busStationNumber", 1);
			Engine.SetField(station, "m_busStationName", "busstation_" + id + "_lbl");
			var prizes = new RandomGameObjectGetter();
			var element = new RandomGameObjectGetter.GameObjectChanceElement();
			Engine.SetField(element, "m_gameObject", prize);
			Engine.SetField(element, "m_chance", 1f);
			Engine.SetField(prizes, "m_elements", new List<RandomGameObjectGetter.GameObjectChanceElement> { element });
			Engine.SetField(prizes, "m_globalChance", 1f);
			Engine.SetField(station, "m_prizes", prizes);
		}));
	}

	/// <summary>
	/// A player going into the missions: the managers, the level prefabs, the scenes that the screens load ("Missions",
	/// "Home") and the levels map that the main menu's missions button opens.
	/// </summary>
	public static void OpenLevelsMenu(params string[] map)
	{
		FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)TutorialPhase.Completed);
		FilePlayerPrefs.SetString("next_daily_gift_datetime", DateTime.Now.Ticks.ToString());
		BuildManagers(map);
		RegisterLevels(map.Count(e => e.StartsWith("level")));
		Engine.RegisterScene("Home", 4, () => CreatePrefabManager());
		Engine.RegisterScene("Missions", 6, () => CreateMissionsScene());
		Engine.LoadSceneNow("Home");
		GUIManager.instance.ReplaceUI(ConstGUI.levelsMenu);
	}

	static PrefabManager BuildGameSceneCommon()
	{
		new GameObject("PathController").AddComponent<PathController>();
		var prefabs = CreatePrefabManager();
		var coins = new GameObject("CoinSpawnerManager").AddComponent<CoinSpawnerManager>();
		Engine.SetField(coins, "coinPrefab", CoinPrefab(false));
		Engine.SetField(coins, "premiumCoinPrefab", CoinPrefab(true));
		new GameObject("LeaderboardManager").AddComponent<LeaderboardManager>();
		new GameObject("GlobalPool").AddComponent<GlobalPool>();
		return prefabs;
	}

	/// <summary>The prefab catalogue of a scene (the menu scene holds one too, for the characters it shows).</summary>
	public static PrefabManager CreatePrefabManager()
	{
		var prefabs = Scenes.AddPrefabManager(new GameObject("PrefabManager"));
		Engine.SetField(prefabs, "m_serializedStreets", new List<StreetController>());
		Engine.SetField(prefabs, "m_selializedPowerUp", new List<PowerUp>());
		return prefabs;
	}

	static T Data<T>(int id, string field, string path, UnityEngine.Object asset) where T : AData, new()
	{
		Engine.RegisterResource(path, asset);
		var data = new T { id = id };
		Engine.SetField(data, field, new Asset(path));
		return data;
	}

	/// <summary>The rules' inspector values: speeds, power-up base times and their per-level times, boards.</summary>
	static void SetRulesFields(OfflineGameRules rules, PrefabManager prefabs, Spawner spawner)
	{
		Engine.SetField(rules, "m_prefabList", prefabs);
		Engine.SetField(rules, "m_baseSpeed", BaseSpeed);
		Engine.SetField(rules, "m_baseJumpSpeed", 12f);
		Engine.SetField(rules, "m_SpawnerPrefab", spawner);
		Engine.SetField(rules, "m_characterSpeedCurve", SpeedCurve());
		foreach (var (field, value) in PowerUpTimes) Engine.SetField(rules, field, value);
		Engine.SetField(rules, "m_jetpackUpSpeed", 10f);
		Engine.SetField(rules, "m_jetpackVelocityMultiplier", 1.5f);
		Engine.SetField(rules, "m_jetpackHeight", 5f);
		Engine.SetField(rules, "m_magnetRadius", 6f);
		Engine.SetField(rules, "m_bootsJumpForce", 18f);
		Engine.SetField(rules, "m_boardDestroyRadius", 5f);
		Engine.SetField(rules, "m_projectileTime", 3f);
	}

	/// <summary>The runner's speed by distance (the rules' inspector curve): 10 at the start, 20 at 10 km.</summary>
	public static AnimationCurve SpeedCurve() => new AnimationCurve(new Keyframe(0f, BaseSpeed), new Keyframe(10000f, BaseSpeed * 2));

	/// <summary>Base and per-level times of the power-ups (the rules' inspector values).</summary>
	public static readonly (string field, float value)[] PowerUpTimes =
	{
		("m_jetpackBaseTime", 6f), ("m_jetpackTimePerLevel", 1f),
		("m_magnetDuration", 8f), ("m_magnetTimePerLevel", 2f),
		("m_coinMultiplierTime", 9f), ("m_coinMultiplierTimePerLevel", 1.5f),
		("m_bootsDuration", 7f), ("m_bootsTimePerLevel", 0.5f),
		("m_boardTime", 10f), ("m_boardTimePerLevel", 2f),
		("m_SuperboardTime", 12f), ("m_SuperboardTimePerLevel", 3f),
	};

	// ------------------------------------------------------------------ prefabs

	/// <summary>
	/// The character prefab: rigidbody on the root (the motor's pivot), the kinematic motor with its capsule on a child
	/// (both tagged "Player"), the armature (animator with its parameter names, customization) and the set customization.
	/// </summary>
	/// <summary>A straight street: its curve along +z, a floor collider the width of the three lanes.</summary>
	public static StreetController StreetPrefab(string id = "Street") => Engine.CreatePrefab(id, go =>
	{
		var street = go.AddComponent<StreetController>();
		Engine.SetField(street, "m_streetId", id);
		Engine.SetField(street, "m_streetLength", StreetLength);
		Engine.SetField(street, "m_laneDistance", LaneDistance);
		var curve = go.AddComponent<BezierCurve>();
		curve.points = new[] { Vector3.zero, new Vector3(0, 0, StreetLength / 3), new Vector3(0, 0, StreetLength * 2 / 3), new Vector3(0, 0, StreetLength) };
		Engine.SetField(street, "m_pathCurve", curve);
		var floor = Child(go, "Floor");
		floor.layer = FloorLayer;
		var box = floor.AddComponent<BoxCollider>();
		box.size = new Vector3(LaneDistance * 3, 1f, StreetLength);
		box.center = new Vector3(0, -0.5f, StreetLength / 2);
	}).GetComponent<StreetController>();

	/// <summary>An obstacle module with one obstacle (a box on the obstacle layer) at the lane and distance given, and a line of coins before it.</summary>
	public static ObstacleModule ObstacleModulePrefab(string id, int lane, float distance, int coins = 0) => Engine.CreatePrefab(id, go =>
	{
		var module = go.AddComponent<ObstacleModule>();
		Engine.SetField(module, "m_obstacleModuleId", id);
		var obstacle = Child(go, "Barrier");
		obstacle.layer = ObstacleLayer;
		var controller = obstacle.AddComponent<ObstacleController>();
		Engine.SetField(controller, "m_modulePosition", new Vector3(lane * LaneDistance, 0f, distance));
		var box = obstacle.AddComponent<BoxCollider>();
		box.size = new Vector3(2f, 2f, 1f);
		box.center = Vector3.up;
		if (coins > 0)
		{
			// A line of coins in the same lane, ending 10 m before the obstacle, one every 2 m.
			var line = Child(go, "Coins");
			Engine.SetField(line.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(lane * LaneDistance, 0f, distance - 10f - coins * 2f));
			var spawner = line.AddComponent<CoinSpawnerFlat>();
			Engine.SetField(spawner, "m_spawnOnStart", true);
			Engine.SetField(spawner, "m_pathPositions", new List<CoinPathNode> { new CoinPathNode { distance = coins * 2f, lanePos = 0f, startHeight = 1f, endHeight = 1f } });
		}
	}).GetComponent<ObstacleModule>();

	/// <summary>A spawn script (Resources "SpawnScripts/…") laying the streets and obstacle modules given, in order.</summary>
	public static SpawnScript SpawnScriptPrefab(string name, StreetController[] streets, ObstacleModule[] obstacles, bool inOrder = true)
		=> Engine.CreatePrefab(name, go =>
		{
			var script = go.AddComponent<SpawnScript>();
			Engine.SetField(script, "m_streets", streets.Select(s => new SpawnScript.StreetEntry { street = s }).ToList());
			Engine.SetField(script, "m_obstacles", obstacles.Select(o => new SpawnScript.ObstacleEntry { obstacle = o }).ToList());
			Engine.SetField(script, "m_inOrder", inOrder);
		}).GetComponent<SpawnScript>();

	/// <summary>
	/// The endless spawner prefab; the default spawn script ("SpawnScripts/Default/Barriers": an obstacle 40 m into
	/// every street, in the centre lane, after five coins) is registered where the spawner loads it, the tutorial one is its field.
	/// </summary>
	public static EndlessSpawner EndlessSpawnerPrefab()
	{
		var street = StreetPrefab();
		var barrier = ObstacleModulePrefab("Barrier", 0, 40f, 5);
		Engine.RegisterResource("SpawnScripts/Default/Barriers", SpawnScriptPrefab("Barriers", new[] { street }, new[] { barrier }));
		var tutorial = SpawnScriptPrefab("Tutorial", new[] { street }, new ObstacleModule[0]);
		return Engine.CreatePrefab("EndlessSpawner", go =>
		{
			var spawner = go.AddComponent<EndlessSpawner>();
			Engine.SetField(spawner, "m_tutorialSpawnScript", tutorial);
		}).GetComponent<EndlessSpawner>();
	}

	/// <summary>A balance section of a street: its trigger (BalanceStart) and the balance input it hands the runner.</summary>
	public static BalanceStart BalanceSectionPrefab() => Engine.CreatePrefab("BalanceSection", go =>
	{
		var box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(LaneDistance, 2f, 30f);
		go.AddComponent<BalanceStart>().balanceInput = Engine.CreatePrefab("BalanceInput", i => i.AddComponent<CharacterBalanceInput>());
	}).GetComponent<BalanceStart>();

	/// <summary>A pooled coin (trigger collider, renderer, animator).</summary>
	public static GameObject CoinPrefab(bool premium) => Engine.CreatePrefab(premium ? "PremiumCoin" : "Coin", go =>
	{
		var collider = go.AddComponent<SphereCollider>();
		collider.isTrigger = true;
		var collectable = go.AddComponent<Collectable>();
		collectable.collectableEventId = BusEvent.CollectableEvents.Coin;
		var coin = go.AddComponent<Coin>();
		go.tag = "Coin";
		Engine.SetField(coin, "m_isPremium", premium);
		Engine.SetField(coin, "m_renderers", new Renderer[] { go.AddComponent<MeshRenderer>() });
		Engine.SetField(coin, "m_collider", collider);
		Engine.SetField(coin, "m_animator", go.AddComponent<Animator>());
		go.AddComponent<PoolObject>();
	});

	/// <summary>
	/// A power-up pickup (trigger collider, the collectable that broadcasts its event): jetpack, magnet and boots carry
	/// the attachment the character wears; the coin multiplier carries its factor (2).
	/// </summary>
	public static Collectable PowerUpPrefab(CollectableType type) => Engine.CreatePrefab(type.ToString(), go =>
	{
		go.AddComponent<SphereCollider>().isTrigger = true;
		Collectable collectable;
		if (type == CollectableType.CoinMultiplier)
		{
			collectable = go.AddComponent<Collectable>();
			go.AddComponent<CoinMultiplier>();
		}
		else
		{
			var attachable = go.AddComponent<AttachableCollectable>();
			var provider = go.AddComponent<SimpleAttachmentPrefabProvider>();
			Engine.SetField(provider, "m_prefab", Engine.CreatePrefab(type + "Attachment", a => a.AddComponent<CharacterAttachment>()).GetComponent<CharacterAttachment>());
			attachable.attachmentPrefabProvider = provider;
			collectable = attachable;
		}
		collectable.collectableEventId = EventOf(type);
	}).GetComponent<Collectable>();

	static ID EventOf(CollectableType type)
	{
		switch (type)
		{
			case CollectableType.Jetpack: return BusEvent.CollectableEvents.Jetpack;
			case CollectableType.Magnet: return BusEvent.CollectableEvents.Magnet;
			case CollectableType.Boots: return BusEvent.CollectableEvents.Boots;
			case CollectableType.CoinMultiplier: return BusEvent.CollectableEvents.CoinMultiplier;
			default: throw new ArgumentException(type.ToString());
		}
	}

	/// <summary>The effect prefabs the run loads from Resources ("Effects/…").</summary>
	public static void RegisterEffects()
	{
		foreach (var name in new[] { "CoinGrabGlow", "CoinGrabSparkles", "PowerGetRubi" })
			Engine.RegisterResource("Effects/" + name, Engine.CreatePrefab(name, go => go.AddComponent<ParticleSystem>()));
		Engine.RegisterResource("Effects/PowerupGrabEffect", Engine.CreatePrefab("PowerupGrabEffect", go =>
		{
			go.AddComponent<ParticleSystem>();
			go.AddComponent<PowerupGrabEffect>();
		}));
		Engine.RegisterResource("Effects/SmokeCurtain", Engine.CreatePrefab("SmokeCurtain", go => go.AddComponent<ParticleSystem>()));
	}

	internal static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// ------------------------------------------------------------------ driving a run

	/// <summary>A swipe as the touch screen reports it: pressed at from, moved, released at to (one frame each).</summary>
	public static void Swipe(Vector2 from, Vector2 to)
	{
		Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = from });
		Engine.Frame();
		Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = to });
		Engine.Frame();
		Engine.SetTouches();
	}

	public static void SwipeLeft() => Swipe(new Vector2(500, 500), new Vector2(300, 500));
	public static void SwipeRight() => Swipe(new Vector2(500, 500), new Vector2(700, 500));
	public static void SwipeUp() => Swipe(new Vector2(500, 500), new Vector2(500, 700));
	public static void SwipeDown() => Swipe(new Vector2(500, 500), new Vector2(500, 300));

	/// <summary>A tap (touch pressed and released in place).</summary>
	public static void Tap()
	{
		Swipe(new Vector2(500, 500), new Vector2(500, 500));
	}

	/// <summary>The character runs into the collider: the collision the engine sends to the character's object.</summary>
	public static void Hit(BusRushCharacter character, Collider obstacle)
	{
		var collision = new Collision(character.motor.collider, obstacle, character.motor.velocity);
		character.gameObject.SendMessage("OnCollisionEnter", collision);
	}

	/// <summary>The character, switching lanes, runs sideways into the collider (the contact faces against the switch).</summary>
	public static void SideHit(BusRushCharacter character, Collider obstacle)
	{
		Vector3 side = character.transform.right * -Mathf.Sign(character.motor.velocity.x);
		var contact = new ContactPoint(character.transform.position - side * 0.5f, side, character.motor.collider, obstacle);
		character.gameObject.SendMessage("OnCollisionEnter", new Collision(obstacle, character.transform.right * character.motor.velocity.x, contact));
	}

	/// <summary>The obstacle of the street ahead (the spawn script's barrier).</summary>
	public static Collider Barrier() => UnityEngine.Object.FindObjectsOfType<ObstacleController>()
		.Where(o => o.GetComponent<BoxCollider>() != null).OrderBy(o => o.transform.position.z).First().GetComponent<BoxCollider>();

	/// <summary>The coins laid along the path, nearest first.</summary>
	public static Coin[] Coins() => UnityEngine.Object.FindObjectsOfType<Coin>().OrderBy(c => c.transform.position.z).ToArray();

	/// <summary>
	/// A returning player (basic tutorial done, unless told otherwise) starts an endless run: the managers, the game
	/// scene, then the in-game screen that the loading screen opens once the scene is loaded.
	/// </summary>
	public static EndlessGameRules StartEndlessRun(TutorialPhase tutorial = TutorialPhase.Completed, Action<BusInventory> inventory = null)
	{
		FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)tutorial);
		FilePlayerPrefs.SetInt("CurrentGameMode", (int)GameMode.Endless);
		// Today's daily gift is already taken, so the game-over screen offers none.
		FilePlayerPrefs.SetString("next_daily_gift_datetime", DateTime.Now.Ticks.ToString());
		BuildManagers();
		Engine.RegisterScene("Endless", 5, () => CreateEndlessScene());
		inventory?.Invoke(BusInventory.Instance);
		var rules = BuildEndlessScene();
		GUIManager.instance.ReplaceUI(ConstGUI.ingameEndless);
		Engine.Frames(3);
		return rules;
	}

	/// <summary>The character's collider enters the trigger of a collectable (or any trigger).</summary>
	public static void Touch(BusRushCharacter character, Component trigger)
	{
		trigger.gameObject.SendMessage("OnTriggerEnter", (Collider)character.motor.collider);
	}

	/// <summary>The character's collider leaves the trigger.</summary>
	public static void Leave(BusRushCharacter character, Component trigger)
	{
		trigger.gameObject.SendMessage("OnTriggerExit", (Collider)character.motor.collider);
	}

	/// <summary>A tap at that point of the screen (pressed, then released the next frame).</summary>
	public static void TapAt(float x)
	{
		Swipe(new Vector2(x, 500), new Vector2(x, 500));
	}

	/// <summary>Exceptions the scripts threw (the engine logs them and goes on).</summary>
	public static string[] Exceptions() => Engine.Log.Where(l => l.StartsWith("Exception")).ToArray();
}

/// <summary>The screens of a run: prefabs with their serialized references, by ConstGUI id in the GUIManager's UIDataBase.</summary>
public static class GameplayScreens
{
	/// <param name="levelsMap">The buttons of the levels map, in order: level ids ("level1"…) and bus station ids.</param>
	public static UIDataBase CreateDataBase(string[] levelsMap)
	{
		var screens = new List<(int id, GameObject prefab)>
		{
			(ConstGUI.ingameEndless, InGameEndless()),
			(ConstGUI.revive, Revive()),
			(ConstGUI.counterDown, CounterDown()),
			(ConstGUI.gameoverEndless, GameOverEndless()),
			(ConstGUI.highScore, HighScore()),
			(ConstGUI.pauseEndless, PauseEndless()),
			(ConstGUI.loadingIngame, LoadingIngame()),
			(ConstGUI.noCoins, NoCoins()),
			(ConstGUI.popupGeneric, PopupGeneric()),
			(ConstGUI.basicTutorialIngame, TutorialEndless()),
			(ConstGUI.skateParkTutorial, TutorialSkatePark()),
			(ConstGUI.levelsMenu, LevelsMenu(levelsMap)),
			(ConstGUI.busStation, BusStation()),
			(ConstGUI.selectLevel, SelectLevel()),
			(ConstGUI.ingameMissions, InGameMissions()),
			(ConstGUI.gameoverMissions, GameOverMissions()),
			(ConstGUI.pauseMissions, PauseMissions()),
		};
		return Screens.CreateDataBase(screens);
	}

	/// <summary>GUIInGameEndless: best distance, pause and start-boost buttons, the boost's jetpack and counter.</summary>
	public static GameObject InGameEndless() => Engine.CreatePrefab("GUIInGameEndless", go =>
	{
		var hud = go.AddComponent<GUIInGameEndless>();
		Engine.SetField(hud, "m_lastHighScoreText", Child(go, "HighScore").AddComponent<Text>());
		Engine.SetField(hud, "m_distancePanelAnimation", Animated(Child(go, "DistancePanel"), "NewHighScore"));
		Engine.SetField(hud, "m_PauseButton", Button(go, "BtnPause", hud.PauseButtonOnClick).gameObject);
		var boost = Button(go, "BtnStartBoost", hud.StartBoostButtonOnClick);
		Engine.SetField(hud, "m_startBoostButton", boost.gameObject);
		Engine.SetField(hud, "m_imageCounter", Child(boost.gameObject, "Counter").AddComponent<Image>());
		Engine.SetField(hud, "m_jetpackPrefab", GameplayScenes.PowerUpPrefab(CollectableType.Jetpack));
	});

	/// <summary>
	/// GUIBusStation: three tickets (each a button that picks it, its scratch card – a UIBrush fed by the drag events of
	/// its EventTrigger), the prize's render rig, title, description and close.
	/// </summary>
	public static GameObject BusStation() => Engine.CreatePrefab("GUIBusStation", go =>
	{
		go.AddComponent<RectTransform>();
		var station = go.AddComponent<GUIBusStation>();
		Animated(go, "ShowGiftBusStation", "TicketSelected");
		Engine.SetField(station, "m_textTitle", Label(go, "Title"));
		Engine.SetField(station, "m_textDescription", Label(go, "Description"));
		Engine.SetField(station, "m_cameraRender", Engine.CreatePrefab("CameraRenderGift", r =>
		{
			Animated(Child(r, "Pivot"), "RotatePivot");
			Child(r, "Camera").AddComponent<Camera>();
		}));
		var tickets = new Animation[3];
		var brushes = new UIBrush[3];
		for (int i = 0; i < 3; i++)
		{
			var ticket = Child(go, "Ticket" + (i + 1));
			ticket.transform.localPosition = new Vector3(100f * (i - 1), 0f, 0f);
			tickets[i] = Animated(ticket, "Ticket" + (i + 1), "TicketClose", "TicketComplete");
			ticket.AddComponent<Image>();
			Engine.AddPersistentListener(ticket.AddComponent<Button>().onClick, station.SetIdTicket, i);
			var card = Child(ticket, "Scratch");
			var rect = card.GetComponent<RectTransform>();
			rect.pivot = Vector2.zero;
			rect.sizeDelta = new Vector2(20f, 20f);
			card.AddComponent<Image>();
			brushes[i] = card.AddComponent<UIBrush>();
			Engine.SetField(brushes[i], "m_texturePaint", Texture(20, 20, Color.white));
			Engine.SetField(brushes[i], "m_textureBrush", Texture(16, 16, Color.clear));
			Engine.SetField(brushes[i], "m_shaderBrush", Shader.Find("UI/Brush"));
			var trigger = card.AddComponent<UnityEngine.EventSystems.EventTrigger>();
			var drag = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.Drag };
			Engine.AddPersistentListener(drag.callback, brushes[i].OnDrag);
			trigger.triggers.Add(drag);
		}
		Engine.SetField(station, "m_animationTickets", tickets);
		Engine.SetField(station, "m_brushTickets", brushes);
		Button(go, "BtnClose", station.ButtonCloseOnClick);
	});

	static Texture2D Texture(int width, int height, Color color)
	{
		var texture = new Texture2D(width, height);
		texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
		texture.Apply();
		return texture;
	}

	/// <summary>The player scratches the card with a finger: drag events across its middle, as the event system sends them.</summary>
	public static void Scratch(UIBrush card)
	{
		Canvas.ForceUpdateCanvases();
		var camera = GameObject.Find("GUI Camera").GetComponent<Camera>();
		var rect = card.GetComponent<RectTransform>();
		Vector3 middle = rect.TransformPoint(rect.rect.center);
		var data = new UnityEngine.EventSystems.PointerEventData(null) { position = camera.WorldToScreenPoint(middle) };
		UnityEngine.EventSystems.ExecuteEvents.Execute(card.gameObject, data, UnityEngine.EventSystems.ExecuteEvents.dragHandler);
	}

	/// <summary>GUITutorialSkatePark: one page per skate park tutorial step (12, the last the closing page).</summary>
	public static GameObject TutorialSkatePark() => Engine.CreatePrefab("GUITutorialSkatePark", go =>
	{
		var tutorial = go.AddComponent<GUITutorialSkatePark>();
		Engine.SetField(tutorial, "m_timeWaitToClose", 2f);
		Engine.SetField(tutorial, "m_GUITutorialPhase", Enumerable.Range(0, 12).Select(i =>
		{
			var page = Child(go, "Step" + (i + 1));
			page.SetActive(false);
			return page;
		}).ToArray());
	});

	/// <summary>GUITutorialEndless: one page per basic tutorial phase (crouch, jump, left, right, board) and the closing page.</summary>
	public static GameObject TutorialEndless() => Engine.CreatePrefab("GUITutorialEndless", go =>
	{
		var tutorial = go.AddComponent<GUITutorialEndless>();
		Engine.SetField(tutorial, "m_timeWaitToClose", 2f);
		Engine.SetField(tutorial, "m_GUITutorialPhase", new[] { "Crouch", "Jump", "MoveLeft", "MoveRight", "Board", "Done" }.Select(name =>
		{
			var page = Child(go, name);
			page.SetActive(false);
			return page;
		}).ToArray());
	});

	/// <summary>
	/// GUILevelsMenu: a scroll view whose content holds the map's buttons (ButtonLevelSL for a level, ButtonBusStationSL
	/// for a bus station), the current-level indicator.
	/// </summary>
	public static GameObject LevelsMenu(string[] map) => Engine.CreatePrefab("GUILevelsMenu", go =>
	{
		go.AddComponent<RectTransform>();
		var menu = go.AddComponent<GUILevelsMenu>();
		var scroll = Child(go, "Scroll");
		scroll.AddComponent<Image>();
		var scrollRect = scroll.AddComponent<ScrollRect>();
		var content = Child(scroll, "Content");
		scrollRect.content = content.GetComponent<RectTransform>();
		var move = scroll.AddComponent<ScrollMoveToItem>();
		Engine.SetField(move, "m_transformContainerButton", content.GetComponent<RectTransform>());
		Engine.SetField(move, "m_scrollRect", scrollRect);
		Engine.SetField(move, "m_easeMovement", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));
		Engine.SetField(menu, "m_scrollMoveToItem", move);
		Engine.SetField(menu, "m_contentButtons", content.transform);
		var indicator = Child(go, "CurrentLevelIndicator").AddComponent<CurrentLevelIndicator>();
		Engine.SetField(indicator, "m_animIndicatorNormal", Engine.CreatePrefab("LevelIndicator", i =>
			Animated(i, "AnimIdleLevelIndicator", "AnimActiveLevelIndicator", "AnimDisableLevelIndicator")).GetComponent<Animation>());
		Engine.SetField(menu, "m_currentLevelIndicator", indicator);
		for (int i = 0; i < map.Length; i++)
		{
			var button = Child(content, map[i]);
			button.transform.localPosition = new Vector3(0f, 200f * i, 0f);
			button.AddComponent<Image>();
			var uiButton = button.AddComponent<Button>();
			if (map[i].StartsWith("level")) LevelButton(button, map[i]);
			else StationButton(button, map[i], uiButton);
		}
	});

	static void LevelButton(GameObject go, string levelId)
	{
		var level = go.AddComponent<ButtonLevelSL>();
		Engine.SetField(level, "m_idLevel", levelId);
		Engine.SetField(level, "m_starsController", Stars(go));
		Engine.SetField(level, "m_goBgStars", Child(go, "BgStars"));
		var padlock = Child(go, "Lock");
		Engine.SetField(level, "m_goLock", padlock);
		Engine.SetField(level, "m_animationIconLock", Animated(padlock, "UnlockPadlock", "AnimationPressPadlockLock"));
		Engine.SetField(level, "m_spriteComplete", Sprite("LevelComplete"));
		Engine.SetField(level, "m_image", go.GetComponent<Image>());
		Engine.SetField(level, "lvlNumber", Child(go, "Number"));
		Engine.SetField(level, "lvlPanel", Child(go, "Panel"));
	}

	static void StationButton(GameObject go, string stationId, Button button)
	{
		var station = go.AddComponent<ButtonBusStationSL>();
		Engine.SetField(station, "m_idBusStation", stationId);
		Engine.SetField(station, "m_imageIcon", Child(go, "Icon").AddComponent<Image>());
		Engine.SetField(station, "m_greyScaleMaterial", new Material(Shader.Find("UI/Grayscale")));
		Engine.SetField(station, "m_animatorButton", go.AddComponent<Animator>());
		Engine.SetField(station, "m_animationTicket", Animated(Child(go, "Ticket"), "OpenTicketLevelMenu"));
		Engine.SetField(station, "m_lightingAnimation", Animated(Child(go, "Lighting"), "IdleLighting_BusStation", "StartLighting_BusStation"));
		var setPart = Child(go, "SetPart");
		Engine.SetField(station, "m_setPartIcon", setPart.AddComponent<Image>());
		Engine.SetField(station, "m_setPartobj", setPart);
		Engine.AddPersistentListener(button.onClick, station.OnClick);
	}

	static StarsController Stars(GameObject parent)
	{
		var go = Child(parent, "Stars");
		var stars = go.AddComponent<StarsController>();
		Engine.SetField(stars, "m_stars", Enumerable.Range(1, 3).Select(i =>
		{
			var star = Child(go, "Star" + i);
			Animated(star, "StarOn");
			return star;
		}).ToArray());
		return stars;
	}

	static ProgressController Progress(GameObject parent)
	{
		var go = Child(parent, "Progress");
		var progress = go.AddComponent<ProgressController>();
		Engine.SetField(progress, "m_sliderController", LevelProgress(go));
		Engine.SetField(progress, "m_starsController", Stars(go));
		return progress;
	}

	/// <summary>GUISelectLevel: the level's best stars, its title and objective, continue and close.</summary>
	public static GameObject SelectLevel() => Engine.CreatePrefab("GUISelectLevel", go =>
	{
		var select = go.AddComponent<GUISelectLevel>();
		Engine.SetField(select, "m_progressController", Progress(go));
		Engine.SetField(select, "m_titleString", Label(go, "Title"));
		Engine.SetField(select, "m_descriptionString", Label(go, "Description"));
		Button(go, "BtnContinue", select.ContinueButtonOnClick);
		Button(go, "BtnClose", select.CloseButtonOnClick);
	});

	/// <summary>GUIInGameMissions: the in-game buttons, the level's progress bar and the objective panel.</summary>
	public static GameObject InGameMissions() => Engine.CreatePrefab("GUIInGameMissions", go =>
	{
		var hud = go.AddComponent<GUIInGameMissions>();
		Engine.SetField(hud, "m_PauseButton", Button(go, "BtnPause", hud.PauseButtonOnClick).gameObject);
		var boost = Button(go, "BtnStartBoost", hud.StartBoostButtonOnClick);
		Engine.SetField(hud, "m_startBoostButton", boost.gameObject);
		Engine.SetField(hud, "m_imageCounter", Child(boost.gameObject, "Counter").AddComponent<Image>());
		Engine.SetField(hud, "m_jetpackPrefab", GameplayScenes.PowerUpPrefab(CollectableType.Jetpack));
		Engine.SetField(hud, "m_slidercontroller", LevelProgress(go));
		Engine.SetField(hud, "m_objectiveDescriptionAnimation", Animated(Child(go, "Objective"), "IngameMissionObjectiveIn", "IngameMissionObjectiveOut"));
	});

	/// <summary>GUIGameOverMissions: the stars of the run, continue (on a win), home, restart and the share buttons.</summary>
	public static GameObject GameOverMissions() => Engine.CreatePrefab("GUIGameOverMissions", go =>
	{
		var over = go.AddComponent<GUIGameOverMissions>();
		Engine.SetField(over, "m_progressController", Progress(go));
		Engine.SetField(over, "m_buttonContinue", Button(go, "BtnContinue", over.ContinueButtonOnClick).gameObject);
		Engine.SetField(over, "m_buttonHome", Button(go, "BtnHome", over.HomeButtonOnClick).gameObject);
		Button(go, "BtnRestart", over.RestartButtonOnClick);
		Engine.SetField(over, "m_shareButton", Button(go, "BtnShare", over.ShareButtonOnClick).gameObject);
		Engine.SetField(over, "m_shareScreenBtn", Button(go, "BtnShareScreen", over.ShareScreenOnClick).gameObject);
		Engine.SetField(over, "m_titleString", Label(go, "Title"));
		Engine.SetField(over, "m_descriptionString", Label(go, "Description"));
	});

	/// <summary>GUIPauseMissions: the sound and music toggles wired to its handlers, the level's progress and texts, resume,
	/// restart and home.</summary>
	public static GameObject PauseMissions() => Engine.CreatePrefab("GUIPauseMissions", go =>
	{
		var pause = go.AddComponent<GUIPauseMissions>();
		SoundToggles(go, pause, pause.OnToggleSFX, pause.OnToggleMusic);
		Engine.SetField(pause, "m_levelProgress", LevelProgress(go));
		Engine.SetField(pause, "m_titleString", Label(go, "Title"));
		Engine.SetField(pause, "m_descriptionString", Label(go, "Description"));
		Button(go, "BtnResume", pause.Resume);
		Button(go, "BtnRestart", pause.Restart);
		Button(go, "BtnHome", pause.Home);
	});

	/// <summary>GUIRevive: the endless (index 0) and missions (index 1) panels, each with its timer, coin and video buttons.</summary>
	public static GameObject Revive() => Engine.CreatePrefab("GUIRevive", go =>
	{
		go.AddComponent<RectTransform>();
		go.AddComponent<GUIRevive>();
		var endless = Child(go, "Endless");
		var reviveEndless = endless.AddComponent<GUIReviveEndless>();
		RevivePanel(endless, reviveEndless);
		Engine.SetField(reviveEndless, "m_descriptionMetersText", Label(endless, "Description"));
		Engine.SetField(reviveEndless, "m_highScoreTexts", Child(endless, "HighScoreTexts"));
		Engine.SetField(reviveEndless, "m_noHighScoreTexts", Child(endless, "NoHighScoreTexts"));
		var missions = Child(go, "Missions");
		var reviveMissions = missions.AddComponent<GUIReviveMissions>();
		RevivePanel(missions, reviveMissions);
		Engine.SetField(reviveMissions, "m_levelProgress", LevelProgress(missions));
		Engine.SetField(reviveMissions, "m_descriptionText", Label(missions, "Description"));
	});

	static void RevivePanel(GameObject panel, AGUIRevive revive)
	{
		Engine.SetField(revive, "m_sliderTimer", Child(panel, "Timer").AddComponent<Slider>());
		Engine.SetField(revive, "m_videoButton", Button(panel, "BtnVideo", revive.ContinueVideoButtonOnClick).gameObject);
		var coins = Button(panel, "BtnCoins", revive.ContinueCoinsButtonOnClick);
		Engine.SetField(revive, "m_coinsButton", coins.gameObject);
		Engine.SetField(revive, "m_textQuantityCoins", Child(coins.gameObject, "Quantity").AddComponent<Text>());
		Engine.SetField(revive, "m_counterText", Child(panel, "Counter").AddComponent<Text>());
	}

	/// <summary>GUICounterDown: the number image with its three sprites and the animation that shows each number.</summary>
	public static GameObject CounterDown() => Engine.CreatePrefab("GUICounterDown", go =>
	{
		var counter = go.AddComponent<GUICounterDown>();
		Engine.SetField(counter, "m_counterImage", Child(go, "Number").AddComponent<Image>());
		Engine.SetField(counter, "m_counterSprite", new[] { Sprite("One"), Sprite("Two"), Sprite("Three") });
		Engine.SetField(counter, "m_animation", Animated(go, "ShowNumber"));
		Engine.SetField(counter, "m_nameAnimationShowNumber", "ShowNumber");
	});

	/// <summary>GUIGameOverEndless: the run's coins, the character pivot, double-coins panel, share, home and restart.</summary>
	public static GameObject GameOverEndless() => Engine.CreatePrefab("GUIGameOverEndless", go =>
	{
		var over = go.AddComponent<GUIGameOverEndless>();
		Engine.SetField(over, "m_pivotCharacter", Child(go, "PivotCharacter").transform);
		Engine.SetField(over, "m_textQuantityCoins", Child(go, "Coins").AddComponent<Text>());
		var doubleCoins = Child(go, "DoubleCoins");
		Engine.SetField(over, "m_animationContentDoubleCoins", Animated(doubleCoins, "DoubleCoinsDisable", "DoubleCoinsDisableInstant"));
		Engine.SetField(over, "nameAnimationDisable", "DoubleCoinsDisable");
		Engine.SetField(over, "nameAnimationDisableInstant", "DoubleCoinsDisableInstant");
		Button(doubleCoins, "BtnDoubleCoins", over.DoubleCoinsButtonOnClick);
		Engine.SetField(over, "m_shareButton", Button(go, "BtnShare", over.ShareButtonOnClick).gameObject);
		Button(go, "BtnHome", over.HomeButtonOnClick);
		Button(go, "BtnRestart", over.RestartButtonOnClick);
	});

	/// <summary>GUIHighScore: the character pivot and the continue button.</summary>
	public static GameObject HighScore() => Engine.CreatePrefab("GUIHighScore", go =>
	{
		var high = go.AddComponent<GUIHighScore>();
		Engine.SetField(high, "m_pivotCharacter", Child(go, "PivotCharacter").transform);
		Button(go, "BtnContinue", high.ContinueButtonOnClick);
	});

	/// <summary>GUIPauseEndless: the sound and music toggles wired to its handlers, resume, restart and home.</summary>
	public static GameObject PauseEndless() => Engine.CreatePrefab("GUIPauseEndless", go =>
	{
		var pause = go.AddComponent<GUIPauseEndless>();
		SoundToggles(go, pause, pause.OnToggleSFX, pause.OnToggleMusic);
		Button(go, "BtnResume", pause.Resume);
		Button(go, "BtnRestart", pause.Restart);
		Button(go, "BtnHome", pause.Home);
	});

	/// <summary>GUILoadingIngame: the render camera rig (a pivot the loading character stands on) and its flat material.</summary>
	public static GameObject LoadingIngame() => Engine.CreatePrefab("GUILoadingIngame", go =>
	{
		var loading = go.AddComponent<GUILoadingIngame>();
		var rig = Engine.CreatePrefab("CameraRender", r =>
		{
			Child(r, "Pivot");
			Child(r, "Camera").AddComponent<Camera>();
		});
		Engine.SetField(loading, "m_cameraRender", rig);
		Engine.SetField(loading, "m_flatMaterial", new Material(Shader.Find("Unlit/Color")));
	});

	/// <summary>NoCoinsGUI: no coins, no gems, neither (GUINoCoins) and the direct premium pack offer (GUINoPremiumCoins).</summary>
	public static GameObject NoCoins() => Engine.CreatePrefab("NoCoinsGUI", go =>
	{
		go.AddComponent<NoCoinsGUI>();
		foreach (var name in new[] { "NoCoins", "NoGems", "NoCoinsGems" })
		{
			var panel = Child(go, name);
			var noCoins = panel.AddComponent<GUINoCoins>();
			Engine.SetField(noCoins, "m_buttonFreeCoins", Button(panel, "BtnFreeCoins", noCoins.ButtonRewardOnClick).gameObject);
			Engine.SetField(noCoins, "m_buttonStoreSmall", Button(panel, "BtnStoreSmall", noCoins.ButtonStoreOnClick).gameObject);
			var big = Button(panel, "BtnStoreBig", noCoins.ButtonStoreOnClick).gameObject;
			Child(big, "Label").AddComponent<Language.Components.StringLanguageSettings>();
			Engine.SetField(noCoins, "m_buttonStoreBig", big);
			Engine.SetField(noCoins, "description", Label(panel, "Description"));
			Engine.SetField(noCoins, "premiumCoins", name != "NoCoins");
			Button(panel, "BtnClose", noCoins.ButtonCloseOnClick);
		}
		var premium = Child(go, "NoPremium");
		var noPremium = premium.AddComponent<GUINoPremiumCoins>();
		Engine.SetField(noPremium, "m_PremiumCoinsButton", Button(premium, "BtnPremiumCoins", noPremium.PremiumCoinsButtonOnClick).gameObject);
		Engine.SetField(noPremium, "m_QuantityText", Child(premium, "Quantity").AddComponent<TMPro.TextMeshProUGUI>());
		Button(premium, "BtnStore", noPremium.GoStoreButton);
		Button(premium, "BtnClose", noPremium.ButtonCloseOnClick);
	});

	/// <summary>GUIPopupsGenerics with its accept panels (the messages a run shows, e.g. a cancelled ad).</summary>
	public static GameObject PopupGeneric() => Engine.CreatePrefab("GUIPopupsGenerics", go =>
	{
		go.AddComponent<GUIPopupsGenerics>();
		foreach (var name in new[] { "AcceptNoTitle", "AcceptWithTitle" })
		{
			var panel = Child(go, name);
			var accept = panel.AddComponent<GUIAcceptInfo>();
			if (name == "AcceptWithTitle") Engine.SetField(accept, "m_titleText", Label(panel, "Title"));
			Engine.SetField(accept, "m_descriptionText", Label(panel, "Description"));
			Button(panel, "BtnAccept", accept.AcceptButtonOnClick);
		}
	});

	static SliderController LevelProgress(GameObject parent)
	{
		var go = Child(parent, "LevelProgress");
		var progress = go.AddComponent<SliderController>();
		Engine.SetField(progress, "m_slider", go.AddComponent<Slider>());
		Engine.SetField(progress, "m_pointsAnimated", new[] { Child(go, "Star1"), Child(go, "Star2"), Child(go, "Star3") });
		foreach (Transform star in go.transform) if (star.name.StartsWith("Star")) Animated(star.gameObject, "StarOn");
		return progress;
	}

	/// <summary>A pause screen's sound and music toggles (m_sfx, m_music), their onValueChanged wired to its handlers.</summary>
	static void SoundToggles(GameObject go, Component pause, UnityAction<bool> sfx, UnityAction<bool> music)
	{
		foreach (var (name, field, call) in new[] { ("ToggleSfx", "m_sfx", sfx), ("ToggleMusic", "m_music", music) })
		{
			var toggleObject = Child(go, name);
			toggleObject.AddComponent<Image>();
			var toggle = toggleObject.AddComponent<Toggle>();
			Engine.AddPersistentListener(toggle.onValueChanged, call);
			Engine.SetField(pause, field, toggle);
		}
	}

	/// <summary>A legacy Animation holding clips of those names (half a second each), the first its default clip.</summary>
	static Animation Animated(GameObject go, params string[] clips)
	{
		var animation = go.AddComponent<Animation>();
		foreach (var name in clips) animation.AddClip(new AnimationClip { name = name, length = 0.5f }, name);
		animation.clip = animation.GetClip(clips[0]);
		return animation;
	}

	static Sprite Sprite(string name) => Resources.Load<Sprite>("UI/Sprites/" + name);

	/// <summary>The player presses the button of that name on the screen on top, once its screen (or panel) takes input.</summary>
	public static void Press(string button)
	{
		Button found = null;
		Assert(Engine.RunUntil(() =>
		{
			var gui = GUIManager.instance.currentGUI;
			found = gui == null ? null : gui.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == button);
			return found != null && found.GetComponentInParent<GUIBase>().inputActive;
		}, 5f), "no button " + button + " taking input on " + GUIManager.instance.currentGUI);
		found.onClick.Invoke();
	}

	/// <summary>The object of that name on the screen on top, shown or hidden.</summary>
	public static GameObject Find(string name) =>
		GUIManager.instance.currentGUI.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

	static void Assert(bool condition, string message)
	{
		if (!condition) throw new InvalidOperationException(message);
	}

}
