// The multiplayer scenes ("Multiplayer Lobby", "Multiplayer Server Offline") and the race map their rules load
// additively, as their scene files hold them, and the prefabs and effects a race loads (the pickups, the bots' driver).
using System.Collections.Generic;
using System.Linq;
using BR.Multiplayer;
using BR.Multiplayer.Pickup;
using RalreZo;
using UnityEngine;

public static class RaceScenes
{
    /// <summary>The race map the rules load additively (their m_mapSceneNames).</summary>
    public const string Map = "Multiplayer City";

    /// <summary>The map's one straight street: its length and the distance between its three lanes.</summary>
    const float StreetLength = 300f, LaneDistance = 3f;

    /// <summary>
    /// Registers the multiplayer scenes and the race map, and the effects a race loads from Resources ("Effects/…"):
    /// the glow of a grabbed pickup and the orb's mark on the floor.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterResource("Effects/PickupGrabEffect", Engine.CreatePrefab("PickupGrabEffect", go =>
        {
            go.AddComponent<ParticleSystem>();
            go.AddComponent<PowerupGrabEffect>();
        }));
        Engine.RegisterResource("Effects/FloorObrEffect", Engine.CreatePrefab("FloorObrEffect", go => go.AddComponent<ParticleSystem>()));
        var pickups = new List<MultiplayerPickup> { Banana(), Bubble(), Rocket(), SpeedBoost(), UltimateOrb() };
        var driver = Engine.CreatePrefab("BusCharacterIA", go => Engine.SetField(go.AddComponent<BusCharacterIA>(), "m_obstacleMask",
            (LayerMask)(1 << LayerMask.NameToLayer("Obstacle")))).GetComponent<BusCharacterIA>();

        // The online match's scene: its rules and the matchmaking client the lobby asks.
        Engine.RegisterScene(Scenes.MultiplayerLobby, 7, () =>
        {
            AddRaceObjects<MultiplayerGameRulesOnline>(pickups, driver);
            new GameObject("GameliftMatchmakingClient").AddComponent<GameliftMatchmakingClient>();
        });
        // The race against bots, with this device as the host.
        Engine.RegisterScene(Scenes.MultiplayerOffline, 8, () => AddRaceObjects<MultiplayerGameRulesOffline>(pickups, driver));
        Engine.RegisterScene(Map, -1, BuildMap);
    }

    /// <summary>
    /// What a race scene holds: the camera rig (CameraController with its default, boost and finish views, the main camera,
    /// the shake manager), the crash effect, the PrefabManager with the characters, boards and multiplayer pickups, and
    /// the rules with their inspector values (the map to load, the countdown, the speed curve, the pickup chances by
    /// place, the crash penalty by place, the catch-up of the bots and the bots' driver).
    /// </summary>
    static T AddRaceObjects<T>(List<MultiplayerPickup> pickups, BusCharacterIA driver) where T : MultiplayerGameRules
    {
        var rig = new GameObject("CameraRig");
        rig.AddComponent<CameraShakeManager>();
        var mainCamera = new GameObject("Main Camera");
        mainCamera.transform.SetParent(rig.transform, false);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        var cameraController = rig.AddComponent<CameraController>();
        Engine.SetField(cameraController, "m_floorLayers", (LayerMask)(1 << LayerMask.NameToLayer("Floor")));
        Engine.SetField(cameraController, "m_cameraConfigurations", new[] { -5f, -6f, -8f }.Select(z => new CameraConfiguration
        {
            m_targetOffset = new Vector3(0f, 3f, z), m_targetFoV = 60f, m_sideThreshold = 1f, m_ceilThreshold = 4f,
        }).ToArray());
        Engine.SetField(new GameObject("CrashEffect").AddComponent<CrashEffect>(), "particlesList", new List<ParticleSystem>());

        var prefabs = Scenes.AddPrefabManager(new GameObject("PrefabManager"));
        Engine.SetField(prefabs, "m_serializedMultiplayerPickups", pickups);

        var rules = new GameObject("GameRules").AddComponent<T>();
        Engine.SetField(rules, "m_prefabList", prefabs);
        Engine.SetField(rules, "m_mapSceneNames", new[] { Map });
        Engine.SetField(rules, "m_startGameTimer", 2f);
        Engine.SetField(rules, "m_baseSpeed", 20f);
        Engine.SetField(rules, "m_baseJumpSpeed", 12f);
        Engine.SetField(rules, "m_characterSpeedCurve", new AnimationCurve(new Keyframe(0f, 20f), new Keyframe(1000f, 20f)));
        var chances = pickups.Select(p => new PickupChanceConfig { pickupType = p.type, chance = 1f }).ToArray();
        Engine.SetField(rules, "m_firstPlace", chances);
        Engine.SetField(rules, "m_secondPlace", chances);
        Engine.SetField(rules, "m_thirdPlace", chances);
        Engine.SetField(rules, "m_crashPenaltyDurationMultiplier", new[] { 1f, 0.75f, 0.5f });
        Engine.SetField(rules, "m_characterRubberbanding", rules.gameObject.AddComponent<RubberbandingSpeedMultiplier>());
        Engine.SetField(rules, "m_busCharacterIA", driver);
        return rules;
    }

    /// <summary>
    /// The race map: one straight street of three lanes (its floor on the "Floor" layer, added to the path), a row of
    /// pickup boxes across the lanes at 40 and at 200, a row of low barriers at 260 and the finish line at 290.
    /// </summary>
    static void BuildMap()
    {
        new GameObject("PathController").AddComponent<PathController>();
        var street = new GameObject("Street");
        street.layer = LayerMask.NameToLayer("Floor");
        var curve = street.AddComponent<BezierCurve>();
        curve.points = new[] { Vector3.zero, new Vector3(0f, 0f, StreetLength / 3), new Vector3(0f, 0f, 2 * StreetLength / 3), new Vector3(0f, 0f, StreetLength) };
        var floor = street.AddComponent<BoxCollider>();
        floor.center = new Vector3(0f, -0.5f, StreetLength / 2);
        floor.size = new Vector3(LaneDistance * 4, 1f, StreetLength);
        var controller = street.AddComponent<StreetController>();
        Engine.SetField(controller, "m_pathCurve", curve);
        Engine.SetField(controller, "m_streetLength", StreetLength);
        Engine.SetField(controller, "m_laneDistance", LaneDistance);
        street.AddComponent<StreetAddToPath>();

        foreach (float distance in new[] { 40f, 200f })
            for (int lane = 1; lane >= -1; lane--)
            {
                var box = new GameObject("PickupBox");
                box.transform.position = new Vector3(lane * LaneDistance, 0f, distance);
                var trigger = box.AddComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.center = Vector3.up;
                trigger.size = new Vector3(2f, 2f, 1f);
                box.AddComponent<PickupBox>();
                var sound = new GameObject("Sound");
                sound.transform.SetParent(box.transform, false);
                sound.AddComponent<AudioSource>();
            }

        for (int lane = -1; lane <= 1; lane++)
        {
            var barrier = new GameObject("Barrier");
            barrier.tag = "Obstacle";
            barrier.layer = LayerMask.NameToLayer("Obstacle");
            barrier.transform.position = new Vector3(lane * LaneDistance, 0f, 260f);
            Engine.SetField(barrier.AddComponent<ObstacleController>(), "m_modulePosition", new Vector3(lane * LaneDistance, 0f, 260f));
            var box = barrier.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.6f, 0f);
            box.size = new Vector3(2f, 1.2f, 1f);
        }

        var finish = new GameObject("FinishLine");
        finish.transform.position = new Vector3(0f, 0f, StreetLength - 10f);
        var line = finish.AddComponent<BoxCollider>();
        line.isTrigger = true;
        line.center = new Vector3(0f, 2f, 0f);
        line.size = new Vector3(LaneDistance * 4, 4f, 1f);
        Engine.SetField(finish.AddComponent<RunFinishLine>(), "m_sharedMessageId", "finishLine");
    }

    /// <summary>
    /// A pickup prefab: a trigger on a kinematic body (a sphere, or where sweep is set a box as wide as the street from any lane), the
    /// pickup of that type, and what build adds.
    /// </summary>
    static T Pickup<T>(string name, MultiplayerConsumableType type, System.Action<GameObject, T> build, bool sweep = false) where T : MultiplayerPickup =>
        Engine.CreatePrefab(name, go =>
        {
            if (sweep)
            {
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.center = Vector3.up;
                box.size = new Vector3(LaneDistance * 5, 2f, 4f);
            }
            else go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<Rigidbody>().isKinematic = true;
            var pickup = go.AddComponent<T>();
            Engine.SetField(pickup, "m_type", type);
            build(go, pickup);
        }).GetComponent<T>();

    static AudioSource Sound(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<AudioSource>();
    }

    /// <summary>The banana (Mine): its step animation and sound.</summary>
    static Banana Banana() => Pickup<Banana>("Banana", MultiplayerConsumableType.Mine, (go, banana) =>
    {
        var model = new GameObject("Model");
        model.transform.SetParent(go.transform, false);
        Engine.SetField(banana, "m_animation", Screens.Animation(model, "AnimStepBanana"));
        Engine.SetField(banana, "m_audioBanana", Sound(go, "Sound"));
    });

    /// <summary>The bubble: the burst it leaves.</summary>
    static Bubble Bubble() => Pickup<Bubble>("Bubble", MultiplayerConsumableType.Bubble, (go, bubble) =>
        Engine.SetField(bubble, "m_bubbleExplosion", Engine.CreatePrefab("BubbleExplosion", e => e.AddComponent<ParticleSystem>())));

    /// <summary>The rocket (Bazooka): flies ahead (a body that moves, no gravity), its hit sounds, the floor it keeps to.</summary>
    static Rocket Rocket() => Pickup<Rocket>("Rocket", MultiplayerConsumableType.Bazooka, (go, rocket) =>
    {
        var body = go.GetComponent<Rigidbody>();
        body.isKinematic = false;
        body.useGravity = false;
        Engine.SetField(rocket, "m_speed", 40f);
        Engine.SetField(rocket, "m_audioSourceHitPlayer", Sound(go, "SoundHitPlayer"));
        Engine.SetField(rocket, "m_audioSourceHitObtacles", Sound(go, "SoundHitObstacles"));
        Engine.SetField(rocket, "m_floorLayers", (LayerMask)(1 << LayerMask.NameToLayer("Floor")));
    });

    /// <summary>The speed boost: 1.5 times the speed, easing back to normal over its time.</summary>
    static SpeedBoost SpeedBoost() => Pickup<SpeedBoost>("SpeedBoost", MultiplayerConsumableType.SpeedBoost, (go, boost) =>
    {
        Engine.SetField(boost, "m_startVelocityMultiplier", 1.5f);
        Engine.SetField(boost, "m_endVelocityMultiplier", 1f);
    });

    /// <summary>The ultimate orb: sweeps ahead across the three lanes (a wide trigger on a body that moves), with its lightning.</summary>
    static UltimateOrb UltimateOrb() => Pickup<UltimateOrb>("UltimateOrb", MultiplayerConsumableType.UltimateOrb, (go, orb) =>
    {
        var body = go.GetComponent<Rigidbody>();
        body.isKinematic = false;
        body.useGravity = false;
        Engine.SetField(orb, "m_speed", 30f);
        var bolt = Engine.CreatePrefab("LightningBolt", b =>
        {
            b.AddComponent<LineRenderer>();
            Engine.SetField(b.AddComponent<LightningBolt>(), "m_audioSource", b.AddComponent<AudioSource>());
        });
        Engine.SetField(orb, "m_lightningBoltPrefab", bolt.GetComponent<LightningBolt>());
    }, sweep: true);
}
