// The screens: prefabs with their serialized references (buttons wired as the inspector wires them), put under
// Resources where the GUIManager's UIDataBase finds them by ConstGUI id.
using System;
using System.Collections.Generic;
using System.Linq;
using BR.UI;
using BR.UI.Multiplayer;
using Bus.DAO;
using DAO;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Screens
{
    /// <summary>The UIDataBase of the GUIManager: every screen prefab below, registered at "UI/&lt;name&gt;" by its ConstGUI id.</summary>
    public static UIDataBase CreateDataBase() => CreateDataBase(new List<(int id, GameObject prefab)>
        {
            (ConstGUI.mainMenu, MainMenu()),
            (ConstGUI.popupGeneric, PopupGeneric()),
            (ConstGUI.loadingIngame, LoadingIngame()),
            (ConstGUI.changeOrientation, ChangeOrientation()),
            (ConstGUI.ingameEndless, InGameEndless()),
            (ConstGUI.levelsMenu, LevelsMenu()),
            (ConstGUI.selectLevel, SelectLevel()),
            (ConstGUI.multiplayerHome, MultiplayerHome()),
        });

    /// <summary>A UIDataBase of those screen prefabs (each registered at "UI/&lt;name&gt;" by its ConstGUI id); it becomes DataBase.</summary>
    public static UIDataBase CreateDataBase(IEnumerable<(int id, GameObject prefab)> screens)
    {
        DataBase = Engine.CreateAsset<UIDataBase>(db => db.data = new List<UIData>());
        foreach (var (id, prefab) in screens) Register(id, prefab);
        return DataBase;
    }

    /// <summary>The UIDataBase a GUIManager was last given (null before Main loads).</summary>
    public static UIDataBase DataBase { get; private set; }

    /// <summary>Puts a screen prefab in that database under id (at "UI/&lt;name&gt;"); it wins over an earlier one with that id.</summary>
    public static void Register(int id, GameObject prefab)
    {
        Engine.RegisterResource("UI/" + prefab.name, prefab);
        var data = new UIData { id = id };
        Engine.SetField(data, "m_ui", new Asset("UI/" + prefab.name));
        DataBase.data.Add(data);
    }

    /// <summary>
    /// GUIMainMenu: the mode buttons (named as GUIMainMenuButtonsTest and the analytics know them), ordered and gated by
    /// GUIMainMenuButtonsTest, the multiplayer button with its MultiplayerButtonLock, the shop and settings buttons.
    /// </summary>
    public static GameObject MainMenu() => Engine.CreatePrefab("GUIMainMenu", go =>
    {
        var menu = go.AddComponent<GUIMainMenu>();
        var modes = Child(go, "ButtonsPanel");
        var endless = Button(modes, "BtnModeEndless", menu.ButtonInfinity);
        var levels = Button(modes, "BtnModeLevels", menu.ButtonLevelsMenu);
        var multiplayer = Button(modes, "BtnModeMultiplayer", menu.ButtonMultiplayerMenu);
        var snake = Button(modes, "BtnMiniGameSnake", menu.ButtonSnakeMiniGame);
        var order = modes.AddComponent<GUIMainMenuButtonsTest>();
        Engine.SetField(order, "m_multiplayerButton", multiplayer.transform);
        Engine.SetField(order, "m_menuButtons", new[] { endless.transform, levels.transform, multiplayer.transform, snake.transform });

        var buttonLock = multiplayer.gameObject.AddComponent<MultiplayerButtonLock>();
        var image = multiplayer.GetComponent<Image>();
        var lighting = Child(multiplayer.gameObject, "Lighting");
        lighting.SetActive(false);
        Engine.SetField(buttonLock, "m_LockMaterial", new Material(Shader.Find("UI/Grayscale")));
        Engine.SetField(buttonLock, "m_LockColor", new Color(0.5f, 0.5f, 0.5f, 1f));
        Engine.SetField(buttonLock, "m_GraphicChangeMaterial", new Graphic[] { image });
        Engine.SetField(buttonLock, "m_GraphicChangeColor", new Graphic[] { image });
        Engine.SetField(buttonLock, "m_Animation", multiplayer.gameObject.AddComponent<Animation>());
        Engine.SetField(buttonLock, "m_AnimationName", "MultiplayerUnlock");
        Engine.SetField(buttonLock, "m_Lightings", new[] { lighting });
        Engine.SetField(menu, "m_MultiplayerButtonLock", buttonLock);

        Button(go, "BtnShop", menu.ButtonShopOnClick);
        Button(go, "BtnConsumableShop", menu.ButtonConsumableShopOnClick);
        Button(go, "BtnCustomShop", menu.ButtonShopCustomOnClick);
        Button(go, "BtnConfig", menu.ButtonConfigOnClick);
    });

    /// <summary>
    /// GUIPopupsGenerics: one panel per ConstGUI.PopupGeneric index (accept with or without title, yes/no with or without
    /// title, notification), each with its texts and buttons.
    /// </summary>
    public static GameObject PopupGeneric() => Engine.CreatePrefab("GUIPopupsGenerics", go =>
    {
        go.AddComponent<GUIPopupsGenerics>();
        AcceptPanel(go, "AcceptNoTitle", false);
        AcceptPanel(go, "AcceptWithTitle", true);
        YesNoPanel(go, "NoYesWithTitle", true);
        var notification = Child(go, "Notification").AddComponent<GUIPopupGenericNotification>();
        Engine.SetField(notification, "m_descriptionText", Label(notification.gameObject, "Description"));
        AcceptPanel(go, "AcceptNoTitleFacebook", false);
        AcceptPanel(go, "UnlockModeNoTitle", false);
        YesNoPanel(go, "SelectOptionConsent", true);
        YesNoPanel(go, "NoYesWithoutTitle", false);
    });

    static void AcceptPanel(GameObject popup, string name, bool title)
    {
        var panel = Child(popup, name).AddComponent<GUIAcceptInfo>();
        if (title) Engine.SetField(panel, "m_titleText", Label(panel.gameObject, "Title"));
        Engine.SetField(panel, "m_descriptionText", Label(panel.gameObject, "Description"));
        Button(panel.gameObject, "BtnAccept", panel.AcceptButtonOnClick);
    }

    static void YesNoPanel(GameObject popup, string name, bool title)
    {
        var panel = Child(popup, name).AddComponent<GUIPopupGenericYesNo>();
        if (title) Engine.SetField(panel, "m_titleText", Label(panel.gameObject, "Title"));
        Engine.SetField(panel, "m_descriptionText", Label(panel.gameObject, "Description"));
        Button(panel.gameObject, "BtnYes", panel.YesButtonOnClick);
        Button(panel.gameObject, "BtnNo", panel.NoButtonOnClick);
    }

    /// <summary>GUILoadingIngame: the 3D preview rig (a "Pivot" and its camera) it shows the running character in, and the flat material.</summary>
    public static GameObject LoadingIngame()
    {
        var rig = Engine.CreatePrefab("CameraRender", go =>
        {
            var pivot = Child(go, "Pivot");
            Child(go, "Camera").AddComponent<Camera>();
        });
        return Engine.CreatePrefab("GUILoadingIngame", go =>
        {
            var loading = go.AddComponent<GUILoadingIngame>();
            Engine.SetField(loading, "m_cameraRender", rig);
            Engine.SetField(loading, "m_flatMaterial", new Material(Shader.Find("Unlit/Color")));
        });
    }

    /// <summary>GUIChangeOrientation: the portrait and landscape indicators with their labels, and its animator.</summary>
    public static GameObject ChangeOrientation() => Engine.CreatePrefab("GUIChangeOrientation", go =>
    {
        var screen = go.AddComponent<GUIChangeOrientation>();
        Engine.SetField(screen, "m_animator", go.AddComponent<Animator>());
        var portrait = Child(go, "Portrait");
        portrait.AddComponent<Text>();
        portrait.AddComponent<Language.Components.StringLanguageSettings>();
        var landscape = Child(go, "LandscapeLeft");
        landscape.AddComponent<Text>();
        landscape.AddComponent<Language.Components.StringLanguageSettings>();
        Engine.SetField(screen, "m_portraitIcon", portrait);
        Engine.SetField(screen, "m_landscapeLeftIcon", landscape);
    });

    /// <summary>GUIInGameEndless: pause and start-boost buttons, the boost counter, the jetpack the boost hands out, the high score.</summary>
    public static GameObject InGameEndless()
    {
        var jetpack = Engine.CreatePrefab("Jetpack", go =>
            Engine.SetField(go.AddComponent<Collectable>(), "m_collectableEventId", (uint)(ID)BusEvent.CollectableEvents.Jetpack));
        return Engine.CreatePrefab("GUIInGameEndless", go =>
        {
            var hud = go.AddComponent<GUIInGameEndless>();
            Engine.SetField(hud, "m_PauseButton", Button(go, "BtnPause", hud.PauseButtonOnClick).gameObject);
            var boost = Button(go, "BtnStartBoost", hud.StartBoostButtonOnClick);
            Engine.SetField(hud, "m_startBoostButton", boost.gameObject);
            Engine.SetField(hud, "m_imageCounter", Child(boost.gameObject, "Counter").AddComponent<Image>());
            Engine.SetField(hud, "m_jetpackPrefab", jetpack.GetComponent<Collectable>());
            Engine.SetField(hud, "m_lastHighScoreText", Child(go, "HighScore").AddComponent<Text>());
            Engine.SetField(hud, "m_distancePanelAnimation", Child(go, "DistancePanel").AddComponent<Animation>());
        });
    }

    /// <summary>
    /// GUILevelsMenu: the level map, a scroll view whose content holds one ButtonLevelSL per level of city 1 (stars,
    /// padlock, number), and the current-level indicator.
    /// </summary>
    public static GameObject LevelsMenu()
    {
        var indicator = Engine.CreatePrefab("CurrentLevelIndicator", go => Animation(go, "AnimActiveLevelIndicator", "AnimIdleLevelIndicator"));
        return Engine.CreatePrefab("GUILevelsMenu", go =>
        {
            var menu = go.AddComponent<GUILevelsMenu>();
            var scroll = Child(go, "Scroll");
            scroll.AddComponent<Image>();
            var scrollRect = scroll.AddComponent<ScrollRect>();
            var viewport = Child(scroll, "Viewport");
            var content = Child(viewport, "Content");
            scrollRect.content = content.GetComponent<RectTransform>();
            var mover = scroll.AddComponent<ScrollMoveToItem>();
            Engine.SetField(mover, "m_transformContainerButton", content.GetComponent<RectTransform>());
            Engine.SetField(mover, "m_scrollRect", scrollRect);
            Engine.SetField(mover, "m_easeMovement", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));
            var currentLevel = go.AddComponent<CurrentLevelIndicator>();
            Engine.SetField(currentLevel, "m_animIndicatorNormal", indicator.GetComponent<Animation>());
            Engine.SetField(currentLevel, "m_animIndicatorFacebook", indicator.GetComponent<Animation>());
            Engine.SetField(menu, "m_scrollMoveToItem", mover);
            Engine.SetField(menu, "m_currentLevelIndicator", currentLevel);
            Engine.SetField(menu, "m_contentButtons", content.transform);
            for (int i = 0; i < Catalogue.LevelCount; i++)
            {
                var button = Child(content, "Level" + i);
                button.transform.localPosition = new Vector3(0f, 200f * i, 0f);
                var image = button.AddComponent<Image>();
                button.AddComponent<Button>();
                var level = button.AddComponent<ButtonLevelSL>();
                Engine.SetField(level, "m_idLevel", "City1\\Level" + i);
                Engine.SetField(level, "m_image", image);
                var stars = Child(button, "Stars");
                var starsController = stars.AddComponent<StarsController>();
                Engine.SetField(starsController, "m_animationStars", new[] { 1, 2, 3 }.Select(n => Animation(Child(stars, "Star" + n))).ToArray());
                Engine.SetField(level, "m_starsController", starsController);
                Engine.SetField(level, "m_goBgStars", Child(button, "BgStars"));
                var padlock = Child(button, "Lock");
                Engine.SetField(level, "m_goLock", padlock);
                Engine.SetField(level, "m_animationIconLock", Animation(padlock, "AnimationPressPadlockLock"));
                Engine.SetField(level, "lvlNumber", Child(button, "Number"));
                Engine.SetField(level, "lvlPanel", Child(button, "Panel"));
            }
        });
    }

    /// <summary>
    /// GUIMultiplayerHome: the pickup items (an icon per multiplayer consumable), the three pickup slots, the preview
    /// camera rig, the nickname and free-boxes texts, the quick-match and random-pickups buttons, and its feedback hints.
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
            Engine.SetField(feedback, "m_PhaseCondition", new BR.FeedbackHomeMultiplayer.PhaseConditions[0]);
            Engine.SetField(home, "m_feedbackHome", feedback);

            var icons = go.AddComponent<ItemsIDforUI>();
            var types = new[] { MultiplayerConsumableType.Mine, MultiplayerConsumableType.Bubble, MultiplayerConsumableType.Bazooka,
                MultiplayerConsumableType.SpeedBoost, MultiplayerConsumableType.UltimateOrb };
            Engine.SetField(icons, "m_listIds", types.Select(t => t.ToString()).ToList());
            Engine.SetField(icons, "m_listObjects", types.Select(t => (UnityEngine.Object)Resources.Load<Sprite>("UI/Pickups/" + t)).ToList());
            Engine.SetField(home, "m_pickupsIconsUI", icons);

            var items = Child(go, "Items");
            var item = Child(items, "ItemBase");
            item.AddComponent<Image>();
            var itemButton = item.AddComponent<BR.UI.Multiplayer.GUIButtonItemMultiplayer>();
            Engine.SetField(itemButton, "m_numberAvailable", Child(item, "Number").AddComponent<Text>());
            Engine.SetField(itemButton, "m_imageItemSelected", Child(item, "Icon").AddComponent<Image>());
            item.SetActive(false);
            Engine.SetField(home, "m_itemBase", itemButton);
            Engine.SetField(home, "m_transformContent", items.GetComponent<RectTransform>());
            Engine.SetField(home, "m_animationAddItems", Animation(items, "HideItemAvailable", "ShowItemAvailable"));
            var drag = Child(go, "DragButton").AddComponent<Image>();
            drag.gameObject.SetActive(false);
            Engine.SetField(home, "m_dragButton", drag);

            Engine.SetField(home, "m_pickupButtons", new[] { 0, 1, 2 }.Select(i =>
            {
                var slot = Child(go, "PickupSlot" + i);
                slot.AddComponent<Image>();
                var pickup = slot.AddComponent<BR.UI.Multiplayer.GUIButtonPickup>();
                Engine.SetField(pickup, "m_indexSlot", i);
                Engine.SetField(pickup, "m_pickupIconSelected", Child(slot, "Icon").AddComponent<Image>());
                Engine.SetField(pickup, "m_bgSelect", Child(slot, "Selected").AddComponent<Image>());
                return pickup;
            }).ToArray());

            Engine.SetField(home, "m_goCamera", rig);
            Engine.SetField(home, "m_shadowMaterial", new Material(Shader.Find("Unlit/Transparent")));
            Engine.SetField(home, "m_greyScaleMaterial", new Material(Shader.Find("UI/Grayscale")));
            Engine.SetField(home, "m_colorDisable", new Color(0.5f, 0.5f, 0.5f, 1f));
            var freeBoxes = Child(go, "PickupsFree");
            Engine.SetField(home, "m_pickupsFreePanel", freeBoxes);
            Engine.SetField(home, "m_pickupsFreeQuantityText", Child(freeBoxes, "Quantity").AddComponent<Text>());
            Engine.SetField(home, "m_userNameText", Child(go, "UserName").AddComponent<Text>());
            var random = Child(go, "BtnRandomPickups").AddComponent<Image>();
            var quickMatch = Child(go, "BtnQuickMatch").AddComponent<Image>();
            Engine.SetField(home, "m_randomPuckupButtonToDisable", new List<Graphic> { random });
            Engine.SetField(home, "m_colorRandomPickupButtonToDisable", new List<Graphic> { random });
            Engine.SetField(home, "m_quickMatchToDisable", new List<Graphic> { quickMatch });
            Engine.SetField(home, "m_colorQuickMatchButtonToDisable", new List<Graphic> { quickMatch });
        });
    }

    /// <summary>GUISelectLevel: the level's title and objective, its star progress (slider and stars), continue and close.</summary>
    public static GameObject SelectLevel() => Engine.CreatePrefab("GUISelectLevel", go =>
    {
        var popup = go.AddComponent<GUISelectLevel>();
        Engine.SetField(popup, "m_titleString", Label(go, "Title"));
        Engine.SetField(popup, "m_descriptionString", Label(go, "Description"));
        Engine.SetField(popup, "m_progressController", ProgressBar(go));
        Button(go, "BtnContinue", popup.ContinueButtonOnClick);
        Button(go, "BtnClose", popup.CloseButtonOnClick);
    });

    /// <summary>A star progress bar: a 0..3 slider with its three points and three stars.</summary>
    static ProgressController ProgressBar(GameObject parent)
    {
        var go = Child(parent, "Progress");
        var slider = Child(go, "Slider").AddComponent<Slider>();
        slider.maxValue = 3f;
        var sliderController = slider.gameObject.AddComponent<SliderController>();
        Engine.SetField(sliderController, "m_slider", slider);
        Engine.SetField(sliderController, "m_pointsAnimated", new[] { 1, 2, 3 }.Select(i => Animation(Child(slider.gameObject, "Point" + i)).gameObject).ToArray());
        var stars = Child(go, "Stars").AddComponent<StarsController>();
        Engine.SetField(stars, "m_animationStars", new[] { 1, 2, 3 }.Select(i => Animation(Child(stars.gameObject, "Star" + i))).ToArray());
        var progress = go.AddComponent<ProgressController>();
        Engine.SetField(progress, "m_sliderController", sliderController);
        Engine.SetField(progress, "m_starsController", stars);
        return progress;
    }

    /// <summary>An Animation with clips of those names (half a second each).</summary>
    static Animation Animation(GameObject go, params string[] clips)
    {
        var animation = go.AddComponent<Animation>();
        foreach (var name in clips) animation.AddClip(new AnimationClip { name = name, length = 0.5f }, name);
        animation.clip = animation.GetClip(clips.Length > 0 ? clips[0] : null) ?? new AnimationClip { name = go.name, length = 0.5f };
        return animation;
    }

    /// <summary>A text with its language component (the id is set by the screen).</summary>
    public static Language.Components.StringTMSettings Label(GameObject parent, string name)
    {
        var go = Child(parent, name);
        go.AddComponent<TMPro.TextMeshProUGUI>();
        return go.AddComponent<Language.Components.StringTMSettings>();
    }

    /// <summary>A button (with its image) whose onClick the inspector points at call (none where call is null).</summary>
    public static Button Button(GameObject parent, string name, UnityAction call)
    {
        var go = Child(parent, name);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (call != null) Engine.AddPersistentListener(button.onClick, call);
        return button;
    }

    /// <summary>A UI child object (with its RectTransform) of parent.</summary>
    public static GameObject Child(GameObject parent, string name) => Scenes.Child(parent, name);
}
