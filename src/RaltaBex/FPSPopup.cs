/*
 * Settings popup for the FPS graph. Each handler mirrors a value into its control and writes it to
 * the PlayerPrefs key that DebugManager reads when it builds the graph. OnEnable feeds every
 * stored value, or its default, back through the same handlers. That way the controls show the
 * saved state and any missing key gets written.
 */
using UnityEngine;
using UnityEngine.UI;
using Tayx.Graphy;

namespace RaltaBex
{
    public class FPSPopup : MonoBehaviour
    {
        [SerializeField] Toggle m_FpsActived;

        [SerializeField] Dropdown m_GraphPosition;
        [SerializeField] Dropdown m_FpsModule;
        [SerializeField] Dropdown m_AudioModule;
        [SerializeField] Dropdown m_RamModule;
        [SerializeField] Dropdown m_AdvancePosition;
        [SerializeField] Dropdown m_AdvanceModule;


        private void OnEnable()
        {
            // These defaults match the ones DebugManager uses, including 3 for the advanced
            // position, so an unset key gives the same result in both places.
            FpsActiveChange(PlayerPrefs.GetInt("fps_actived", 0) == 1);

            GraphPositionChanged(PlayerPrefs.GetInt("fps_graph_position", 0));
            FpsModuleChanged(PlayerPrefs.GetInt("fps_fps_module", 0));
            AudioModuleChanged(PlayerPrefs.GetInt("fps_audio_module", 0));
            RamModuleChanged(PlayerPrefs.GetInt("fps_ram_module", 0));
            AdvancePositionChanged(PlayerPrefs.GetInt("fps_advanced_position", 3));
            AdvanceModuleChanged(PlayerPrefs.GetInt("fps_advanced_module", 0));
        }

        // Settings
        public void FpsActiveChange(bool state)
        {
            // Stored as 1 or 0; DebugManager treats only 1 as on.
            PlayerPrefs.SetInt("fps_actived", state ? 1 : 0);
            m_FpsActived.isOn = state;
        }
        public void GraphPositionChanged(int value)
        {
            // The dropdown index is stored unchanged and later cast to a GraphyManager enum, so
            // the option order must match that enum.
            m_GraphPosition.value = value;
            PlayerPrefs.SetInt("fps_graph_position", value);
        }
        public void FpsModuleChanged(int value)
        {
            m_FpsModule.value = value;
            PlayerPrefs.SetInt("fps_fps_module", value);
        }
        public void AudioModuleChanged(int value)
        {
            m_AudioModule.value = value;
            PlayerPrefs.SetInt("fps_audio_module", value);
        }
        public void RamModuleChanged(int value)
        {
            m_RamModule.value = value;
            PlayerPrefs.SetInt("fps_ram_module", value);
        }
        public void AdvancePositionChanged(int value)
        {
            m_AdvancePosition.value = value;
            PlayerPrefs.SetInt("fps_advanced_position", value);
        }
        public void AdvanceModuleChanged(int value)
        {
            m_AdvanceModule.value = value;
            PlayerPrefs.SetInt("fps_advanced_module", value);
        }
    }
}
