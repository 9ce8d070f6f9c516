/*
 * A GUISubGUIBase subclass that declares no members of its own.
 */
using BR.Facebook;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIFacebook : GUISubGUIBase
    {
    }
}
