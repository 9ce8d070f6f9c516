/*
 * An empty subclass of GUISubGUIBase that adds no members.
 */
using UnityEngine;
using UI;
using BR.Store;

namespace BR.UI
{
    public class NoCoinsGUI : GUISubGUIBase
    {
    }
}
