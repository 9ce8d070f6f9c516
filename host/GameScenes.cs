// The game scenes of the endless and missions modes ("Endless", "Missions"), as their scene files hold them, and the
// prefabs and resources a run loads: streets, obstacle modules, spawn scripts, coins, power-up pickups, balance
// sections, the skate park bonus (its spring, setting, rules with their cutscene, camera rig and skybox), effects.
using System.Collections.Generic;
using System.Linq;
using BR;
using BR.Attachment;
using Bus.DAO;
using UnityEngine;

public static class GameScenes
{
    /// <summary>A street's length, the distance between lanes and the runner's speed at the start.</summary>
    public const float StreetLength = 120f, LaneDistance = 3f, BaseSpeed = 10f;

    /// <summary>The power-up pickups the spawn points lay (PrefabManager's power-ups).</summary>
    public static readonly PowerUpType[] PowerUps =
    {
        PowerUpType.Magnet, PowerUpType.Boots, PowerUpType.Jetpack, PowerUpType.CoinMultiplier, PowerUpType.DistanceMultiplier,
        PowerUpType.PowerPunch, PowerUpType.SuperBoard,
    };

    /// <summary>The lane and distance of a module's power-up spawn point (the right lane, 80 m into the street).</summary>
    static readonly Vector3 PowerUpPoint = new Vector3(LaneDistance, 0f, 80f);

    /// <summary>
    /// Registers the game scenes of the endless (build index 5) and missions (6) modes and what a run loads through
    /// Resources: the default spawn script, the effects and the skate park's particles.
    /// </summary>
    public static void Register()
    {
        RegisterEffects();
        var street = StreetPrefab();
        // The default spawn script lays, in turn, a street with a barrier in the middle lane after five coins, one with a
        // balance beam and one with the skate park spring in the left lane, the barrier again and one with a spring in the
        // right lane; each street has its power-up spawn point in the right lane.
        var barrier = ObstacleModulePrefab("Barrier", 0, 40f, 5);
        Engine.RegisterResource("SpawnScripts/Default/Barriers", SpawnScriptPrefab("Barriers", new[] { street },
            new[] { barrier, BalanceModule(), SkateParkSpringModule(), barrier, SpringModule() }));
        var spawner = EndlessSpawnerPrefab(SpawnScriptPrefab("Tutorial", new[] { street }, new[] { BasicTutorialPoints() }));
        // Each load of a scene holds a list of its own, as a scene file's load deserialises one: PrefabManager clears it.
        var powerUps = PowerUps.Select(PowerUpPrefab).ToList();
        Engine.RegisterScene(Scenes.Endless, 5, () => BuildGameScene<EndlessGameRules>(spawner, powerUps.ToList()));
        Engine.RegisterScene(Scenes.Missions, 6, () => BuildGameScene<MissionGameRules>(spawner, powerUps.ToList()));
    }

    /// <summary>
    /// A game scene: the rules of its mode with GameStarter (which starts the run on its Start), ReadControls,
    /// PathController, the PrefabManager, CoinSpawnerManager, LeaderboardManager, GlobalPool, the camera rig and the
    /// skybox the skate park bonus drives.
    /// </summary>
    static void BuildGameScene<T>(Spawner spawner, List<PowerUp> powerUps) where T : OfflineGameRules
    {
        new GameObject("PathController").AddComponent<PathController>();
        var prefabs = Scenes.AddPrefabManager(new GameObject("PrefabManager"));
        Engine.SetField(prefabs, "m_serializedStreets", new List<StreetController>());
        Engine.SetField(prefabs, "m_selializedPowerUp", powerUps);
        var coins = new GameObject("CoinSpawnerManager").AddComponent<CoinSpawnerManager>();
        Engine.SetField(coins, "coinPrefab", CoinPrefab(false));
        Engine.SetField(coins, "premiumCoinPrefab", CoinPrefab(true));
        new GameObject("LeaderboardManager").AddComponent<LeaderboardManager>();
        new GameObject("GlobalPool").AddComponent<GlobalPool>();
        Engine.SetField(new GameObject("CrashEffect").AddComponent<CrashEffect>(), "particlesList", new List<ParticleSystem>());
        var rules = new GameObject("GameRules");
        SetRulesFields(rules.AddComponent<T>(), prefabs, spawner);
        rules.AddComponent<GameStarter>();
        new GameObject("ReadControls").AddComponent<ReadControls>();
        AddCameraRig();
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

    /// <summary>
    /// The camera rig (CameraController with its five configurations, the main camera, the shake manager) and the
    /// skybox controller with its default and skate park sets.
    /// </summary>
    static void AddCameraRig()
    {
        RenderSettings.skybox = new Material(Shader.Find("Skybox/Custom"));
        var rig = new GameObject("CameraRig");
        rig.AddComponent<CameraShakeManager>();
        var mainCamera = Child(rig, "Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        var cameraController = rig.AddComponent<CameraController>();
        Engine.SetField(cameraController, "m_floorLayers", (LayerMask)(1 << LayerMask.NameToLayer("Floor")));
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
    }

    // ------------------------------------------------------------------ streets, modules, spawn scripts

    /// <summary>A straight street: its curve along +z, a floor collider the width of the three lanes.</summary>
    public static StreetController StreetPrefab(string id = "Street", float length = StreetLength) => Engine.CreatePrefab(id, go =>
    {
        var street = go.AddComponent<StreetController>();
        Engine.SetField(street, "m_streetId", id);
        Engine.SetField(street, "m_streetLength", length);
        Engine.SetField(street, "m_laneDistance", LaneDistance);
        var curve = go.AddComponent<BezierCurve>();
        curve.points = new[] { Vector3.zero, new Vector3(0, 0, length / 3), new Vector3(0, 0, length * 2 / 3), new Vector3(0, 0, length) };
        Engine.SetField(street, "m_pathCurve", curve);
        var floor = Child(go, "Floor");
        floor.layer = LayerMask.NameToLayer("Floor");
        var box = floor.AddComponent<BoxCollider>();
        box.size = new Vector3(LaneDistance * 3, 1f, length);
        box.center = new Vector3(0, -0.5f, length / 2);
    }).GetComponent<StreetController>();

    /// <summary>An obstacle module with one obstacle (a box on the obstacle layer) at the lane and distance given, and a line of coins before it.</summary>
    public static ObstacleModule ObstacleModulePrefab(string id, int lane, float distance, int coins = 0) => Engine.CreatePrefab(id, go =>
    {
        var module = go.AddComponent<ObstacleModule>();
        Engine.SetField(module, "m_obstacleModuleId", id);
        var obstacle = Child(go, "Barrier");
        obstacle.layer = LayerMask.NameToLayer("Obstacle");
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
        AddPowerUpPoint(go);
    }).GetComponent<ObstacleModule>();

    /// <summary>A module's power-up spawn point: every power-up of the run's prefab list, equally likely.</summary>
    static void AddPowerUpPoint(GameObject module)
    {
        var point = Child(module, "PowerUpSpawnPoint");
        Engine.SetField(point.AddComponent<ObstacleController>(), "m_modulePosition", PowerUpPoint);
        var probability = new PowerUpProbability();
        foreach (var type in PowerUps) probability.probabitySetting.Add(new PowerUpProbability.PowerUpSetting { powerUpType = type, active = true });
        Engine.SetField(point.AddComponent<PowerUpSpawnPoint>(), "m_PowerUpProbability", probability);
    }

    /// <summary>A module with a balance beam in the left lane, from 45 to 75 m into the street.</summary>
    static ObstacleModule BalanceModule() => Engine.CreatePrefab("BalanceBeam", go =>
    {
        Engine.SetField(go.AddComponent<ObstacleModule>(), "m_obstacleModuleId", "BalanceBeam");
        var beam = Child(go, "BalanceSection");
        Engine.SetField(beam.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(-LaneDistance, 0f, 60f));
        AddBalanceSection(beam);
        AddPowerUpPoint(go);
    }).GetComponent<ObstacleModule>();

    /// <summary>A module with a spring in the right lane 100 m into the street (it throws the runner forward, high up).</summary>
    static ObstacleModule SpringModule() => Engine.CreatePrefab("Spring", go =>
    {
        Engine.SetField(go.AddComponent<ObstacleModule>(), "m_obstacleModuleId", "Spring");
        var spring = Child(go, "Spring");
        Engine.SetField(spring.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(LaneDistance, 0f, 100f));
        spring.AddComponent<BoxCollider>().isTrigger = true;
        spring.AddComponent<Collectable>().collectableEventId = BusEvent.CollectableEvents.Spring;
        spring.AddComponent<Spring>();
        AddPowerUpPoint(go);
    }).GetComponent<ObstacleModule>();

    /// <summary>A spawn script laying the streets and obstacle modules given, in order.</summary>
    public static SpawnScript SpawnScriptPrefab(string name, StreetController[] streets, ObstacleModule[] obstacles)
        => Engine.CreatePrefab(name, go =>
        {
            var script = go.AddComponent<SpawnScript>();
            Engine.SetField(script, "m_streets", streets.Select(s => new SpawnScript.StreetEntry { street = s }).ToList());
            Engine.SetField(script, "m_obstacles", obstacles.Select(o => new SpawnScript.ObstacleEntry { obstacle = o }).ToList());
            Engine.SetField(script, "m_inOrder", true);
        }).GetComponent<SpawnScript>();

    /// <summary>The endless spawner prefab (both modes use it): it loads "SpawnScripts/Default", a new player gets the tutorial script.</summary>
    static EndlessSpawner EndlessSpawnerPrefab(SpawnScript tutorial) => Engine.CreatePrefab("EndlessSpawner", go =>
        Engine.SetField(go.AddComponent<EndlessSpawner>(), "m_tutorialSpawnScript", tutorial)).GetComponent<EndlessSpawner>();

    /// <summary>
    /// The basic tutorial's street: a point every 15 m for each phase, Crouch to Board, and the MovementTutorial point
    /// at 95 m.
    /// </summary>
    static ObstacleModule BasicTutorialPoints() => Engine.CreatePrefab("BasicTutorialPoints", go =>
    {
        go.AddComponent<ObstacleModule>();
        for (var phase = TutorialPhase.Crouch; phase <= TutorialPhase.MovementTutorial; phase++)
        {
            var point = Child(go, phase.ToString());
            float distance = phase == TutorialPhase.MovementTutorial ? 95f : 15f * ((int)phase + 1);
            Engine.SetField(point.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(0f, 0f, distance));
            Engine.SetField(point.AddComponent<BasicTutorialPoint>(), "m_TutorialPhase", phase);
        }
    }).GetComponent<ObstacleModule>();

    /// <summary>A balance section of a street: its trigger (BalanceStart, a lane wide, 30 m long) and the balance input it hands the runner.</summary>
    static void AddBalanceSection(GameObject go)
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(LaneDistance, 2f, 30f);
        box.center = Vector3.up;
        go.AddComponent<BalanceStart>().balanceInput = Engine.CreatePrefab("BalanceInput", i => i.AddComponent<CharacterBalanceInput>());
    }

    // ------------------------------------------------------------------ coins, pickups, effects

    /// <summary>A pooled coin (trigger collider, renderer, animator).</summary>
    static GameObject CoinPrefab(bool premium) => Engine.CreatePrefab(premium ? "PremiumCoin" : "Coin", go =>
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
    /// A power-up pickup (trigger collider, its PowerUp type, the collectable that broadcasts its event): jetpack,
    /// magnet and boots carry the attachment the character wears; the coin and distance multipliers carry their factor (2);
    /// the boomerang (PowerPunch) carries its projectile.
    /// </summary>
    public static PowerUp PowerUpPrefab(PowerUpType type) => Engine.CreatePrefab(type.ToString(), go =>
    {
        go.AddComponent<SphereCollider>().isTrigger = true;
        Engine.SetField(go.AddComponent<PowerUp>(), "m_powerUpType", type);
        Collectable collectable;
        if (type == PowerUpType.CoinMultiplier)
        {
            collectable = go.AddComponent<Collectable>();
            go.AddComponent<CoinMultiplier>();
        }
        else if (type == PowerUpType.DistanceMultiplier)
        {
            collectable = go.AddComponent<Collectable>();
            Engine.SetField(go.AddComponent<DistanceMultiplier>(), "m_multiplierValue", 2f);
        }
        else if (type == PowerUpType.PowerPunch)
        {
            var punch = go.AddComponent<NonAttachableCollectable>();
            punch.Prefab = BoomerangPrefab();
            collectable = punch;
        }
        else if (type == PowerUpType.SuperBoard) collectable = go.AddComponent<Collectable>();
        else
        {
            var attachable = go.AddComponent<AttachableCollectable>();
            var provider = go.AddComponent<SimpleAttachmentPrefabProvider>();
            Engine.SetField(provider, "m_prefab", Engine.CreatePrefab(type + "Attachment", a => a.AddComponent<CharacterAttachment>()).GetComponent<CharacterAttachment>());
            attachable.attachmentPrefabProvider = provider;
            collectable = attachable;
        }
        collectable.collectableEventId = EventOf(type);
    }).GetComponent<PowerUp>();

    static ID EventOf(PowerUpType type)
    {
        switch (type)
        {
            case PowerUpType.Jetpack: return BusEvent.CollectableEvents.Jetpack;
            case PowerUpType.Magnet: return BusEvent.CollectableEvents.Magnet;
            case PowerUpType.Boots: return BusEvent.CollectableEvents.Boots;
            case PowerUpType.DistanceMultiplier: return BusEvent.CollectableEvents.DistanceMultiplier;
            case PowerUpType.PowerPunch: return BusEvent.CollectableEvents.PowerPunch;
            case PowerUpType.SuperBoard: return BusEvent.CollectableEvents.SuperBoard;
            default: return BusEvent.CollectableEvents.CoinMultiplier;
        }
    }

    /// <summary>
    /// The boomerang's projectile: a body that flies at twice the runner's speed, 3 m up (no gravity), spinning, with a
    /// trigger reaching down to the street; its hit sound and the coins it leaves where it breaks an obstacle.
    /// </summary>
    static GameObject BoomerangPrefab() => Engine.CreatePrefab("Boomerang", go =>
    {
        go.AddComponent<Rigidbody>().useGravity = false;
        var trigger = go.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(2f, 6f, 1f);
        var movement = go.AddComponent<BoomerangMovement>();
        Engine.SetField(movement, "m_velocity", 2f);
        Engine.SetField(movement, "m_rotateFactor", new Vector3(0f, 360f, 0f));
        Engine.SetField(movement, "m_boomerangObject", Child(go, "Model"));
        Engine.SetField(movement, "m_audioSourceHitObtacles", Child(go, "SoundHitObstacles").AddComponent<AudioSource>());
        Engine.SetField(movement, "coinSpawner", Engine.CreatePrefab("BoomerangCoins", c =>
        {
            c.AddComponent<ObstacleController>();
            var coins = c.AddComponent<CoinSpawnerFlatBoomerang>();
            Engine.SetField(coins, "m_spawnOnStart", true);
            Engine.SetField(coins, "m_spawnTime", 0.1f);
            Engine.SetField(coins, "m_pathPositions", new List<CoinPathNode> { new CoinPathNode { distance = 10f, startHeight = 1f, endHeight = 1f } });
        }).GetComponent<CoinSpawnerFlatBoomerang>());
    });

    /// <summary>The effect prefabs a run loads from Resources ("Effects/…") and the skate park's particles ("ParticlesSystem/…").</summary>
    static void RegisterEffects()
    {
        foreach (var name in new[] { "CoinGrabGlow", "CoinGrabSparkles", "PowerGetRubi", "SmokeCurtain" })
            Engine.RegisterResource("Effects/" + name, Engine.CreatePrefab(name, go => go.AddComponent<ParticleSystem>()));
        Engine.RegisterResource("Effects/PowerupGrabEffect", Engine.CreatePrefab("PowerupGrabEffect", go =>
        {
            go.AddComponent<ParticleSystem>();
            go.AddComponent<PowerupGrabEffect>();
        }));
        foreach (var name in new[] { "SkateBoardChispas", "TrailSkateBoard" })
            Engine.RegisterResource("ParticlesSystem/" + name, Engine.CreatePrefab(name, go => go.AddComponent<ParticleSystem>()));
    }

    // ------------------------------------------------------------------ the skate park bonus

    /// <summary>An obstacle module holding the skate park spring 60 m into its street, in the left lane.</summary>
    static ObstacleModule SkateParkSpringModule() => Engine.CreatePrefab("SkateParkSpring", go =>
    {
        Engine.SetField(go.AddComponent<ObstacleModule>(), "m_obstacleModuleId", "SkateParkSpring");
        var spring = Child(go, "BonusSpring");
        Engine.SetField(spring.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(-LaneDistance, 0f, 60f));
        AddSkateParkSpring(spring);
        AddPowerUpPoint(go);
    }).GetComponent<ObstacleModule>();

    /// <summary>The skate park spring on its own (the debug overlay drops one ahead of the runner).</summary>
    public static GameObject SkateParkSpringPrefab() => Engine.CreatePrefab("BonusSpring", AddSkateParkSpring);

    /// <summary>The spring's trigger and the bonus it sends the runner to.</summary>
    static void AddSkateParkSpring(GameObject spring)
    {
        spring.AddComponent<BoxCollider>().isTrigger = true;
        Engine.SetField(spring.AddComponent<BonusStateSpring>(), "m_BonusSetting", SkateParkSetting(300));
    }

    /// <summary>
    /// The skate park bonus's setting: its rules (holding the cutscene each bonus plays: a PlayableDirector beside the
    /// end camera it moves), the bonus spawner with one spawn list and the tutorial's, speed curve, skate animator and
    /// sound databases. The stage's street ends in the finish line, whose chest holds the coins given.
    /// </summary>
    static SkateParkBonusSetting SkateParkSetting(int chestCoins)
    {
        var stageStreet = StreetPrefab("SkateParkStreet", SkateParkTutorialStep * 13);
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
        return Engine.CreatePrefab("SkateParkBonus", go =>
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
            Engine.SetField(bonus, "m_BonusRules", Engine.CreatePrefab("SkateParkRules", r =>
            {
                r.AddComponent<SkateParkBonusRules>();
                var cutscene = Child(r, "SkateParkCutscene");
                var director = Child(cutscene, "Director").AddComponent<UnityEngine.Playables.PlayableDirector>();
                director.playOnAwake = false;
                director.extrapolationMode = UnityEngine.Playables.DirectorWrapMode.None;
                // The cutscene: one camera shot (5 s).
                director.playableAsset = Engine.CreateAsset<UnityEngine.Timeline.TimelineAsset>(t =>
                    t.CreateTrack<Cinemachine.Timeline.CinemachineTrack>(null, "Cameras").CreateClip<Cinemachine.Timeline.CinemachineShot>());
                Child(cutscene, "CM vcam PositionFinalCamera");
            }).GetComponent<SkateParkBonusRules>());
            bonus.m_speedCurve = new AnimationCurve(new Keyframe(0f, 12f), new Keyframe(1000f, 12f));
            Engine.SetField(bonus, "m_PlayerAnimator", new RuntimeAnimatorController { name = "SkateParkAnimator" });
            Engine.SetField(bonus, "m_PlayerSoundDataBase", Engine.CreateAsset<SoundDataBase>(db => db.data = new List<SoundData>()));
            Engine.SetField(bonus, "m_MusicDataBase", Engine.CreateAsset<SoundDataBase>(db => db.data = new List<SoundData>()));
        }).GetComponent<SkateParkBonusSetting>();
    }

    /// <summary>The distance between two points of the skate park tutorial: a jump at the bonus's speed (about 15 m) lands before the next.</summary>
    const float SkateParkTutorialStep = 20f;

    /// <summary>The skate park tutorial's street: a point every 20 m for each step, JumpStep1 to Completed.</summary>
    static ObstacleModule SkateParkTutorialPoints() => Engine.CreatePrefab("TutorialPoints", go =>
    {
        go.AddComponent<ObstacleModule>();
        for (var phase = SkateParkTutorialPhase.JumpStep1; phase <= SkateParkTutorialPhase.Completed; phase++)
        {
            var point = Child(go, phase.ToString());
            Engine.SetField(point.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(0f, 0f, SkateParkTutorialStep * ((int)phase + 1)));
            Engine.SetField(point.AddComponent<SkateParkTutorialPoint>(), "m_TutorialPhase", phase);
        }
    }).GetComponent<ObstacleModule>();

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
