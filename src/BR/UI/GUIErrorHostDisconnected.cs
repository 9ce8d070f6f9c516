/*
 * Shows the error popup for a failed or dropped multiplayer connection and handles leaving it.
 * Start saves the current Time.timeScale and sets it to 0 unless the "isTimeScale0" extra is
 * false, and OnDestroy writes the saved value back. Start also picks the description: the
 * game-version text when the "errorMessage" extra contains "wrong GameVersion", and the generic
 * connection text otherwise. OnCancel closes the multiplayer session once. If the "is_load_scene"
 * extra is true (the default), it then removes the lobby or home GUI and loads the Home scene
 * through the loading screen; otherwise it steps back one UI.
 */
using BR.Multiplayer;
using Language.Components;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.Events;

namespace BR.UI
{
    public class GUIErrorHostDisconnected : GUIBase
    {
        //Cache variables
        private GUIErrorMultiplayers m_gui;

        //Variables
        private bool m_isPressedButton = false;
        private bool m_isShowGradient = false;
        private bool m_IsLoadScene = true;
        [SerializeField]
        private StringTMSettings m_descriptionText;
        /// <summary>
        /// Time scale in effect before this popup changed it. Start captures it and OnDestroy
        /// restores it.
        /// </summary>
        private float m_timeScale = -1;

        protected override void Start()
        {
            base.Start();
            // The value is captured before freezing, so a game running at 1 is paused at 0 while
            // the popup is open and returns to 1 on destroy.
            m_timeScale = Time.timeScale;
            if (GetBoolExtra("isTimeScale0", true))
            {
                Time.timeScale = 0;
            }
            
            // The key is checked before reading, so a popup opened without an error message falls
            // through to the generic description.
            if(datasExtra.ContainsKey("errorMessage") && GetStringExtra("errorMessage", string.Empty).Contains("wrong GameVersion"))
            {
                m_descriptionText.SetIdString("guiconnectionerror_gameVersion_description_lbl");
            }
            else
            {
                m_descriptionText.SetIdString("guiconnectionerror_description_lbl");
            }
            
            m_gui = GetComponentInParent<GUIErrorMultiplayers>();
            // The field's initial value of true is the default when the extra is absent.
            m_IsLoadScene = GetBoolExtra("is_load_scene", m_IsLoadScene);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Time.timeScale = m_timeScale;
        }

        public override void OnCancel()
        {
            // The flag is set on the first press and never cleared, so later presses cannot close
            // the session or start a second scene load.
            if (m_isPressedButton) return;
            base.OnCancel();
            SoundManager.Instance.PlayButtonGeneric();
            MultiplayerSessionManager.CloseCurrentSession();
            m_isPressedButton = true;
            if(m_IsLoadScene)
            {
                // Only one GUI is removed: the lobby if it is open, otherwise the multiplayer
                // home.
                if (GUIManager.instance.Contains(ConstGUI.multiplayerLobby))
                {
                    GUIManager.instance.DestroyGUI(ConstGUI.multiplayerLobby);
                }
                else
                {
                    GUIManager.instance.DestroyGUI(ConstGUI.multiplayerHome);
                }
                // The loading screen receives the GUI to open afterwards, the scene to load and
                // the replace flag as key/value pairs.
                GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, null, new Dictionary<object, object>{{ "gui", ConstGUI.mainMenu }, { "sceneName", "Home" }, { "isReplaceBeforeChangeScene", true } });
            }
            else
            {
                GUIManager.instance.BackUI();
            }
        }
    }
}
