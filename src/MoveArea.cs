/*
 * Logs the horizontal pointer delta of the first drag event that arrives while dragging. It then
 * ignores further drag events until OnDragEnded resets m_moved.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class MoveArea : MonoBehaviour
{
    public bool m_moved;

    public void OnDrag(BaseEventData args)
    {
        PointerEventData eventData = (PointerEventData)args;

        if (!m_moved && eventData.dragging)
        {
            Vector2 delta = eventData.delta;
            Debug.LogFormat(delta.x.ToString("f4"));
            m_moved = true;
        }
        
    }

    public void OnDragEnded(BaseEventData args)
    {
        m_moved = false;
    }
}
