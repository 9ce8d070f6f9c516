/*
 * An empty subclass of GUISubGUIBase that adds no members.
 */
using UnityEngine;
using UI;
namespace BR.UI
{
    public class GUIPopupsGenerics : GUISubGUIBase
    {

    }

}
