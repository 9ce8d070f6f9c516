// Stand-in for UnityEngine.EventSystems.BaseRaycaster (Unity UI): a component that can be switched on and off; nothing is raycast.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
