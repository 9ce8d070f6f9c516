// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of the interactive controls, with their interactable switch; no colour transitions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        protected Selectable() { }

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public virtual bool IsInteractable() => m_Interactable;
    }
}
