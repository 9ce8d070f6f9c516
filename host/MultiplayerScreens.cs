// The multiplayer screens: prefabs with their serialized references (buttons wired as the inspector wires them), in
// the GUIManager's UIDataBase by ConstGUI id.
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

public static class MultiplayerScreens
{
    /// <summary>The screens of this part, by ConstGUI id.</summary>
    public static IEnumerable<(int id, GameObject prefab)> All() => new List<(int id, GameObject prefab)>
        {
            (ConstGUI.multiplayerHome, MultiplayerHome()),
        };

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

}
