using System.Linq;
using BR;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A player's input in a run: starting one from the main menu, the touches and swipes, and the lanes a player runs in
/// (the engine's physics moves the runner and sends what it meets: PhysicsSteps).
/// </summary>
public static class RunInput
{
    /// <summary>
    /// A player who has done the basic tutorial (saved before the start) starts the game, presses the menu's endless
    /// button and plays until the in-game screen is open; returns the run's rules. The engine's randomness starts from a
    /// fixed seed, so the run is the same each time (no try-a-set offer comes before it).
    /// </summary>
    public static EndlessGameRules StartEndlessRun()
    {
        Random.InitState(1);
        FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)TutorialPhase.Completed);
        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnModeEndless");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUIInGameEndless && GUIManager.instance.currentGUI.inputActive
            && EndlessGameRules.current != null && EndlessGameRules.current.character != null, 20f), "no endless run started; on top: " + GUIManager.instance.currentGUI);
        return EndlessGameRules.current;
    }

    /// <summary>
    /// A player who has done the basic tutorial (saved before the start) starts the game and presses the menu's
    /// missions button: the levels map opens.
    /// </summary>
    public static GUILevelsMenu OpenLevelsMenu()
    {
        FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)TutorialPhase.Completed);
        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnModeLevels");
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is GUILevelsMenu, 5f), "no levels map");
        return (GUILevelsMenu)GUIManager.instance.currentGUI;
    }

    /// <summary>Saved state: the player owns that many of the store's product (its stock as the store saves it).</summary>
    public static void Owns(string productId, float stock) =>
        FilePlayerPrefs.SetString("StoreProduct_" + productId, "{\"Stock\":\"" + stock + "\"}");

    /// <summary>Saved state: the player holds that much of the currency.</summary>
    public static void Holds(CurrencyType currency, float stock) =>
        FilePlayerPrefs.SetString("StoreCurrency_" + currency, "{\"Stock\":\"" + stock + "\"}");

    /// <summary>A swipe as the touch screen reports it: pressed at from, moved to to, released there (one frame each).</summary>
    public static void Swipe(Vector2 from, Vector2 to)
    {
        Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = from });
        Engine.Frame();
        Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = to });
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
    public static void Tap() => TapAt(500);

    /// <summary>A tap at that point of the screen (pressed, then released the next frame).</summary>
    public static void TapAt(float x) => Swipe(new Vector2(x, 500), new Vector2(x, 500));

    /// <summary>The runner swipes lane by lane until it runs in that lane (-1 left, 0 middle, 1 right).</summary>
    public static void ToLane(BusRushCharacter runner, int lane)
    {
        while (runner.currentLane != lane)
        {
            float from = runner.currentLane;
            if (lane < from) SwipeLeft();
            else SwipeRight();
            Assert.NotEqual(from, runner.currentLane);
        }
    }

    /// <summary>Runs until the runner is that far along the path.</summary>
    public static void RunTo(BusRushCharacter runner, float distance, float maxSeconds = 60f) =>
        Assert.True(Engine.RunUntil(() => runner.currentDistance >= distance, maxSeconds), "the runner did not get to " + distance + " m");

    /// <summary>
    /// The player runs in the lane given until condition holds (false after maxSeconds), stepping into a lane beside it
    /// while it passes what it avoids there (the colliders avoid picks, from 1 m behind to 12 m ahead).
    /// </summary>
    public static bool RunInLane(BusRushCharacter runner, int lane, System.Func<bool> condition, float maxSeconds, System.Func<Collider, bool> avoid = null) =>
        Engine.RunUntil(() =>
        {
            if (condition()) return true;
            int wanted = lane;
            if (avoid != null && Blocked(runner, lane, avoid))
                wanted = new[] { 0, -1, 1 }.Where(l => System.Math.Abs(l - lane) == 1).OrderBy(l => Blocked(runner, l, avoid)).First();
            if (runner.currentLane != wanted) ToLane(runner, wanted);
            return condition();
        }, maxSeconds);

    static bool Blocked(BusRushCharacter runner, int lane, System.Func<Collider, bool> avoid)
    {
        float z = runner.transform.position.z;
        return Object.FindObjectsOfType<Collider>().Any(c => c.enabled && c.gameObject.activeInHierarchy && avoid(c)
            && Mathf.RoundToInt(c.bounds.center.x / GameScenes.LaneDistance) == lane && c.bounds.max.z > z - 1f && c.bounds.min.z < z + 12f);
    }

    /// <summary>A barrier: a solid collider on the "Obstacle" layer.</summary>
    public static bool IsBarrier(Collider c) => !c.isTrigger && c.gameObject.layer == LayerMask.NameToLayer("Obstacle");

    /// <summary>The runner runs in the middle lane, where the barriers stand, into the next one: the run is lost.</summary>
    public static void RunIntoBarrier(BusRushCharacter runner) =>
        Assert.True(RunInLane(runner, 0, () => runner.isDead, 90f), "no barrier hit");

    /// <summary>The nearest barrier the spawner laid.</summary>
    public static Collider Barrier() => Object.FindObjectsOfType<Collider>().Where(IsBarrier).OrderBy(c => c.transform.position.z).First();
}

/// <summary>A player's presses on the screens.</summary>
public static class ScreenInput
{
    /// <summary>
    /// The player presses the button of that name on the screen on top, once its screen (or panel) takes input and a
    /// frame has passed (the screen's transition is over).
    /// </summary>
    public static void Press(string button)
    {
        Button found = null;
        Assert.True(Engine.RunUntil(() =>
        {
            var gui = GUIManager.instance.currentGUI;
            found = gui == null ? null : gui.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == button);
            return found != null && found.GetComponentInParent<GUIBase>().inputActive;
        }, 5f), "no button " + button + " taking input on " + GUIManager.instance.currentGUI);
        Engine.Frame();
        found.onClick.Invoke();
    }

    /// <summary>The object of that name on the screen on top, shown or hidden.</summary>
    public static GameObject Find(string name) =>
        GUIManager.instance.currentGUI.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    /// <summary>
    /// The player draws a finger over the card (at its local point; its middle if none): the drag the event system sends
    /// to what is under that screen point of the GUI camera, there while the card's image takes touches (its screen takes input).
    /// </summary>
    public static void Scratch(UIBrush card, Vector2? at = null)
    {
        Canvas.ForceUpdateCanvases();
        var camera = GameObject.Find("GUI Camera").GetComponent<Camera>();
        var rect = card.GetComponent<RectTransform>();
        Vector2 screen = camera.WorldToScreenPoint(rect.TransformPoint(at ?? rect.rect.center));
        Assert.True(card.GetComponent<Graphic>().raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(rect, screen, camera), "the card takes no touch at " + screen);
        var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = screen, dragging = true };
        Assert.True(UnityEngine.EventSystems.ExecuteEvents.Execute(card.gameObject, data, UnityEngine.EventSystems.ExecuteEvents.dragHandler), "nothing on the card takes a drag");
    }
}
