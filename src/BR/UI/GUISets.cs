using UnityEngine;
using UnityEngine.UI;
using BR.Store;
using Language.Components;

namespace BR.UI
{
    /// <summary>
    /// Gestiona la UI del GUISets.
    /// </summary>
    public class GUISets : global::UI.GUISubGUIBase
    {          
    }
}
