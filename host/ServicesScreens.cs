// The screens of the services (sharing, Facebook) and the cross-promotion views: prefabs with their serialized
// references (buttons wired as the inspector wires them), in the GUIManager's UIDataBase by ConstGUI id; the views are
// the cross-promotion manager's prefabs. Also the achievements Main's managers hold.
using System.Collections.Generic;
using AlbeTix.CrossPromotion;
using BR.UI;
using Bus.Achievement;
using Language.Components;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static Screens;

public static class ServicesScreens
{
    /// <summary>The screens of this part, by ConstGUI id.</summary>
    public static IEnumerable<(int id, GameObject prefab)> All() => new List<(int id, GameObject prefab)>
        {
            (ConstGUI.shareScreenshot, ShareScreen()),
            (ConstGUI.shareImage, ImageSave()),
            (ConstGUI.facebook, Facebook()),
        };

    /// <summary>
    /// GUI_ShareScreen: its panels in ConstGUI.shareScreen order, both inactive until the screen shows one: the endless
    /// and missions stage (GUIShareEndless: the character on a stage away from the street, seen by the stage's camera;
    /// board, share and back buttons) and the multiplayer podium (GUIShareMultiplayer: the podium's camera; share and back).
    /// </summary>
    public static GameObject ShareScreen()
    {
        var stages = Engine.CreatePrefab("ShareStages", go =>
        {
            var list = go.AddComponent<PrefabsListShare>();
            // One stage for every street: its type holds every style of every city.
            var everyStreet = new EnviromentType();
            for (int city = 0; city < everyStreet.style.Length; city++) everyStreet.style[city] = ~0;
            var entryType = typeof(PrefabsListShare).GetNestedType("GUIEnvsShare", System.Reflection.BindingFlags.NonPublic);
            var entry = System.Activator.CreateInstance(entryType, true);
            Engine.SetField(entry, "m_type", everyStreet);
            Engine.SetField(entry, "m_objEnv", ShareStage());
            Engine.SetField(list, "envsShare", new[] { entry });
            Engine.SetField(list, "recShare", new object[0]);
        });
        return Engine.CreatePrefab("GUIShareScreen", go =>
        {
            var screen = go.AddComponent<GUI_ShareScreen>();

            var endlessPanel = Child(go, "ShareEndless");
            var endless = endlessPanel.AddComponent<GUIShareEndless>();
            var endlessButtons = Child(endlessPanel, "Buttons");
            Button(endlessButtons, "BtnBoard", endless.ShowBoardONOFF);
            Button(endlessButtons, "BtnShare", endless.ShareScreenShot);
            Button(endlessButtons, "BtnBack", endless.GoBack);
            Engine.SetField(endless, "m_buttons", endlessButtons);
            Engine.SetField(endless, "m_envPrefabs", stages.GetComponent<PrefabsListShare>());
            Engine.SetField(endless, "m_boardAnimation", Child(endlessPanel, "BoardToggle").AddComponent<Animator>());
            Engine.SetField(endless, "m_imgRender", Child(endlessPanel, "Render").AddComponent<RawImage>());
            endlessPanel.SetActive(false);

            var multiplayerPanel = Child(go, "ShareMultiplayer");
            var multiplayer = multiplayerPanel.AddComponent<GUIShareMultiplayer>();
            var multiplayerButtons = Child(multiplayerPanel, "Buttons");
            Button(multiplayerButtons, "BtnShare", multiplayer.ShareScreenShot);
            Button(multiplayerButtons, "BtnBack", multiplayer.GoBack);
            Engine.SetField(multiplayer, "m_buttons", multiplayerButtons);
            Engine.SetField(multiplayer, "m_imgRender", Child(multiplayerPanel, "Render").AddComponent<RawImage>());
            multiplayerPanel.SetActive(false);

            Engine.SetField(screen, "m_subGuis", new GUIBase[] { endless, multiplayer });
        });
    }

    /// <summary>The share stage: the "Pivot" the character stands on and the camera (CameraShare) that renders it.</summary>
    static GameObject ShareStage() => Engine.CreatePrefab("ShareStage", go =>
    {
        Scenes.Child(go, "Pivot").transform.localPosition = new Vector3(0f, 0f, 4f);
        var cameraObject = Scenes.Child(go, "ShareCamera");
        cameraObject.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        Engine.SetField(cameraObject.AddComponent<CameraShare>(), "m_camera", cameraObject.AddComponent<Camera>());
    });

    /// <summary>GUI_imageSave: the caption, the picture, the share button and the Facebook share button, back.</summary>
    public static GameObject ImageSave() => Engine.CreatePrefab("GUIImageSave", go =>
    {
        var popup = go.AddComponent<GUI_imageSave>();
        var caption = Child(go, "Caption");
        caption.AddComponent<TextMeshProUGUI>();
        Engine.SetField(popup, "text", caption.AddComponent<StringTMSettings>());
        Engine.SetField(popup, "m_facebookShareButton", Button(go, "BtnFacebookShare", popup.ShareImageFBButtonOnClick).gameObject);
        Engine.SetField(popup, "m_image", Child(go, "Picture").AddComponent<RawImage>());
        Button(go, "BtnShare", popup.ShareImage);
        Button(go, "BtnBack", popup.BackUI);
    });

    /// <summary>
    /// GUIFacebook: its panels in ConstGUI.Facebook order (connect from the levels, connect from the menu, connected with
    /// its gifts, share to the feed), each inactive until the screen shows it, with its buttons.
    /// </summary>
    public static GameObject Facebook()
    {
        var characterCamera = Engine.CreatePrefab("FacebookCharacterCamera", go => Scenes.Child(go, "Camera").AddComponent<Camera>());
        return Engine.CreatePrefab("GUIFacebook", go =>
        {
            var screen = go.AddComponent<GUIFacebook>();

            var levels = Child(go, "ConnectLevels");
            Screens.Animation(levels, "GUI_facebook_connect_levels");
            var connectLevels = levels.AddComponent<GUIConnectLevels>();
            Button(levels, "BtnConnect", connectLevels.ConnectButtonOnClick);

            var main = Child(go, "ConnectMain");
            var connectMain = main.AddComponent<GUIConnectMain>();
            Engine.SetField(connectMain, "m_characterCamera", characterCamera);
            Engine.SetField(connectMain, "m_flatMaterial", new Material(Shader.Find("Unlit/Color")));
            Button(main, "BtnConnect", connectMain.ConnectButtonOnClick);

            var connectedPanel = Child(go, "Connected");
            Screens.Animation(connectedPanel);
            var connected = connectedPanel.AddComponent<GUIConnected>();
            Engine.SetField(connected, "m_characterCamera", characterCamera);
            Engine.SetField(connected, "m_ticketsContainer", Child(connectedPanel, "Tickets"));
            Engine.SetField(connected, "m_setsContainer", Child(connectedPanel, "Sets"));
            Engine.SetField(connected, "m_particles", Child(connectedPanel, "Particles").AddComponent<ParticleSystem>());
            var use = Button(connectedPanel, "BtnUse", connected.UseButtonOnClick);
            use.gameObject.AddComponent<Animator>();
            Engine.SetField(connected, "m_buttonUse", use.gameObject);

            var feed = Child(go, "ShareFeed");
            Screens.Animation(feed);
            var shareFeed = feed.AddComponent<GUIShareFeed>();
            Engine.SetField(shareFeed, "m_message", Child(feed, "Message").AddComponent<InputField>());
            Engine.SetField(shareFeed, "image", Child(feed, "Picture").AddComponent<Image>());
            Engine.SetField(shareFeed, "m_bg", Child(feed, "Background").AddComponent<Image>());
            Button(feed, "BtnShare", shareFeed.ShareButtonOnClick);
            Button(feed, "BtnShareImage", shareFeed.ShareImageButtonOnClick);

            foreach (var panel in new[] { levels, main, connectedPanel, feed }) panel.SetActive(false);
            Engine.SetField(screen, "m_subGuis", new GUIBase[] { connectLevels, connectMain, connected, shareFeed });
        });
    }

    /// <summary>The cross-promotion manager's view prefabs: the interstitial shown over the main menu and the load screen's double view.</summary>
    public static List<ACPView> CrossPromotionViews() => new List<ACPView> { InterstitialView(), DoubleView() };

    /// <summary>The information panel the cross-promotion views open.</summary>
    public static GameObject CrossPromotionInfoPanel() => Engine.CreatePrefab("CrossPromotionInfoPanel", go => go.AddComponent<RectTransform>());

    /// <summary>
    /// InterstitialCPView: one layout per screen orientation (size Small, inactive until the view picks one), each with a
    /// portrait and a landscape panel holding the icon and the install, close and information buttons (the view wires
    /// them to the ad it shows).
    /// </summary>
    static InterstitialCPView InterstitialView()
    {
        InterstitialCPView view = null;
        Engine.CreatePrefab("InterstitialCP", go =>
        {
            view = go.AddComponent<InterstitialCPView>();
            view.adType = AdType.Interstitial;
            var settings = new List<InterstitialCPView.ModeSetting>();
            foreach (var orientation in new[] { InterstitialCPView.Orientation.Vertical, InterstitialCPView.Orientation.Horizontal })
            {
                var layout = Child(go, "Small" + orientation);
                foreach (var panelName in new[] { "Vertical", "Horizontal" })
                {
                    var panel = Child(layout, panelName);
                    Child(panel, "Icon").AddComponent<Image>();
                    foreach (var button in new[] { "InstallButton", "CloseButton", "InfoButton" })
                        Button(panel, button, null);
                }
                settings.Add(new InterstitialCPView.ModeSetting { orientation = orientation, uiGo = layout.transform, sizeType = InterstitialMode.Small });
                layout.SetActive(false);
            }
            Engine.SetField(view, "m_InterstitialSetting", settings);
        });
        return view;
    }

    /// <summary>
    /// DoubleView: two slots, the continue button (hidden until the load is over), the information button and panel, and
    /// the games it can show ("MS2", "COW", "CAR"), each with its store page and button prefab.
    /// </summary>
    static DoubleView DoubleView()
    {
        var buttonPrefab = Engine.CreatePrefab("PromotionButton", go => { go.AddComponent<RectTransform>(); go.AddComponent<Image>(); go.AddComponent<Button>(); });
        var infoPanel = CrossPromotionInfoPanel();
        DoubleView view = null;
        Engine.CreatePrefab("DoubleView", go =>
        {
            view = go.AddComponent<DoubleView>();
            view.adType = AdType.LoadScreen;
            Engine.SetField(view, "m_Position1", Child(go, "Position1").GetComponent<RectTransform>());
            Engine.SetField(view, "m_Position2", Child(go, "Position2").GetComponent<RectTransform>());
            var next = Button(go, "ContinueButton", view.ContinueButtonOnClick);
            next.gameObject.SetActive(false);
            Engine.SetField(view, "m_ContinueButton", next.gameObject);
            Button(go, "InfoButton", view.ShowInfoPanel);
            Engine.SetField(view, "m_InfoPanel", infoPanel);
            var games = new List<DoubleView.DoubleSetting>();
            foreach (var id in new[] { "MS2", "COW", "CAR" })
                games.Add(new DoubleView.DoubleSetting { id = id, gameName = "Game " + id, fileName = id.ToLower() + ".png",
                    url = "https://play.google.com/store/apps/details?id=com.example." + id.ToLower(), prefab = buttonPrefab.GetComponent<Button>() });
            Engine.SetField(view, "m_DoubleSettings", games);
        });
        return view;
    }

    /// <summary>
    /// The achievements of the game's console (ids "achievement_&lt;name&gt;") under an "Achievements" child of go, with
    /// their AchievementManager: any product bought with coins, the tenth level completed (incremental), a race won.
    /// </summary>
    public static AchievementManager AddAchievements(GameObject go)
    {
        var achievements = new GameObject("Achievements");
        achievements.transform.SetParent(go.transform);
        var manager = achievements.AddComponent<AchievementManager>();
        var list = new List<Achievement>
        {
            Achievement<BuyAnyProductNoIAPAchievement>(achievements, "buy_any_product", false),
            Achievement<LevelCompleteAchievement>(achievements, "complete_level_10", true),
            Achievement<MultiplayerWonAchievement>(achievements, "win_race", false),
        };
        Engine.SetField(list[1], "m_level", 10);
        Engine.SetField(manager, "m_achievements", list);
        return manager;
    }

    static T Achievement<T>(GameObject parent, string id, bool incremental) where T : Achievement
    {
        var go = new GameObject(id);
        go.transform.SetParent(parent.transform);
        var achievement = go.AddComponent<T>();
        Engine.SetField(achievement, "m_achievementId", id);
        Engine.SetField(achievement, "m_isIncremental", incremental);
        var platformId = typeof(Achievement).GetField("_platformId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(achievement);
        Engine.SetField(platformId, "androidId", "achievement_" + id);
        return achievement;
    }
}
