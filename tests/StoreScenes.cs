// Input helpers of the store, customisation and reward tests (J16–J24): a later launch on saved data that time has
// moved on (a saved value changed as the passing time would), the presses on the screens' own buttons, and the
// accessors the asserts read. Saved stock and coins before the start: RunInput.Owns/Holds.
using System;
using System.Collections.Generic;
using System.Linq;
using BR.Store;
using BR.UI;
using Newtonsoft.Json;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public static class StoreScenes
{
    public static BusInventory Inventory => BusInventory.Instance;

    public static float Coins => Inventory.GetCurrencyStock(CurrencyType.virtualCoin);

    public static float Gems => Inventory.GetCurrencyStock(CurrencyType.premiumCoin);

    /// <summary>Changes one value of a product as the store saved it (edit: from the saved value, null if none; the other values stay).</summary>
    public static void EditSavedProduct(string productId, string key, Func<string, string> edit)
    {
        var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(FilePlayerPrefs.GetString("StoreProduct_" + productId, "{}"));
        values[key] = edit(values.TryGetValue(key, out var value) ? value : null);
        FilePlayerPrefs.SetString("StoreProduct_" + productId, JsonConvert.SerializeObject(values));
    }

    /// <summary>The screen GUIManager shows on top, once the frames of its opening have run.</summary>
    public static GUIBase Top => GUIManager.instance.currentGUI;

    /// <summary>Runs frames until screen id is on top of GUIManager's stack and has opened.</summary>
    public static T RunToScreen<T>(int id, float maxSeconds = 5f) where T : GUIBase
    {
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUIId == id, maxSeconds), "screen " + id + " not shown; stack "
            + string.Join(",", GUIManager.instance.guiStack) + "; log: " + string.Join(" | ", Engine.Log.Where(l => !l.StartsWith("Warning")).TakeLast(8)));
        Engine.Frames(3);
        return Assert.IsAssignableFrom<T>(GUIManager.instance.currentGUI);
    }

    /// <summary>The panel that shows of a screen made of panels (GUISubGUIBase): the active child screen.</summary>
    public static T Panel<T>(GUIBase screen) where T : GUIBase =>
        screen.GetComponentsInChildren<T>(false).Single(p => p != screen && p.gameObject.activeInHierarchy);

    /// <summary>The button of that name under a screen.</summary>
    public static Button ButtonOf(Component screen, string name) =>
        screen.GetComponentsInChildren<Button>(true).First(b => b.name == name);

    /// <summary>The player presses the shown button of that name under a screen.</summary>
    public static void Press(Component screen, string name)
    {
        var button = screen.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == name);
        Assert.True(button != null, "no " + name + " shows");
        button.onClick.Invoke();
    }

    /// <summary>
    /// The player goes from the main menu to the consumable store and back: the main menu opens again, and what it
    /// shows on opening sees the state now.
    /// </summary>
    public static void ReopenMainMenu()
    {
        HomeScenes.Press("BtnConsumableShop");
        Press(RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop), "BtnBack");
        Assert.True(Program.RunToMainMenu());
        Engine.Frames(3);
    }
}

/// <summary>Base of the store tests: a later launch, after time has passed for the saved data.</summary>
public abstract class StoreTest : GameTest
{
    /// <summary>
    /// A launch some time later: the app goes to the background and is killed there; while it is not running, time
    /// passes for its saved data (passed: changes what the saved data holds then, e.g. a saved time moved back by the
    /// hours gone by); then the app starts again from scene 0 to the main menu on that data (Relaunch).
    /// </summary>
    protected static void RelaunchLater(Action passed)
    {
        Engine.ApplicationPause(true);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Application.persistentDataPath);
        Engine.Reset();
        passed();
        FilePlayerPrefs.Save();
        Relaunch();
    }

    /// <summary>A saved time (ticks as text, as the game keeps them) moved back so that it was that long ago.</summary>
    protected static void SavedTimeAgo(string key, TimeSpan ago) => FilePlayerPrefs.SetString(key, (DateTime.Now - ago).Ticks.ToString());
}
