// The scenes after the boot: "Main" (build index 3: the managers that live on, the remote config for the load and
// the load screen) and "Home" (the menu scene), as their scene files hold them, plus the scenes the main menu's
// buttons lead to.
using System.Collections.Generic;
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
        managers.AddComponent<SocialManager>();
        managers.AddComponent<SetManager>();
        // The starter pack's offer runs 48 h once its popup has started it.
        Engine.SetField(managers.AddComponent<OfferManager>(), "m_offers", new List<OfferManager.Offer> { new OfferManager.Offer { id = "starterpack1", duration = 48 * 60 } });
        managers.AddComponent<OfferBusManager>();
        managers.AddComponent<PushManager>();

        var crossPromotion = managers.AddComponent<CrossPromotionManager>();
        Engine.SetField(crossPromotion, "m_AdType", AdType.Interstitial);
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
    /// "Home": the menu scene. The menu screens come from the GUIManager's UIDataBase; the scene holds its own manager
    /// (notifications) and the PrefabManager the screens take the character previews from.
    /// </summary>
    public static void BuildHomeScene()
    {
        var home = new GameObject("HomeManagers");
        home.AddComponent<NotificationScheduler>();
        AddPrefabManager(home);
    }

    /// <summary>A PrefabManager whose character database holds the character prefabs (Resources "Characters/&lt;type&gt;").</summary>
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
        Engine.SetField(prefabs, "m_boardDataBase", Engine.CreateAsset<BoardDataBase>(db => db.data = new List<BoardData>()));
        return prefabs;
    }

    /// <summary>
    /// A character prefab: BusRushCharacter with its body (rigidbody), motor (capsule), shadow, armature (animator and the
    /// character's sounds, SoundCharacter, which the sets swap sounds on), outfit (CharacterCustomization, parts from
    /// Resources "Customization/...") and set (SetCustomization).
    /// </summary>
    public static GameObject CharacterPrefab(CharacterType type) => Engine.CreatePrefab(type.ToString(), go =>
    {
        var character = go.AddComponent<BusRushCharacter>();
        Engine.SetField(character, "m_characterType", type);
        var body = go.AddComponent<Rigidbody>();
        var motorObject = new GameObject("Motor");
        motorObject.transform.SetParent(go.transform, false);
        motorObject.AddComponent<CapsuleCollider>();
        var motor = motorObject.AddComponent<KinematicRigidbodyCharacterMotor>();
        motor.rigidbody = body;
        Engine.SetField(motor, "m_basePivot", go.transform);
        Engine.SetField(character, "m_motor", motor);
        var shadow = new GameObject("Shadow");
        shadow.transform.SetParent(go.transform, false);
        Engine.SetField(shadow.AddComponent<CharacterShadow>(), "m_pivot", go.transform);
        var shadowQuad = new GameObject("Quad");
        shadowQuad.transform.SetParent(shadow.transform, false);
        shadowQuad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        var armature = new GameObject("Armature");
        armature.transform.SetParent(go.transform, false);
        armature.AddComponent<Animator>();
        Engine.SetField(character, "m_armature", armature.AddComponent<CharacterArmature>());
        var sound = armature.AddComponent<BR2.Sound.SoundCharacter>();
        Engine.SetField(sound, "m_defaultSoundDatabase", Engine.CreateAsset<SoundDataBase>(db => db.data = new List<SoundData>()));
        Engine.SetField(character, "m_soundCharacter", sound);
        var outfit = new GameObject("Customization");
        outfit.transform.SetParent(go.transform, false);
        Engine.SetField(character, "m_customization", outfit.AddComponent<CharacterCustomization>());
        Engine.SetField(character, "m_customizationSet", outfit.AddComponent<SetCustomization>());
    });

    internal static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
