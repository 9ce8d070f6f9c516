// Input helpers of the debug tools' tests (J40): a debug build's start, and the presses on the overlay's buttons and on
// the buttons of the scenes it loads.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public static class DebugToolsInput
{
    /// <summary>A debug build's start (its boot scene holds the overlay), up to the open main menu.</summary>
    public static void StartDebugBuild()
    {
        Engine.IsDebugBuild = true;
        Assert.True(Program.StartToMainMenu());
    }

    /// <summary>The overlay's button of that name (panel or log buttons, the saved-values screen).</summary>
    public static Button OverlayButton(string name) =>
        Object.FindObjectOfType<DebugManager>().GetComponentsInChildren<Button>(true).Single(b => b.name == name);

    /// <summary>Presses an overlay button as the player does: it must be on screen.</summary>
    public static void Press(string name)
    {
        var button = OverlayButton(name);
        Assert.True(button.gameObject.activeInHierarchy, name + " is not on screen");
        button.onClick.Invoke();
    }

    /// <summary>Presses the button of that name in the scenes (not the overlay's).</summary>
    public static void PressInScene(string name) =>
        Object.FindObjectsOfType<Button>().Single(b => b.name == name && b.GetComponentInParent<DebugManager>() == null).onClick.Invoke();

    /// <summary>The overlay's child at that path ("DebugBase/Log"…).</summary>
    public static GameObject OverlayPart(string path) => Object.FindObjectOfType<DebugManager>().transform.Find(path).gameObject;

    /// <summary>The text the overlay's label of that button shows.</summary>
    public static string Caption(string button) => OverlayButton(button).GetComponentInChildren<Text>(true).text;

    /// <summary>What the on-screen log shows.</summary>
    public static string LogText() => OverlayPart("DebugBase/Log").GetComponent<Text>().text;
}
