// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI): a component that can be switched on and off; nothing is raycast.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        protected GraphicRaycaster() { }
    }
}
