// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the current event system and the selected object; no input module runs.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Keeps the selection and sends Select/Deselect to it. Pointer events reach handlers through ExecuteEvents.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        static EventSystem()
        {
            Engine.Resetting += () => s_EventSystems.Clear();
        }

        [SerializeField] private int m_DragThreshold = 10;

        [System.NonSerialized] GameObject m_CurrentSelected;
        [System.NonSerialized] bool m_SelectionGuard;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current => s_EventSystems.Count > 0 ? s_EventSystems[0] : null;

        public int pixelDragThreshold { get => m_DragThreshold; set => m_DragThreshold = value; }
        public GameObject currentSelectedGameObject => m_CurrentSelected;

        /// <summary>True while a selection change is sending its Deselect/Select.</summary>
        public bool alreadySelecting => m_SelectionGuard;

        /// <summary>Selects the object: Deselect goes to the one selected before, then Select to this one.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            var eventData = new BaseEventData(this);
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, eventData, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, eventData, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }
    }
}
