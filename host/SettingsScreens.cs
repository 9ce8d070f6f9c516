// The settings, language, rate and notification screens: prefabs with their serialized references (buttons wired as the
// inspector wires them), in the GUIManager's UIDataBase by ConstGUI id.
using System.Collections.Generic;
using UI;
using UnityEngine;
using static Screens;

public static class SettingsScreens
{
    /// <summary>The screens of this part, by ConstGUI id.</summary>
    public static IEnumerable<(int id, GameObject prefab)> All() => new List<(int id, GameObject prefab)>
        {
        };
}
