// The scenes after the boot: "Main" (build index 3: the managers that live on, the remote config for the load and
// the load screen) and "Home" (the menu scene), as their scene files hold them, plus the scenes the main menu's
// buttons lead to.
using System.Collections.Generic;
using System.Linq;
using AlbeTix.CrossPromotion;
using BR;
using BR.GPGS;
using BR.UI;
using Bus.DAO;
using DAO;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The game scene of each mode (GameManager.m_modes) and the other scenes the menu's buttons load.</summary>
    public const string Endless = "Endless", Missions = "Missions", MultiplayerOffline = "Multiplayer Server Offline",
        MultiplayerLobby = "Multiplayer Lobby", MiniGame = "MiniGame";

    /// <summary>Scene 3 "Main": the managers (they keep themselves across loads), its remote config and the load screen.</summary>
    public static void BuildMainScene()
    {
        Program.AddFirebaseRemoteConfig();
        var managers = BuildManagers();
        BuildLoadScreen(managers.transform.Find("Analytics").gameObject);
    }

    /// <summary>
    /// The "Managers" object of Main: store, sound, analytics, social, sets, offers and push popups, cross-promotion,
    /// the GUIManager canvas with every screen prefab and the camera it is drawn with. BusInventory and SoundManager
    /// keep it across loads (DontDestroyOnLoad). screens: the GUIManager's UIDataBase (by default every screen prefab).
    /// </summary>
    public static GameObject BuildManagers(UIDataBase screens = null)
    {
        var managers = new GameObject("Managers");
        Catalogue.AddBusInventory(managers);
        AddSoundManager(managers);
        managers.AddComponent<AnalyticsEventSender>();
        Engine.SetField(managers.AddComponent<SocialManager>(), "m_cloud", true);
        ServicesScreens.AddAchievements(managers);
        managers.AddComponent<BR.Facebook.BusFacebookManager>();
        managers.AddComponent<SetManager>();
        // The starter pack's offer runs 48 h once its popup has started it.
        Engine.SetField(managers.AddComponent<OfferManager>(), "m_offers", new List<OfferManager.Offer> { new OfferManager.Offer { id = "starterpack1", duration = 48 * 60 } });
        // The packs the push popups offer at a discount (each has its offer product in the catalogue).
        Engine.SetField(managers.AddComponent<OfferBusManager>(), "m_iapOfferPacks", new[] { "premiumpack2" });
        managers.AddComponent<PushManager>();
        // Outlives the load of a game scene: the menu that opens over it schedules the notifications.
        managers.AddComponent<NotificationScheduler>();
        managers.AddComponent<FirebaseCloudMessagingManager>();
        // The network the multiplayer session runs on.
        Engine.SetField(managers.AddComponent<PrinoNex.UNet.UNetwork>(), "m_topology", new UnityEngine.Networking.HostTopology(new UnityEngine.Networking.ConnectionConfig(), 8));

        var crossPromotion = managers.AddComponent<CrossPromotionManager>();
        Engine.SetField(crossPromotion, "m_AdType", AdType.Interstitial);
        Engine.SetField(crossPromotion, "m_AdPrefabs", ServicesScreens.CrossPromotionViews());
        Engine.SetField(crossPromotion, "m_InfoPanel", ServicesScreens.CrossPromotionInfoPanel());
        Engine.SetField(managers.AddComponent<BxAdsCrossPromotionProxy>(), "m_CrossPromotionManager", crossPromotion);
        Engine.SetField(managers.AddComponent<CrossPromotionAnalytics>(), "m_CrossPromotionManager", crossPromotion);

        // Switched on by GUIMainLoad once loading is over.
        var analytics = new GameObject("Analytics");
        analytics.transform.SetParent(managers.transform);
        analytics.AddComponent<AnalyticsListener>();
        analytics.AddComponent<AnalyticsFPS>();
        analytics.SetActive(false);

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.transform.SetParent(managers.transform);
        canvas.AddComponent<Canvas>();
        var content = new GameObject("Content", typeof(RectTransform));
        content.transform.SetParent(canvas.transform);
        var guiManager = canvas.AddComponent<GUIManager>();
        Engine.SetField(guiManager, "m_content", content.GetComponent<RectTransform>());
        Engine.SetField(guiManager, "m_guiDataBase", screens ?? Screens.CreateDataBase());

        // The camera the canvas is drawn with (orthographic, one unit a pixel); the scratch cards map touches with it.
        var guiCamera = new GameObject("GUI Camera");
        guiCamera.transform.SetParent(managers.transform);
        guiCamera.transform.position = new Vector3(0f, 0f, -100f);
        var camera = guiCamera.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = Screen.height / 2f;
        var uiCanvas = canvas.GetComponent<Canvas>();
        uiCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        uiCanvas.worldCamera = camera;
        return managers;
    }

    /// <summary>SoundManager with its three audio sources, mixer and the music and sound databases (AudioID ids).</summary>
    public static SoundManager AddSoundManager(GameObject go)
    {
        var sound = go.AddComponent<SoundManager>();
        Engine.SetField(sound, "m_audioMixer", new AudioMixer());
        var musicSource = go.AddComponent<AudioSource>();
        musicSource.loop = true;
        Engine.SetField(sound, "m_audioSourceMusic", musicSource);
        Engine.SetField(sound, "m_audioSourceSfx", go.AddComponent<AudioSource>());
        Engine.SetField(sound, "m_audioSourceUI", go.AddComponent<AudioSource>());
        var music = new Dictionary<uint, string>
        {
            { (uint)AudioID.Music.Menu.MenuGeneric, "Music/MenuGeneric" },
            { (uint)AudioID.Music.Menu.MenuCharacterSpecific, "Music/MenuCharacterSpecific" },
        };
        foreach (uint id in AudioID.Music.InGameMusicIds) music.Add(id, "Music/InGame" + id);
        var sounds = new Dictionary<uint, string>();
        foreach (AudioID.Sound.UI id in System.Enum.GetValues(typeof(AudioID.Sound.UI))) sounds.Add((uint)id, "Sounds/UI/" + id);
        Engine.SetField(sound, "m_defaultMusicDatabase", SoundDataBase(music));
        Engine.SetField(sound, "m_defaultSoundDatabase", SoundDataBase(sounds));
        return sound;
    }

    static SoundDataBase SoundDataBase(Dictionary<uint, string> clips) => Engine.CreateAsset<SoundDataBase>(db =>
    {
        db.data = new List<SoundData>();
        foreach (var clip in clips)
        {
            var data = new SoundData { id = (int)clip.Key };
            Engine.SetField(data, "m_audioClip", new Asset("Audio/" + clip.Value));
            db.data.Add(data);
        }
    });

    /// <summary>The load screen of Main (GUIMainLoad): progress bar, remove-ads panel, the analytics object it switches on.</summary>
    public static GUIMainLoad BuildLoadScreen(GameObject analytics)
    {
        var screen = new GameObject("GUIMainLoad", typeof(RectTransform));
        var load = screen.AddComponent<GUIMainLoad>();
        var bar = Child(screen, "ProgressBar");
        Engine.SetField(load, "m_progressBar", bar.AddComponent<Slider>());
        Engine.SetField(load, "m_progressBarGo", bar);
        bar.SetActive(false);
        var removeAds = Child(screen, "RemoveAds");
        Child(removeAds, "RemoveAdsPanel");
        removeAds.SetActive(false);
        Engine.SetField(load, "m_removeAdsGo", removeAds);
        Child(screen, "ProgressBarPosition");
        Child(screen, "LanguageAvailablePosition");
        Engine.SetField(load, "m_analyticsObject", analytics);
        return load;
    }

    /// <summary>
    /// "Home": the menu scene. The menu screens come from the GUIManager's UIDataBase; the scene holds the PrefabManager
    /// the screens take the character previews from.
    /// </summary>
    public static void BuildHomeScene() => AddPrefabManager(new GameObject("HomeManagers"));

    /// <summary>
    /// A PrefabManager whose character database holds the character prefabs (Resources "Characters/&lt;type&gt;") and whose
    /// board database holds a board of each type (BoardDataBase).
    /// </summary>
    public static PrefabManager AddPrefabManager(GameObject go)
    {
        var prefabs = go.AddComponent<PrefabManager>();
        Engine.SetField(prefabs, "m_characterDataBase", Engine.CreateAsset<CharacterDataBase>(db =>
        {
            db.data = new List<CharacterData>();
            foreach (CharacterType type in System.Enum.GetValues(typeof(CharacterType)))
            {
                Engine.RegisterResource("Characters/" + type, CharacterPrefab(type));
                var data = new CharacterData { id = (int)type };
                Engine.SetField(data, "m_character", new Asset("Characters/" + type));
                Engine.SetField(data, "m_characterIcon", new Asset("Characters/Icons/" + type));
                db.data.Add(data);
            }
        }));
        Engine.SetField(prefabs, "m_boardDataBase", BoardDataBase());
        return prefabs;
    }

    /// <summary>
    /// The board database (the PrefabManager's and the store's board panel's): a board of each type (Resources
    /// "Boards/&lt;type&gt;") and its icon (Resources "Boards/Icons/&lt;type&gt;", a plain prefab: the art is not here).
    /// </summary>
    public static BoardDataBase BoardDataBase() => Engine.CreateAsset<BoardDataBase>(db =>
    {
        db.data = new List<BoardData>();
        foreach (BoardType type in System.Enum.GetValues(typeof(BoardType)))
        {
            if (type == BoardType.Max) continue;
            Engine.RegisterResource("Boards/" + type, BoardPrefab(type));
            Engine.RegisterResource("Boards/Icons/" + type, Engine.CreatePrefab(type + "Icon"));
            var data = new BoardData { id = (int)type };
            Engine.SetField(data, "m_board", new Asset("Boards/" + type));
            Engine.SetField(data, "m_boardIcon", new Asset("Boards/Icons/" + type));
            db.data.Add(data);
        }
    });

    /// <summary>
    /// A character prefab (tagged "Player", on the "Character" layer): BusRushCharacter with its body (kinematic rigidbody),
    /// motor (capsule, grounded on the "Floor" layer), touch input (tagged "Input": a balance section swaps it for its
    /// own), shadow, armature (animator with its parameter names, the character's sounds, SoundCharacter, which the sets
    /// swap sounds on), outfit (CharacterCustomization, parts from Resources "Customization/...") and set (SetCustomization).
    /// </summary>
    public static GameObject CharacterPrefab(CharacterType type) => Engine.CreatePrefab(type.ToString(), go =>
    {
        go.tag = "Player";
        go.layer = LayerMask.NameToLayer("Character");
        var character = go.AddComponent<BusRushCharacter>();
        Engine.SetField(character, "m_characterType", type);
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        var motorObject = new GameObject("Motor");
        motorObject.transform.SetParent(go.transform, false);
        motorObject.tag = "Player";
        motorObject.layer = go.layer;
        var capsule = motorObject.AddComponent<CapsuleCollider>();
        capsule.height = 2f;
        capsule.radius = 0.5f;
        capsule.center = Vector3.up;
        var motor = motorObject.AddComponent<KinematicRigidbodyCharacterMotor>();
        motor.rigidbody = body;
        Engine.SetField(motor, "m_basePivot", go.transform);
        Engine.SetField(motor, "m_groundCollisionMask", (LayerMask)(1 << LayerMask.NameToLayer("Floor")));
        Engine.SetField(motor, "m_defaultGravityScale", 2f);
        Engine.SetField(motor, "m_laneSwitchVelocity", 15f);
        Engine.SetField(character, "m_motor", motor);
        var input = new GameObject("TouchInput");
        input.transform.SetParent(go.transform, false);
        input.tag = "Input";
        input.AddComponent<CharacterInput>();
        var shadow = new GameObject("Shadow");
        shadow.transform.SetParent(go.transform, false);
        Engine.SetField(shadow.AddComponent<CharacterShadow>(), "m_pivot", go.transform);
        var shadowQuad = new GameObject("Quad");
        shadowQuad.transform.SetParent(shadow.transform, false);
        shadowQuad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        var armatureObject = new GameObject("Armature");
        armatureObject.transform.SetParent(go.transform, false);
        armatureObject.AddComponent<Animator>();
        var armature = armatureObject.AddComponent<CharacterArmature>();
        // The animator's parameter names (each "…Property" field names its parameter).
        foreach (var field in typeof(CharacterArmature).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Where(f => f.FieldType == typeof(string) && f.Name.EndsWith("Property")))
            field.SetValue(armature, field.Name.Substring(0, field.Name.Length - "Property".Length));
        Engine.SetField(character, "m_armature", armature);
        var sound = armatureObject.AddComponent<BR2.Sound.SoundCharacter>();
        Engine.SetField(sound, "m_defaultSoundDatabase", Engine.CreateAsset<SoundDataBase>(db => db.data = new List<SoundData>()));
        Engine.SetField(character, "m_soundCharacter", sound);
        var outfit = new GameObject("Customization");
        outfit.transform.SetParent(go.transform, false);
        var customization = outfit.AddComponent<CharacterCustomization>();
        Engine.SetField(customization, "m_currentPlayerCustomizationSettings", "H000C000L000B000");
        Engine.SetField(character, "m_customization", customization);
        Engine.SetField(character, "m_customizationSet", outfit.AddComponent<SetCustomization>());
    });

    /// <summary>
    /// A board prefab (Resources "Boards/&lt;type&gt;"): the attachment the character wears under its feet (its bones from
    /// the "Armature"), the Board of that type with its two audio sources.
    /// </summary>
    public static GameObject BoardPrefab(BoardType type) => Engine.CreatePrefab(type.ToString(), go =>
    {
        var attachment = go.AddComponent<BR.Attachment.CharacterAttachment>();
        var root = go.AddComponent<BR.Attachment.GenericBoneRootProvider>();
        root.boneRootName = "Armature";
        attachment.boneRootProvider = root;
        var board = go.AddComponent<Board>();
        Engine.SetField(board, "m_boardType", type);
        Engine.SetField(board, "m_EnableAudioSource", go.AddComponent<AudioSource>());
        Engine.SetField(board, "m_LoopAudioSource", go.AddComponent<AudioSource>());
    });

    internal static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
