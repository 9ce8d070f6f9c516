using System.Linq;
using BR.UI;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Shared steps of the main-menu tests: the start up to the menu, its buttons, the screens it shows.</summary>
public static class HomeScenes
{
    /// <summary>Boots from scene 0 to the open main menu (a first session: no popup).</summary>
    public static GUIMainMenu StartToMainMenu()
    {
        Assert.True(Program.StartToMainMenu());
        return Assert.IsType<GUIMainMenu>(GUIManager.instance.currentGUI);
    }

    /// <summary>The main menu's button of that name, as the player sees it.</summary>
    public static Button MenuButton(string name) =>
        Object.FindObjectOfType<GUIMainMenu>().GetComponentsInChildren<Button>(true).Single(b => b.name == name);

    /// <summary>Presses the menu button of that name.</summary>
    public static void Press(string name) => MenuButton(name).onClick.Invoke();

    /// <summary>Runs frames until the scene of that name is the active one.</summary>
    public static bool RunToScene(string name, float maxSeconds = 10f) =>
        Engine.RunUntil(() => SceneManager.GetActiveScene().name == name, maxSeconds);

    /// <summary>The screen ids on GUIManager's stack, bottom first.</summary>
    public static int[] Stack() => GUIManager.instance.guiStack.ToArray();
}
