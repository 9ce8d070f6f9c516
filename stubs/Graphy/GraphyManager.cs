// Stand-in for Graphy's GraphyManager (Tayx.Graphy): keeps the module positions and states the debug menu sets; draws no graphs.
using UnityEngine;

namespace Tayx.Graphy
{
    public class GraphyManager : MonoBehaviour
    {
        public enum ModulePosition { TOP_RIGHT, TOP_LEFT, BOTTOM_RIGHT, BOTTOM_LEFT, FREE }

        public enum ModuleState { FULL, TEXT, BASIC, BACKGROUND, OFF }

        [SerializeField] private ModulePosition m_graphModulePosition = ModulePosition.TOP_RIGHT;
        [SerializeField] private ModuleState m_fpsModuleState = ModuleState.FULL;
        [SerializeField] private ModuleState m_ramModuleState = ModuleState.FULL;
        [SerializeField] private ModuleState m_audioModuleState = ModuleState.FULL;
        [SerializeField] private ModulePosition m_advancedModulePosition = ModulePosition.BOTTOM_LEFT;
        [SerializeField] private ModuleState m_advancedModuleState = ModuleState.FULL;

        public ModulePosition GraphModulePosition { get { return m_graphModulePosition; } set { m_graphModulePosition = value; } }
        public ModuleState FpsModuleState { get { return m_fpsModuleState; } set { m_fpsModuleState = value; } }
        public ModuleState RamModuleState { get { return m_ramModuleState; } set { m_ramModuleState = value; } }
        public ModuleState AudioModuleState { get { return m_audioModuleState; } set { m_audioModuleState = value; } }
        public ModulePosition AdvancedModulePosition { get { return m_advancedModulePosition; } set { m_advancedModulePosition = value; } }
        public ModuleState AdvancedModuleState { get { return m_advancedModuleState; } set { m_advancedModuleState = value; } }
    }
}
