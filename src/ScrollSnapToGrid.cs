/*
 * Snaps a horizontal ScrollRect to the cells of a GridLayoutGroup and reports the selected cell
 * index through m_onSelectedChanged. Dragging turns snapping off and releasing turns it back on.
 * Update then lets inertia run until the speed drops below 500, zeroes the velocity, picks the
 * nearest cell and moves the normalized position onto it. ForceSnap does the same for a given
 * index from code, and ForceSnapInstant jumps without easing. Cell pitch, content width and item
 * count are cached in Awake, so later layout changes are not picked up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScrollSnapToGrid : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [SerializeField]
    GridLayoutGroup m_gridLayoutGroup;
    [SerializeField]
    ScrollRect m_scrollRect;
    [SerializeField]
    OnSnapEndEvent m_onSelectedChanged;
    [SerializeField]
    float m_timeCenterItem = 1;

    RectTransform m_scrollContent;
    Vector2 m_cellDistance;
    float scrollLength;
    float m_snapStartPosition;
    float m_snapEndPosition;
    bool m_isSnapping;
    int m_itemCount;

    RectTransform scrollContent
    {
        get
        {
            if (m_scrollContent == null)
            {
                m_scrollContent = m_scrollRect.content.GetComponent<RectTransform>();
            }
            return m_scrollContent;
        }
    }

    /// <summary>
    /// -1 until the first selection, so the first OnSetSelectedItem always raises the event.
    /// </summary>
    int m_selectedItem = -1;
    public int selectedItem
    {
        get
        {
            return m_selectedItem;
        }
    }

    void Awake()
    {
        m_cellDistance = m_gridLayoutGroup.cellSize + m_gridLayoutGroup.spacing;
        scrollLength = m_scrollRect.content.sizeDelta.x;
        m_itemCount = m_gridLayoutGroup.transform.childCount;
    }

    public void ForceSnap(int index)
    {
        m_scrollRect.velocity = Vector2.zero;
        // Out-of-range indices are clamped to the first or last cell; with the velocity zeroed,
        // Update eases straight to the target on the next frame.
        int i = Mathf.Clamp(index, 0, m_itemCount - 1);
        // Normalized position of cell i over the scrollable width. For example, a 200 cell with 20
        // spacing, a 2200 width and a 1100 viewport gives cell 3 at 660 / 1100 = 0.6.
        m_snapEndPosition = NormalizedPosition(m_cellDistance.x * i);
        if (m_scrollRect.horizontalNormalizedPosition < m_snapEndPosition)
        {
            m_snapStartPosition = (m_cellDistance.x * (i - 1)) / scrollLength;
        }
        else
        {
            m_snapStartPosition = (m_cellDistance.x * (i + 1)) / scrollLength;
        }
        OnSetSelectedItem(i);
        m_isSnapping = true;
    }

    public void ForceSnapInstant(int index)
    {
        m_scrollRect.velocity = Vector2.zero;
        // Unlike ForceSnap, the index is not clamped, and the event is raised even when the index
        // is unchanged.
        m_scrollRect.horizontalNormalizedPosition = NormalizedPosition(m_cellDistance.x * index);
        m_selectedItem = index;

        if (m_onSelectedChanged != null)
        {
            m_onSelectedChanged.Invoke(index);
        }
    }

    /// <summary>
    /// Converts a content offset into horizontalNormalizedPosition by dividing it by the part of
    /// the content wider than the view; content that fits in the view gives 0. The ScrollRect's own
    /// RectTransform is used when no viewport is set.
    /// </summary>
    float NormalizedPosition(float offset)
    {
        RectTransform view = m_scrollRect.viewport != null ? m_scrollRect.viewport : (RectTransform)m_scrollRect.transform;
        float hiddenLength = scrollLength - view.rect.width;
        return hiddenLength > 0 ? offset / hiddenLength : 0;
    }

    void OnSetSelectedItem(int value)
    {
        if (m_selectedItem != value)
        {
            m_selectedItem = value;
            if (m_onSelectedChanged != null)
            {
                m_onSelectedChanged.Invoke(value);
            }
        }
    }

    void Update()
    {
        // Past either end, the velocity is halved each frame to damp the overscroll.
        if (m_scrollRect.horizontalNormalizedPosition < 0 || m_scrollRect.horizontalNormalizedPosition > 1)
            m_scrollRect.velocity *= .5f;
        if (m_isSnapping)
        {
            float speed = Mathf.Abs(m_scrollRect.velocity.x);
            if (speed == 0)
            {
                // MoveTowards moves at most m_timeCenterItem normalized units per frame, not per
                // second; the default of 1 spans the whole 0–1 range, so the move lands in one
                // frame. Within 0.0005 the position is set exactly and snapping ends.
                m_scrollRect.horizontalNormalizedPosition = Mathf.MoveTowards(m_scrollRect.horizontalNormalizedPosition, m_snapEndPosition, m_timeCenterItem);
                if (Mathf.Abs(m_scrollRect.horizontalNormalizedPosition - m_snapEndPosition) <= 0.0005f)
                {
                    m_scrollRect.horizontalNormalizedPosition = m_snapEndPosition;
                    m_isSnapping = false;
                }
            }
            else if (speed < 500)
            {
                // Below 500 units per second the fling is stopped and the nearest cell is chosen;
                // with a pitch of 220 and a content x of -500, 500 / 220 ≈ 2.27 rounds to cell 2.
                m_scrollRect.velocity = Vector2.zero;
                int nearIndex = Mathf.Clamp(Mathf.RoundToInt((-scrollContent.anchoredPosition.x / m_cellDistance.x)), 0, m_itemCount - 1);
                m_snapEndPosition = NormalizedPosition(m_cellDistance.x * nearIndex);
                if (m_scrollRect.horizontalNormalizedPosition < m_snapEndPosition)
                {
                    m_snapStartPosition = (m_cellDistance.x * (nearIndex - 1)) / scrollLength;
                }
                else
                {
                    m_snapStartPosition = (m_cellDistance.x * (nearIndex + 1)) / scrollLength;
                }
                OnSetSelectedItem(nearIndex);
            }
        }
    }
    public void TestCallback(int val)
    {
        Debug.Log("TestCallback " + val);
    }

    public Transform GetContent()
    {
        return scrollContent.transform;
    }

    /// <summary>
    /// Turning snapping off lets the user drag freely; OnEndDrag turns it back on so that Update
    /// takes over.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        m_isSnapping = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_isSnapping = true;
    }
}
