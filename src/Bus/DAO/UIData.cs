using DAO;
using UI;
using UnityEngine;

namespace Bus.DAO
{
    /// <summary>
    /// One screen of the UIDataBase: the screen id (ConstGUI) and its prefab, loaded when first
    /// shown and released by GUIMemoryControl.
    /// </summary>
    [System.Serializable]
    public class UIData : AData
    {
        [SerializeField] private Asset m_ui;

        public GUIBase ui
        {
            get { return m_ui.GetAsset<GUIBase>(); }
        }
    }

    /// <summary>
    /// Screens that GUIManager instantiates by id.
    /// </summary>
    public class UIDataBase : ADataBase<UIDataBase, UIData>
    {
    }
}
