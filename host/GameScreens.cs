// The screens of a run and of the missions map: prefabs with their serialized references (buttons wired as the
// inspector wires them), in the GUIManager's UIDataBase by ConstGUI id.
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
using static Screens;

public static class GameScreens
{
    /// <summary>The screens of this part, by ConstGUI id.</summary>
    public static IEnumerable<(int id, GameObject prefab)> All() => new List<(int id, GameObject prefab)>
        {
            (ConstGUI.ingameEndless, InGameEndless()),
            (ConstGUI.levelsMenu, LevelsMenu()),
            (ConstGUI.selectLevel, SelectLevel()),
        };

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

}
