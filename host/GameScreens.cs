// The screens of a run and of the missions map: prefabs with their serialized references (buttons wired as the
// inspector wires them), in the GUIManager's UIDataBase by ConstGUI id.
using System.Collections.Generic;
using System.Linq;
using BR.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Screens;

public static class GameScreens
{
    /// <summary>The screens of this part, by ConstGUI id.</summary>
    public static IEnumerable<(int id, GameObject prefab)> All() => new List<(int id, GameObject prefab)>
        {
            (ConstGUI.ingameEndless, InGameEndless()),
            (ConstGUI.revive, Revive()),
            (ConstGUI.counterDown, CounterDown()),
            (ConstGUI.gameoverEndless, GameOverEndless()),
            (ConstGUI.highScore, HighScore()),
            (ConstGUI.pauseEndless, PauseEndless()),
            (ConstGUI.basicTutorialIngame, TutorialEndless()),
            (ConstGUI.skateParkTutorial, TutorialSkatePark()),
            (ConstGUI.tutorialPopUpLvls, TutorialPopUp(true)),
            (ConstGUI.tutorialPopUpMP, TutorialPopUp(false)),
            (ConstGUI.levelsMenu, LevelsMenu()),
            (ConstGUI.busStation, BusStation()),
            (ConstGUI.selectLevel, SelectLevel()),
            (ConstGUI.ingameMissions, InGameMissions()),
            (ConstGUI.gameoverMissions, GameOverMissions()),
            (ConstGUI.pauseMissions, PauseMissions()),
        };

    /// <summary>GUIInGameEndless: best distance, the distance panel, and the in-game buttons (InGameButtons).</summary>
    public static GameObject InGameEndless() => Engine.CreatePrefab("GUIInGameEndless", go =>
    {
        var hud = go.AddComponent<GUIInGameEndless>();
        InGameButtons(go, hud);
        Engine.SetField(hud, "m_lastHighScoreText", Child(go, "HighScore").AddComponent<Text>());
        Engine.SetField(hud, "m_distancePanelAnimation", Animation(Child(go, "DistancePanel"), "NewHighScore"));
    });

    /// <summary>GUIInGameMissions: the in-game buttons (InGameButtons), the level's progress bar and the objective panel.</summary>
    public static GameObject InGameMissions() => Engine.CreatePrefab("GUIInGameMissions", go =>
    {
        var hud = go.AddComponent<GUIInGameMissions>();
        InGameButtons(go, hud);
        Engine.SetField(hud, "m_slidercontroller", LevelProgress(go));
        Engine.SetField(hud, "m_objectiveDescriptionAnimation", Animation(Child(go, "Objective"), "IngameMissionObjectiveIn", "IngameMissionObjectiveOut"));
    });

    /// <summary>A run's pause and start-boost buttons, the boost counter and the jetpack pickup the boost hands out.</summary>
    static void InGameButtons(GameObject go, GUIInGameOffline hud)
    {
        Engine.SetField(hud, "m_PauseButton", Button(go, "BtnPause", hud.PauseButtonOnClick).gameObject);
        var boost = Button(go, "BtnStartBoost", hud.StartBoostButtonOnClick);
        Engine.SetField(hud, "m_startBoostButton", boost.gameObject);
        Engine.SetField(hud, "m_imageCounter", Child(boost.gameObject, "Counter").AddComponent<Image>());
        Engine.SetField(hud, "m_jetpackPrefab", GameScenes.PowerUpPrefab(PowerUpType.Jetpack).GetComponent<Collectable>());
    }

    /// <summary>
    /// GUIRevive: the endless (index 0) and missions (index 1) panels, each with its timer, coin and video buttons; both
    /// start inactive until the screen shows the one its "index" names.
    /// </summary>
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
        endless.SetActive(false);
        missions.SetActive(false);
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
        Engine.SetField(counter, "m_animation", Animation(go, "ShowNumber"));
        Engine.SetField(counter, "m_nameAnimationShowNumber", "ShowNumber");
    });

    /// <summary>GUIGameOverEndless: the run's coins, the character pivot, double-coins panel, share, screenshot share, home and restart.</summary>
    public static GameObject GameOverEndless() => Engine.CreatePrefab("GUIGameOverEndless", go =>
    {
        var over = go.AddComponent<GUIGameOverEndless>();
        Engine.SetField(over, "m_pivotCharacter", Child(go, "PivotCharacter").transform);
        Engine.SetField(over, "m_textQuantityCoins", Child(go, "Coins").AddComponent<Text>());
        var doubleCoins = Child(go, "DoubleCoins");
        Engine.SetField(over, "m_animationContentDoubleCoins", Animation(doubleCoins, "DoubleCoinsDisable", "DoubleCoinsDisableInstant"));
        Engine.SetField(over, "nameAnimationDisable", "DoubleCoinsDisable");
        Engine.SetField(over, "nameAnimationDisableInstant", "DoubleCoinsDisableInstant");
        Button(doubleCoins, "BtnDoubleCoins", over.DoubleCoinsButtonOnClick);
        Engine.SetField(over, "m_shareButton", Button(go, "BtnShare", over.ShareButtonOnClick).gameObject);
        Button(go, "BtnShareScreen", over.ShareScreenshotOnClick);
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

    /// <summary>GUIPauseMissions: the sound and music toggles wired to its handlers, the level's progress and texts, resume, restart and home.</summary>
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

    /// <summary>GUITutorialEndless: one page per basic tutorial phase (crouch, jump, left, right, board) and the closing page.</summary>
    public static GameObject TutorialEndless() => Engine.CreatePrefab("GUITutorialEndless", go =>
    {
        var tutorial = go.AddComponent<GUITutorialEndless>();
        Engine.SetField(tutorial, "m_timeWaitToClose", 2f);
        Engine.SetField(tutorial, "m_GUITutorialPhase", new[] { "Crouch", "Jump", "MoveLeft", "MoveRight", "Board", "Done" }.Select(name => Page(go, name)).ToArray());
    });

    /// <summary>GUITutorialSkatePark: one page per skate park tutorial step (12, the last the closing page).</summary>
    public static GameObject TutorialSkatePark() => Engine.CreatePrefab("GUITutorialSkatePark", go =>
    {
        var tutorial = go.AddComponent<GUITutorialSkatePark>();
        Engine.SetField(tutorial, "m_timeWaitToClose", 2f);
        Engine.SetField(tutorial, "m_GUITutorialPhase", Enumerable.Range(1, 12).Select(i => Page(go, "Step" + i)).ToArray());
    });

    /// <summary>The popup that hands a new player over, once the basic tutorial is done, to the levels map (levels) or the multiplayer home.</summary>
    public static GameObject TutorialPopUp(bool levels) => Engine.CreatePrefab(levels ? "TutorialPopUpLvls" : "TutorialPopUpMP", go =>
    {
        var popup = go.AddComponent<TutorialPopupControl>();
        Engine.SetField(popup, "m_loadLevels", levels);
        Button(go, "BtnAccept", popup.AcceptButtonOnClick);
    });

    /// <summary>A tutorial page, hidden until its phase shows it.</summary>
    static GameObject Page(GameObject tutorial, string name)
    {
        var page = Child(tutorial, name);
        page.SetActive(false);
        return page;
    }

    /// <summary>
    /// GUILevelsMenu: the level map, a scroll view whose content holds the map's buttons in Catalogue.LevelsMap order
    /// (ButtonLevelSL for a level: stars, padlock, number; ButtonBusStationSL for a bus station), and the current-level
    /// indicator.
    /// </summary>
    public static GameObject LevelsMenu()
    {
        var indicator = Engine.CreatePrefab("CurrentLevelIndicator", go =>
            Animation(go, "AnimIdleLevelIndicator", "AnimActiveLevelIndicator", "AnimDisableLevelIndicator"));
        return Engine.CreatePrefab("GUILevelsMenu", go =>
        {
            var menu = go.AddComponent<GUILevelsMenu>();
            var scroll = Child(go, "Scroll");
            scroll.AddComponent<Image>();
            var scrollRect = scroll.AddComponent<ScrollRect>();
            var content = Child(Child(scroll, "Viewport"), "Content");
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
            for (int i = 0; i < Catalogue.LevelsMap.Length; i++)
            {
                string id = Catalogue.LevelsMap[i];
                var button = Child(content, id.Replace("City1/", ""));
                button.transform.localPosition = new Vector3(0f, 200f * i, 0f);
                button.AddComponent<Image>();
                var uiButton = button.AddComponent<Button>();
                if (id.StartsWith("City1/BS")) StationButton(button, id, uiButton);
                else LevelButton(button, id);
            }
        });
    }

    static void LevelButton(GameObject go, string levelId)
    {
        var level = go.AddComponent<ButtonLevelSL>();
        Engine.SetField(level, "m_idLevel", levelId);
        Engine.SetField(level, "m_starsController", Stars(go));
        Engine.SetField(level, "m_goBgStars", Child(go, "BgStars"));
        var padlock = Child(go, "Lock");
        Engine.SetField(level, "m_goLock", padlock);
        Engine.SetField(level, "m_animationIconLock", Animation(padlock, "UnlockPadlock", "AnimationPressPadlockLock"));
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
        Engine.SetField(station, "m_animationTicket", Animation(Child(go, "Ticket"), "OpenTicketLevelMenu"));
        Engine.SetField(station, "m_lightingAnimation", Animation(Child(go, "Lighting"), "IdleLighting_BusStation", "StartLighting_BusStation"));
        var setPart = Child(go, "SetPart");
        Engine.SetField(station, "m_setPartIcon", setPart.AddComponent<Image>());
        Engine.SetField(station, "m_setPartobj", setPart);
        Engine.AddPersistentListener(button.onClick, station.OnClick);
    }

    /// <summary>
    /// GUIBusStation: three tickets (each a button that picks it, its scratch card – a UIBrush fed by the drag events of
    /// its EventTrigger), the prize's render rig, title, description and close.
    /// </summary>
    public static GameObject BusStation() => Engine.CreatePrefab("GUIBusStation", go =>
    {
        go.AddComponent<RectTransform>();
        var station = go.AddComponent<GUIBusStation>();
        Animation(go, "ShowGiftBusStation", "TicketSelected");
        Engine.SetField(station, "m_textTitle", Label(go, "Title"));
        Engine.SetField(station, "m_textDescription", Label(go, "Description"));
        Engine.SetField(station, "m_cameraRender", Engine.CreatePrefab("CameraRenderGift", r =>
        {
            Animation(Child(r, "Pivot"), "RotatePivot");
            Child(r, "Camera").AddComponent<Camera>();
        }));
        var tickets = new Animation[3];
        var brushes = new UIBrush[3];
        for (int i = 0; i < 3; i++)
        {
            var ticket = Child(go, "Ticket" + (i + 1));
            ticket.transform.localPosition = new Vector3(100f * (i - 1), 0f, 0f);
            tickets[i] = Animation(ticket, "Ticket" + (i + 1), "TicketClose", "TicketComplete");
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

    /// <summary>GUISelectLevel: the level's best stars, its title and objective, continue and close.</summary>
    public static GameObject SelectLevel() => Engine.CreatePrefab("GUISelectLevel", go =>
    {
        var popup = go.AddComponent<GUISelectLevel>();
        Engine.SetField(popup, "m_progressController", ProgressBar(go));
        Engine.SetField(popup, "m_titleString", Label(go, "Title"));
        Engine.SetField(popup, "m_descriptionString", Label(go, "Description"));
        Button(go, "BtnContinue", popup.ContinueButtonOnClick);
        Button(go, "BtnClose", popup.CloseButtonOnClick);
    });

    /// <summary>GUIGameOverMissions: the stars of the run, continue (on a win), home, restart and the share buttons.</summary>
    public static GameObject GameOverMissions() => Engine.CreatePrefab("GUIGameOverMissions", go =>
    {
        var over = go.AddComponent<GUIGameOverMissions>();
        Engine.SetField(over, "m_progressController", ProgressBar(go));
        Engine.SetField(over, "m_buttonContinue", Button(go, "BtnContinue", over.ContinueButtonOnClick).gameObject);
        Engine.SetField(over, "m_buttonHome", Button(go, "BtnHome", over.HomeButtonOnClick).gameObject);
        Button(go, "BtnRestart", over.RestartButtonOnClick);
        Engine.SetField(over, "m_shareButton", Button(go, "BtnShare", over.ShareButtonOnClick).gameObject);
        Engine.SetField(over, "m_shareScreenBtn", Button(go, "BtnShareScreen", over.ShareScreenOnClick).gameObject);
        Engine.SetField(over, "m_titleString", Label(go, "Title"));
        Engine.SetField(over, "m_descriptionString", Label(go, "Description"));
    });

    /// <summary>A star progress bar (ProgressController): the level's 0..3 slider with its points, and three stars.</summary>
    static ProgressController ProgressBar(GameObject parent)
    {
        var go = Child(parent, "Progress");
        var progress = go.AddComponent<ProgressController>();
        Engine.SetField(progress, "m_sliderController", LevelProgress(go));
        Engine.SetField(progress, "m_starsController", Stars(go));
        return progress;
    }

    /// <summary>A level's progress slider (0..3) with its three points, each lit by its animation.</summary>
    static SliderController LevelProgress(GameObject parent)
    {
        var go = Child(parent, "LevelProgress");
        var slider = go.AddComponent<Slider>();
        slider.maxValue = 3f;
        var progress = go.AddComponent<SliderController>();
        Engine.SetField(progress, "m_slider", slider);
        Engine.SetField(progress, "m_pointsAnimated", Enumerable.Range(1, 3).Select(i => Animation(Child(go, "Point" + i), "StarOn").gameObject).ToArray());
        return progress;
    }

    /// <summary>Three stars (StarsController.m_stars), each shown by its animation.</summary>
    static StarsController Stars(GameObject parent)
    {
        var go = Child(parent, "Stars");
        var stars = go.AddComponent<StarsController>();
        Engine.SetField(stars, "m_stars", Enumerable.Range(1, 3).Select(i => Animation(Child(go, "Star" + i), "StarOn").gameObject).ToArray());
        return stars;
    }

    static Sprite Sprite(string name) => Resources.Load<Sprite>("UI/Sprites/" + name);
}
