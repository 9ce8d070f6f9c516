// Builders for the store, customisation and reward tests (J16–J24): the start up to the main menu with the store
// screens in the GUIManager's database (the managers and the catalogue from host/), a reload of the inventory as a new
// launch does it, and the screen prefabs (consumable store, no-coins popup, purchase results, customizer store, sets,
// in-app store, offers, prize ticket, daily gift) with their serialized references and their buttons wired as the
// inspector wires them.
using System;
using System.Collections.Generic;
using System.Linq;
using BR.Store;
using BR.UI;
using BR.GUI;
using BR.Utils;
using Language.Components;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using static Screens;

public static class StoreScenes
{
    /// <summary>
    /// Boots from scene 0 to the open main menu, with the store screens registered in Main's GUIManager database and
    /// the gem pack offer in Main's catalogue.
    /// </summary>
    public static GUIMainMenu StartToMainMenu()
    {
        Program.RegisterScenes();
        Engine.RegisterScene("Main", 3, () =>
        {
            Scenes.BuildMainScene();
            AddGemPackOffer(GameObject.Find("Managers"));
        });
        Engine.LoadSceneNow(0);
        Assert.True(Program.RunToMainMenu());
        return Assert.IsType<GUIMainMenu>(GUIManager.instance.currentGUI);
    }

    /// <summary>
    /// A gem pack pushed as an offer (OfferBusManager): "premiumpack2" (60 gems) with its offer product
    /// "premiumpack2offer" (80 gems), listed in the store too.
    /// </summary>
    static void AddGemPackOffer(GameObject managers)
    {
        Engine.SetField(managers.GetComponent<OfferBusManager>(), "m_iapOfferPacks", new[] { "premiumpack2" });
        var inventory = managers.GetComponent<BusInventory>();
        var field = typeof(BusInventory).GetField("m_premiumCoinsIAP", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var gemPacks = (BusPremiumCoinsPackProduct[])field.GetValue(inventory);
        var offer = new BusPremiumCoinsPackProduct("premiumpack2offer", "premiumpack2offer", "", 0, UnityEngine.Purchasing.ProductType.Consumable,
            new AlbeTix.Store.IAPIdProvider("premiumpack2offer", "premiumpack2offer", null, null, null)) { quantityCoins = 80 };
        Engine.SetField(offer, "m_offerId", "");
        Engine.SetField(gemPacks.Single(p => p.id == "premiumpack2"), "m_offerId", "premiumpack2offer");
        field.SetValue(inventory, gemPacks.Append(offer).ToArray());
    }

    public static BusInventory Inventory => BusInventory.Instance;

    public static float Coins
    {
        get => Inventory.GetCurrencyStock(CurrencyType.virtualCoin);
        set => Inventory.SetCurrencyStock(CurrencyType.virtualCoin, value);
    }

    public static float Gems
    {
        get => Inventory.GetCurrencyStock(CurrencyType.premiumCoin);
        set => Inventory.SetCurrencyStock(CurrencyType.premiumCoin, value);
    }

    /// <summary>
    /// A new launch of the store: the app goes to the background (the game saves what it saves then) and is killed
    /// there (the old inventory goes without running any more code), the saved file is read again
    /// (FilePlayerPrefs.ResetFilePrefs) and a new BusInventory with the catalogue starts: its Start in the first
    /// frame (it loads the saved state and asks the store to start), the store's answer in the next.
    /// </summary>
    public static BusInventory Reload(int frames = 2)
    {
        var old = Inventory;
        Engine.ApplicationPause(true);
        typeof(BusInventory).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        UnityEngine.Object.DestroyImmediate(old);
        FilePlayerPrefs.ResetFilePrefs();
        var inventory = Engine.Build(() => Catalogue.AddBusInventory(new GameObject("Store")));
        Engine.Frames(frames);
        Assert.Same(inventory, BusInventory.Instance);
        return inventory;
    }

    /// <summary>No script threw (the engine logs what a script throws as "Exception: ...").</summary>
    public static void NoExceptions() => Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception") || l.StartsWith("Assert"));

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

    public static void Press(Component screen, string name) => ButtonOf(screen, name).onClick.Invoke();

    /// <summary>
    /// A finger drawn over the ticket's scratch area at its local pixel (x, y): the screen point where the GUI camera
    /// shows it, sent as the drag the area's event trigger passes to UIBrush.OnDrag.
    /// </summary>
    public static void Scratch(UIBrush brush, float x, float y)
    {
        // The canvas lays out its root (as a drawn frame has) before the point is read off the screen.
        RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)brush.transform, Vector2.zero, brush.camera, out _);
        var screen = brush.camera.WorldToScreenPoint(brush.transform.TransformPoint(new Vector3(x, y, 0f)));
        brush.OnDrag(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = screen });
    }
}
