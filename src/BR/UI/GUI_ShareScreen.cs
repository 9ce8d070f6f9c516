/*
 * Declares an empty sub-GUI type with no members; all of its behaviour comes from GUISubGUIBase.
 */
using BR;
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace BR.UI
{
    public class GUI_ShareScreen : GUISubGUIBase
    {
    }
}
