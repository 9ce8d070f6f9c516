/*
 * Sub-GUI container whose close button steps back one UI through GUIManager.
 */
using BR.Multiplayer;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIErrorMultiplayers : GUISubGUIBase
    {
        public void CloseButtonOnClick()
        {
            GUIManager.instance.BackUI();
        }
    }
}
