/*
 * Runs a debug menu that turns an FPS graph, a log view and an inspector overlay on and off. Each
 * on/off flag, and the graph's module settings, live in PlayerPrefs. One instance survives scene
 * loads as debugManager, and later copies destroy themselves. Opening the menu through
 * ChangeButtonContenState shows the buttons, hides the overlay panel, refreshes the labels,
 * removes the FPS and inspector instances and can pause time. Closing it re-reads every flag,
 * creates or destroys the overlays to match and restores time, so the toggle methods take effect
 * only when the menu closes.
 */
using System.Collections;
using System.Collections.Generic;
using Tayx.Graphy;
using UnityEngine;
using UnityEngine.UI;

namespace RaltaBex
{
    public class DebugManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to reach Awake.
        /// </summary>
        public static DebugManager debugManager { get; protected set; }

        [Header("Setting Menu")]
        [SerializeField] Transform m_PanelExtension;
        [SerializeField] Transform m_PanelExtraSettings;
        [SerializeField] Transform m_ButtonContent;
        [SerializeField] Transform m_MenuContent;
        [SerializeField] bool m_ChangeTimeScale = true;
        public bool isVisibleMenu { get { return m_isVisibleMenu; } }

        [Header("Settings FPS")]
        [SerializeField] GraphyManager m_FpsGo;
        private GraphyManager m_FpsGoInstance;
        [SerializeField] Text m_FpsText;
        [SerializeField] GameObject m_FpsSettings;

        [Header("Settings Logs")]
        [SerializeField] GameObject m_LogGo;
        private GameObject m_LogGoInstance;
        [SerializeField] Text m_LogText;

        [Header("Settings Inspector")]
        [SerializeField] GameObject m_InspectorGo;
        private GameObject m_InspectorGoInstance;
        [SerializeField] Text m_InspectorText;

        [Header("Extension")]
        [SerializeField] GameObject m_ExtensionGo;
        private GameObject m_ExtensionGoInstance;

        private bool m_isVisibleMenu;
        private bool m_FpsActived;
        private bool m_LogActived;
        private bool m_InspectorActived;
        private static int layer = 0;

        private void Awake()
        {
            gameObject.SetActive(true);
            if (debugManager == null)
            {
                debugManager = this;
                DontDestroyOnLoad(debugManager.gameObject);
                gameObject.SetActive(true);
            }
            else if (debugManager != this)
            {
                // Any later instance destroys its whole GameObject and leaves the first in place.
                Destroy(gameObject);
            }
        }
        private void Start()
        {
            if (m_ExtensionGo != null)
            {
                m_ExtensionGoInstance = Instantiate(m_ExtensionGo);
                // button
                var extensionPanel = m_ExtensionGoInstance.transform.Find("Buttons");
                // Moves every child of the extension's Buttons object into the menu's button list.
                // Index 0 is taken each time because SetParent removes the child from
                // extensionPanel and lowers childCount until the loop ends.
                while (extensionPanel.childCount > 0)
                {
                    var child = extensionPanel.GetChild(0);
                    child.SetParent(m_ButtonContent, false);
                    child.localScale = Vector3.one;

                }
                // panel
                m_ExtensionGoInstance.transform.SetParent(m_PanelExtraSettings, false);
                // Scale and local position are reset after the move so the panel sits unscaled at
                // the origin of m_PanelExtraSettings.
                m_ExtensionGoInstance.transform.localScale = Vector3.one;
                m_ExtensionGoInstance.transform.localPosition = Vector3.zero;
            }

            CheckFpsState();
            CheckLogState();
            CheckInspectorState();

            // Starts with the menu closed, which repeats the three checks above and sets the time
            // scale to 1 when m_ChangeTimeScale is set.
            ChangeButtonContenState(false);
        }

        // Settings Menu
        public void ChangeFpsSettings()
        {
            m_FpsSettings.gameObject.SetActive(true);
        }
        public void CloseFpsSettings()
        {
            m_FpsSettings.gameObject.SetActive(false);
            // FPSPopup's toggle writes fps_actived. Here only the label follows it; the graph is
            // created or removed when the menu closes.
            m_FpsActived = PlayerPrefs.GetInt("fps_actived", 0) == 1;
            m_FpsText.text = "FPS\n" + (m_FpsActived ? "(on)" : "(off)");
        }

        // FPS
        private void CheckFpsState()
        {
            m_FpsActived = PlayerPrefs.GetInt("fps_actived", 0) == 1;
            if (m_FpsActived)
            {
                if (m_FpsGoInstance == null)
                {
                    // Parented under m_PanelExtension, which stays hidden while the menu is open.
                    m_FpsGoInstance = Instantiate(m_FpsGo, m_PanelExtension);
                }
                // Applied one frame later through WaitFrame. The stored ints are dropdown indices
                // written by FPSPopup and are cast straight to GraphyManager enum values, so the
                // option order must match the enums. fps_advanced_position defaults to 3 both here
                // and in FPSPopup.
                StartCoroutine(WaitFrame(() =>
                {
                    m_FpsGoInstance.GraphModulePosition = (GraphyManager.ModulePosition)PlayerPrefs.GetInt("fps_graph_position", 0);
                    m_FpsGoInstance.FpsModuleState = (GraphyManager.ModuleState)PlayerPrefs.GetInt("fps_fps_module", 0);
                    m_FpsGoInstance.AudioModuleState = (GraphyManager.ModuleState)PlayerPrefs.GetInt("fps_audio_module", 0);
                    m_FpsGoInstance.RamModuleState = (GraphyManager.ModuleState)PlayerPrefs.GetInt("fps_ram_module", 0);
                    m_FpsGoInstance.AdvancedModulePosition = (GraphyManager.ModulePosition)PlayerPrefs.GetInt("fps_advanced_position", 3);
                    m_FpsGoInstance.AdvancedModuleState = (GraphyManager.ModuleState)PlayerPrefs.GetInt("fps_advanced_module", 0);
                }));
            }
            else
            {
                if (m_FpsGoInstance != null)
                {
                    // The field holds the GraphyManager component, so its GameObject is destroyed
                    // rather than just the component.
                    Destroy(m_FpsGoInstance.gameObject);
                }
                m_FpsGoInstance = null;
            }
        }
        IEnumerator WaitFrame(System.Action callback)
        {
            yield return null;
            callback.Invoke();
        }

        // LOG
        public void ChangeLogState()
        {
            // Flips the stored flag: 1 becomes 0, and any other value, including a missing key,
            // becomes 1. The flag is then re-read for the label.
            PlayerPrefs.SetInt("log_actived", PlayerPrefs.GetInt("log_actived", 0) == 1 ? 0 : 1);
            m_LogActived = PlayerPrefs.GetInt("log_actived", 0) == 1;
            m_LogText.text = "Logs\n" + (m_LogActived ? "(on)" : "(off)");
        }
        private void CheckLogState()
        {
            m_LogActived = PlayerPrefs.GetInt("log_actived", 0) == 1;
            if (m_LogActived)
            {
                if(m_LogGoInstance == null)
                {
                    m_LogGoInstance = Instantiate(m_LogGo, m_PanelExtension);
                }
            }
            else
            {
                if(m_LogGoInstance != null)
                {
                    // The field keeps the destroyed reference. Unity's null comparison treats it
                    // as null once destruction completes, so a later check creates a new instance.
                    Destroy(m_LogGoInstance);
                }
            }
        }

        // Inspector
        public void ChangeInspectorState()
        {
            // Same flip as ChangeLogState, for the inspector flag.
            PlayerPrefs.SetInt("inspector_actived", PlayerPrefs.GetInt("inspector_actived", 0) == 1 ? 0 : 1);
            m_InspectorActived = PlayerPrefs.GetInt("inspector_actived", 0) == 1;
            m_InspectorText.text = "Inspector\n" + (m_InspectorActived ? "(on)" : "(off)");
        }
        private void CheckInspectorState()
        {
            m_InspectorActived = PlayerPrefs.GetInt("inspector_actived", 0) == 1;
            if (m_InspectorActived)
            {
                if (m_InspectorGoInstance == null)
                {
                    m_InspectorGoInstance = Instantiate(m_InspectorGo, m_PanelExtension);
                }
            }
            else
            {
                if (m_InspectorGoInstance != null)
                {
                    Destroy(m_InspectorGoInstance);
                }
            }
        }

        // MENU
        public void ChangeShowButtonState()
        {
            ChangeButtonContenState(!m_MenuContent.gameObject.activeSelf);
        }
        private void ChangeButtonContenState(bool show)
        {
            // The menu and the overlay panel are always in opposite states.
            m_MenuContent.gameObject.SetActive(show);
            m_PanelExtension.gameObject.SetActive(!show);

            if(!show)
            {
                CheckFpsState();
                CheckLogState();
                CheckInspectorState();
            }
            else
            {
                m_FpsText.text = "FPS\n" + (m_FpsActived ? "(on)" : "(off)");
                m_LogText.text = "Logs\n" + (m_LogActived ? "(on)" : "(off)");
                m_InspectorText.text = "Inspector\n" + (m_InspectorActived ? "(on)" : "(off)");


                // Opening the menu removes the FPS and inspector instances but keeps the log
                // instance, which stays hidden with m_PanelExtension.
                if (m_FpsGoInstance != null)
                {
                    Destroy(m_FpsGoInstance.gameObject);
                }
                m_FpsGoInstance = null;

                if (m_InspectorGoInstance != null)
                {
                    Destroy(m_InspectorGoInstance);
                }
                m_InspectorGoInstance = null;
            }

            // Time scale is 0 while the menu is open and 1 once it closes, but only when
            // m_ChangeTimeScale is set; otherwise it is left alone.
            if (show && m_ChangeTimeScale)
            {
                Time.timeScale = 0;
            }
            else if(!show && m_ChangeTimeScale)
            {
                Time.timeScale = 1;
            }
            

            m_isVisibleMenu = show;
        }
    }
}
