using System.Linq;
using BR;
using BR.Store;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A player's input in a run: starting one from the main menu, the touches and swipes, and the contacts the engine's
/// physics would send (the stand-in has no physics).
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

    /// <summary>The character's collider enters the trigger (a pickup, a coin, a spring, a section).</summary>
    public static void Touch(BusRushCharacter character, Component trigger) =>
        trigger.gameObject.SendMessage("OnTriggerEnter", (Collider)character.motor.collider);

    /// <summary>The character's collider leaves the trigger.</summary>
    public static void Leave(BusRushCharacter character, Component trigger) =>
        trigger.gameObject.SendMessage("OnTriggerExit", (Collider)character.motor.collider);

    /// <summary>The character runs into the collider: the collision the engine sends to the character's object.</summary>
    public static void Hit(BusRushCharacter character, Collider obstacle) =>
        character.gameObject.SendMessage("OnCollisionEnter", new Collision(character.motor.collider, obstacle, character.motor.velocity));

    /// <summary>
    /// The character, switching lanes, runs sideways into the collider: once the body moves sideways (the motor's next
    /// physics step), the contact that faces against the switch.
    /// </summary>
    public static void SideHit(BusRushCharacter character, Collider obstacle)
    {
        Assert.True(Engine.RunUntil(() => character.motor.velocity.x != 0f, 0.1f), "the runner is not switching lanes");
        Vector3 side = character.transform.right * -Mathf.Sign(character.motor.velocity.x);
        var contact = new ContactPoint(character.transform.position - side * 0.5f, side, character.motor.collider, obstacle);
        character.gameObject.SendMessage("OnCollisionEnter", new Collision(obstacle, character.transform.right * character.motor.velocity.x, contact));
    }

    /// <summary>The nearest obstacle the spawner laid (a solid collider on the "Obstacle" layer).</summary>
    public static Collider Barrier() => Object.FindObjectsOfType<BoxCollider>()
        .Where(c => !c.isTrigger && c.gameObject.layer == LayerMask.NameToLayer("Obstacle")).OrderBy(c => c.transform.position.z).First();

    /// <summary>The coins laid along the path, nearest first.</summary>
    public static Coin[] Coins() => Object.FindObjectsOfType<Coin>().OrderBy(c => c.transform.position.z).ToArray();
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
