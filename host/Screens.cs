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
    /// <summary>The UIDataBase of the GUIManager: every screen prefab of the game (below and in the *Screens files), registered at "UI/&lt;name&gt;" by its ConstGUI id.</summary>
    public static UIDataBase CreateDataBase() => CreateDataBase(All().Concat(GameScreens.All()).Concat(StoreScreens.All())
        .Concat(SettingsScreens.All()).Concat(ServicesScreens.All()).Concat(MultiplayerScreens.All()));

    /// <summary>The menu's screens and those every part opens: main menu, generic popups, loading screen, orientation notice.</summary>
    static IEnumerable<(int id, GameObject prefab)> All() => new List<(int id, GameObject prefab)>
        {
            (ConstGUI.mainMenu, MainMenu()),
            (ConstGUI.popupGeneric, PopupGeneric()),
            (ConstGUI.loadingIngame, LoadingIngame()),
            (ConstGUI.changeOrientation, ChangeOrientation()),
        };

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
    /// GUIMainMenuButtonsTest, the multiplayer button with its MultiplayerButtonLock, the shop and settings buttons, the
    /// prize-ticket button (MainMenuTicketButton).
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

        // The prize-ticket button: its counter, animator (in, out, AddTicket) and the new-tickets text.
        var ticketButton = Button(go, "BtnTicket", null);
        var ticket = ticketButton.gameObject.AddComponent<MainMenuTicketButton>();
        var animator = ticketButton.gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController
            { animationClips = new[] { "in", "out", "AddTicket" }.Select(n => new AnimationClip { name = n, length = 0.5f }).ToArray() };
        Engine.SetField(ticket, "m_QuantityText", Child(ticketButton.gameObject, "Quantity").AddComponent<TMPro.TextMeshProUGUI>());
        Engine.SetField(ticket, "m_NewTicketText", Label(ticketButton.gameObject, "NewTickets"));
        Engine.SetField(ticket, "m_Animators", new[] { animator });
        Engine.SetField(ticket, "m_AddTicketText", Child(ticketButton.gameObject, "AddTicket"));
        Engine.AddPersistentListener(ticketButton.onClick, ticket.TicketButtonOnClick);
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

    /// <summary>
    /// GUILoadingIngame: the 3D preview rig (a "Pivot" and its camera) it shows the running character in, the flat
    /// material, and its show and hide animation (it stays on screen while the next screen opens over it).
    /// </summary>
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
            TransitionAnimator(go);
        });
    }

    /// <summary>
    /// A GUITransitionAnimator and its animator, whose controller waits in "Waiting" and plays "Show" or "Hide" (a fifth of
    /// a second) on that trigger, then waits again.
    /// </summary>
    public static GUITransitionAnimator TransitionAnimator(GameObject go)
    {
        var transition = go.AddComponent<GUITransitionAnimator>();
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { "Waiting", "Show", "Hide" }.Select(n => new AnimationClip { name = n, length = 0.2f }).ToArray(),
            defaultState = "Waiting",
            transitions = new[]
            {
                new AnimatorTransition { trigger = "Show", to = "Show" },
                new AnimatorTransition { trigger = "Hide", to = "Hide" },
                new AnimatorTransition { from = "Show", to = "Waiting" },
                new AnimatorTransition { from = "Hide", to = "Waiting" },
            },
        };
        Engine.SetField(transition, "m_animator", animator);
        return transition;
    }

    /// <summary>GUIChangeOrientation: a UI root (its RectTransform), the portrait and landscape indicators with their labels, and its animator.</summary>
    public static GameObject ChangeOrientation() => Engine.CreatePrefab("GUIChangeOrientation", go =>
    {
        go.AddComponent<RectTransform>();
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

    /// <summary>An Animation with clips of those names (half a second each).</summary>
    public static Animation Animation(GameObject go, params string[] clips)
    {
        var animation = go.AddComponent<Animation>();
        foreach (var name in clips) animation.AddClip(new AnimationClip { name = name, length = 0.5f }, name);
        animation.clip = animation.GetClip(clips.Length > 0 ? clips[0] : null) ?? new AnimationClip { name = go.name, length = 0.5f };
        return animation;
    }

    /// <summary>A texture of width × height pixels of one colour.</summary>
    public static Texture2D Texture(int width, int height, Color color)
    {
        var texture = new Texture2D(width, height);
        texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
        texture.Apply();
        return texture;
    }

    /// <summary>The object, made inactive (as the prefab holds it until the code shows it).</summary>
    public static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>A uGUI Text child of that name.</summary>
    public static Text Text(GameObject parent, string name) => Child(parent, name).AddComponent<Text>();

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
