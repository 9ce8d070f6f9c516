/*
 * Lays out the ScrollRect content's active children as a horizontal row of equal-width slots and
 * sizes the content to fit them. As the view scrolls, it moves children from one end of the row to
 * the other, so the row seems endless. After a drag ends or a next/previous call, a coroutine
 * slides the content so that one element sits at the viewport's horizontal origin. Each frame, the
 * first child of every element is scaled by its distance from a pivot. Awake centres the starting
 * element and then runs Init. AddElement and RemoveElement change the children and run Init again,
 * which rebuilds the shared child list and count that every part reads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// ExecuteInEditMode makes Awake and Update run in the editor too, so layout and scaling also apply
/// while editing the scene.
/// </summary>
[ExecuteInEditMode, RequireComponent(typeof(ScrollRect)), RequireComponent(typeof(RectTransform))]
public class ScrollInfinity : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Gap between slots, read through the spacing property by layout, content sizing and centre
    /// detection; it is not serialized, so it stays 0 unless code here changes it.
    /// </summary>
    private float m_spacing = 0f;
    [SerializeField]
    private Vector2 m_elementSizeMin = new Vector2(100f, 100f);

    [SerializeField]
    private int m_startingElement = 0;

    private ScrollRect m_scrollRect;
    private RectTransform m_content;
    private int m_elementsCount;
    private List<RectTransform> m_rectChildren = new List<RectTransform>();
    private List<int> m_listButtonsOrder = new List<int>();
    private DrivenRectTransformTracker m_Tracker;
    private RectTransform m_rectTranform;
    /// <summary>
    /// Counter appended to each added instance's name, so repeated additions of the same prefab get
    /// different names.
    /// </summary>
    private int number = 0;
    /// <summary>
    /// Distance between consecutive slots, measured from the first two children on the first scroll
    /// after Init.
    /// </summary>
    private float m_recordOffsetX = 0;
    /// <summary>
    /// Half the row's length; children beyond it on either side of the ScrollRect's origin get
    /// wrapped. With 5 elements 100 apart this is 250.
    /// </summary>
    private float m_disableMarginX = 0;
    private bool m_hasDisabledGridComponents = false;
    private Vector2 m_newAnchoredPosition = Vector2.zero;
    /// <summary>
    /// Extra distance allowed on the right side only before a child is wrapped to the left end.
    /// </summary>
    private float m_treshold = 100f;

    private int m_idButtonCenter;
    /// <summary>
    /// inactive is idle, drag is finger down, endDrag is a release that centres the nearest
    /// element, and left/right step to the previous/next element.
    /// </summary>
    private enum MovementScroll { inactive, drag, endDrag, left, right }
    private MovementScroll m_currentMovement;
    [Header("Settings Center In Item")]
    [SerializeField]
    private float m_speedTransition = 0.2f;
    [SerializeField]
    [Tooltip("Forzar el drag al recorrer terminada distancia del centor de la pantalla")]
    private bool m_forceDragForDistance = true;
    [SerializeField]
    [Tooltip("Porcentaje de pantalla que tiene tiene que recorrer el dedo para forzar el drag")]
    private float m_distanceForceDrag = 20f;
    private float m_distanceForceDragPixels;
    /// <summary>
    /// Sliding window of the last five pointer positions in screen pixels, used to judge a flick at
    /// the end of a drag.
    /// </summary>
    private List<Vector3> m_listTouches = new List<Vector3>();
    /// <summary>
    /// True while the centring coroutine runs; it blocks starting a second one.
    /// </summary>
    private bool m_semaphoreRutine;

    [Header("Setting Scale Item Center")]
    [SerializeField]
    private Transform m_pivotCenter = null;
    [SerializeField]
    private float m_distanceStartScale = 10f;
    [SerializeField]
    private Vector3 m_scaleCenter = Vector3.zero;
    [SerializeField]
    private Vector3 m_scaleNormal = Vector3.zero;
    /// <summary>
    /// First child of each element, cached by InitScaleItemsCenter in the same order as
    /// m_rectChildren.
    /// </summary>
    private Transform[] m_objectsToScale;


    public float spacing { get { return m_spacing; } }
    public List<RectTransform> rectChildren { get { return m_rectChildren; } }

    public RectTransform rectTransform
    {
        get
        {
            if (m_rectTranform == null)
                m_rectTranform = GetComponent<RectTransform>();
            return m_rectTranform;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_scrollRect = GetComponent<ScrollRect>();
        m_content = m_scrollRect.content;

        ScaleItemCenterAwake();

        // CenterInItem lays the children out itself before reading the target child's position, so
        // it can run before Init.
        CenterInItem(m_startingElement,false);

        Init();
    }

    void Init()
    {
        InitElementsAndSize();

        InitInfiteScroll();
        InitCenterInItems();
        InitScaleItemsCenter();
    }

    void Update()
    {
        UpdateCenterInItems();
        UpdateScaleItemCenter();
    }

    public void AddElement(RectTransform element, int position = -1, bool centerInItem = false)
    {
        // Instantiate yields a copy of the given element, so the caller's object is not
        // reparented.
        RectTransform elementInstace = Instantiate(element);

        int inCenter = 0;
        // The centre index is chosen before the new child is parented, so GetCenterElementIndex
        // still sees the previous layout. With centring and no position, the target is the old
        // child count, which is the new child's index once it is added last; for example, 4
        // children gives 4.
        if (centerInItem)
        {
            inCenter = position != -1 ? position : m_content.childCount;
        }
        else
        {
            inCenter = GetCenterElementIndex();
        }

        elementInstace.SetParent(m_content, false);

        if (position != -1)
        {
            elementInstace.SetSiblingIndex(position);
        }
        else
        {
            elementInstace.SetAsLastSibling();
        }

        CenterInItem(inCenter,centerInItem);

        number++;
        elementInstace.name = elementInstace.name + number;

        Init();
    }

    void CenterInItem(int centerElementIndex,bool centerInItem)
    {
        // Children must be positioned before the target child's local x is read.
        InitElementsAndSize();
        // Shifts the content by the negative of the target child's local x, cancelling that
        // child's offset inside the content.
        m_content.localPosition = new Vector3(-m_content.GetChild(centerElementIndex).localPosition.x, m_content.localPosition.y, m_content.localPosition.z);
    }

    public void RemoveElement(RectTransform element, int position = -1)
    {
        // DestroyImmediate removes the child now, so the following CenterInItem and Init no longer
        // count it; Destroy would leave it in the hierarchy until the end of the frame.
        DestroyImmediate(element.gameObject);

        if(position != -1)
        {
            CenterInItem(position,false);
        }

        Init();
    }

    //-------------------------

    void InitElementsAndSize()
    {
        // Collect, position, then size: the width uses spacing and the child count, and
        // m_elementsCount is cached last from the new list.
        m_rectChildren.Clear();
        m_rectChildren = GetChilds(m_content);

        UpdatePositionElements();

        // Registers the content's width as driven, so the inspector shows it as controlled by
        // layout.
        m_Tracker.Add(m_content, m_content, DrivenTransformProperties.SizeDeltaX);
        // Example: 3 children with a minimum width of 100 and spacing s give 3*(100+s)-s = 300+2s.
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GetSizeMinWidth());

        m_elementsCount = rectChildren.Count;
    }

    public List<RectTransform> GetChilds(RectTransform tranformParent)
    {
        // Keeps only active children, plus children that have at least one ILayoutIgnorer whose
        // ignoreLayout is false. A child whose ignorers all ignore layout is left out. The
        // components list is borrowed from the pool and returned before exit.
        List<RectTransform> childs = new List<RectTransform>();

        // Don't read pooled instances
        List<Component> components = ListPool<Component>.Get();

        for (int i = 0; i < tranformParent.childCount; ++i)
        {
            var child = tranformParent.GetChild(i) as RectTransform;

            // If the child is null or is in the process of being destroyed.
            if (child == null || !child.gameObject.activeInHierarchy) continue;

            child.GetComponents(typeof(ILayoutIgnorer), components);

            if (components.Count == 0)
            {
                childs.Add(child);
                continue;
            }

            for (int j = 0; j < components.Count; ++j)
            {
                var ignorer = (ILayoutIgnorer)components[j];
                if (!ignorer.ignoreLayout)
                {
                    childs.Add(child);
                    break;
                }
            }
        }
        ListPool<Component>.Release(components);

        return childs;
    }

    /// <summary>
    /// Returns the minimum width of the content holding all the elements.
    /// </summary>
    protected float GetSizeMinWidth()
    {
        float size = 0;


        // Counts every child of the content, including inactive or ignored ones, so this can
        // exceed the laid-out row.
        for (int i = 0; i < m_content.childCount; i++)
        {
            size += m_elementSizeMin.x + spacing;
        }

        if (rectChildren.Count > 0)
            size -= spacing;


        return size;
    }


    /// <summary>
    /// Returns the minimum height of an element.
    /// </summary>
    protected float GetSizeMinHeight()
    {
        return m_elementSizeMin.y;
    }

    /// <summary>
    /// Update the positions and sizes of the elements using the minimum element size.
    /// </summary>
    protected void UpdatePositionElements()
    {
        // Slots are laid out left to right in sibling order; slot i gets a left inset of
        // i*(width+spacing). For example, a width of 100 and spacing 0 give 0, 100, 200.
        Vector2 pos = new Vector2(0, m_elementSizeMin.y / 2);

        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float size = m_elementSizeMin.x;
            SetChildAlongAxis(child, pos, size);
            pos.x += size + spacing;
        }

    }

    protected void SetChildAlongAxis(RectTransform rect, Vector2 pos, float size)
    {


        if (rect == null)
            return;

        // Marks anchors and anchored position as driven by this component; OnDisable clears the
        // tracker to release them.
        m_Tracker.Add(this, rect,
            DrivenTransformProperties.Anchors |
            DrivenTransformProperties.AnchoredPosition);

        // Both anchors at the top-left corner, so the insets below are measured from the parent's
        // left and top edges.
        rect.anchorMax = Vector2.up;
        rect.anchorMin = Vector2.up;

        rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, pos.x, size);
        // The height comes from the child's own layout minimum height, not from
        // m_elementSizeMin.y.
        rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, pos.y, LayoutUtility.GetMinHeight(rect));
    }




    protected void SetProperty<T>(ref T currentValue, T newValue)
    {
        // Equal values return early, so no layout rebuild is requested when nothing changes.
        if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            return;
        currentValue = newValue;
        SetDirty();
    }

    protected void SetDirty()
    {
        // Inactive components skip the rebuild request.
        if (!IsActive())
            return;

        LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
    }


    #region UIBehaviour Callbacks

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        SetDirty();
    }

    protected virtual void OnTransformChildrenChanged()
    {
        SetDirty();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetDirty();
    }

    protected override void OnDisable()
    {
        // Clearing the tracker releases the driven anchor, position and width properties so they
        // can be edited again.
        m_Tracker.Clear();
        LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        base.OnDisable();
    }

    protected override void OnDidApplyAnimationProperties()
    {
        SetDirty();
    }

    #endregion

    /// <summary>
    /// One static pool per element type; lists are cleared on release, so Get hands out empty
    /// lists.
    /// </summary>
    private class ListPool<T>
    {
        // Object pool to avoid allocations.
        private static readonly ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>(null, l => l.Clear());

        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        public static void Release(List<T> toRelease)
        {
            s_ListPool.Release(toRelease);
        }
    }

    private class ObjectPool<T> where T : new()
    {
        private readonly UnityAction<T> m_ActionOnGet;
        private readonly UnityAction<T> m_ActionOnRelease;

        /// <summary>
        /// Counts only the lists the pool created, not those returned to it.
        /// </summary>
        public int countAll { get; private set; }
        public int countActive { get { return countAll - countInactive; } }
        public int countInactive { get { return m_Stack.Count; } }

        private readonly Stack<T> m_Stack = new Stack<T>();

        public ObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease)
        {
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
        }

        public T Get()
        {
            T element;
            if (m_Stack.Count == 0)
            {
                element = new T();
                countAll++;
            }
            else
            {
                element = m_Stack.Pop();
            }
            if (m_ActionOnGet != null)
                m_ActionOnGet(element);
            return element;
        }

        public void Release(T element)
        {
            // Only detects releasing the same object twice in a row, because it checks the top of
            // the stack alone.
            if (m_Stack.Count > 0 && ReferenceEquals(m_Stack.Peek(), element))
                Debug.LogError("Internal error. Trying to destroy object that is already released to pool.");
            if (m_ActionOnRelease != null)
                m_ActionOnRelease(element);
            m_Stack.Push(element);
        }
    }

    #region Infite Scroll
    void InitInfiteScroll()
    {
        // Subscribes OnScroll each time Init runs.
        if (m_scrollRect != null)
            m_scrollRect.onValueChanged.AddListener(OnScroll);

        // Resetting the flag makes the next scroll measure the slot offset and margin again after
        // a layout change.
        m_hasDisabledGridComponents = false;
    }

    private void DisableGridComponents()
    {
        // Needs at least two children and reads the gap between the first two as the spacing for
        // the whole row.
        m_recordOffsetX = m_rectChildren[1].anchoredPosition.x - m_rectChildren[0].anchoredPosition.x;
        m_disableMarginX = m_recordOffsetX * m_elementsCount / 2f;

        m_hasDisabledGridComponents = true;
    }

    private void OnScroll(Vector2 pos)
    {
        if (!m_hasDisabledGridComponents)
            DisableGridComponents();

        for (int i = 0; i < m_elementsCount; i++)
        {
            // Positions are compared in the ScrollRect's local space. With an offset of 100 and 5
            // elements, a child at x 360 (over 250+100) moves back by 500 to -140. Sibling order
            // is rotated as well, so it keeps matching the visual order that GetChild-based
            // lookups rely on.
            if (m_scrollRect.transform.InverseTransformPoint(m_rectChildren[i].transform.position).x > m_disableMarginX + m_treshold)
            {
                m_newAnchoredPosition = m_rectChildren[i].anchoredPosition;
                m_newAnchoredPosition.x -= m_elementsCount * m_recordOffsetX;
                m_rectChildren[i].anchoredPosition = m_newAnchoredPosition;

                m_scrollRect.content.GetChild(m_elementsCount - 1).transform.SetAsFirstSibling();
            }
            else if (m_scrollRect.transform.InverseTransformPoint(m_rectChildren[i].transform.position).x < -m_disableMarginX)
            {
                m_newAnchoredPosition = m_rectChildren[i].anchoredPosition;
                m_newAnchoredPosition.x += m_elementsCount * m_recordOffsetX;
                m_rectChildren[i].anchoredPosition = m_newAnchoredPosition;

                m_scrollRect.content.GetChild(0).transform.SetAsLastSibling();
            }
        }
    }
    #endregion

    #region Center In Item
    private void InitCenterInItems()
    {
        // The screen width is scaled by the setting divided by 480; for example, a 960-pixel width
        // with 20 gives 40 pixels.
        m_distanceForceDragPixels = Screen.width * m_distanceForceDrag / 480f;
        m_currentMovement = MovementScroll.inactive;
    }

    void UpdateCenterInItems()
    {
        // After a release, centring waits until both velocity components fall below 100, so the
        // centring coroutine does not fight the ScrollRect's inertia.
        if(m_currentMovement != MovementScroll.drag && m_currentMovement != MovementScroll.inactive && !m_semaphoreRutine)
        {
            if (Mathf.Abs(m_scrollRect.velocity.x) < 100f && Mathf.Abs(m_scrollRect.velocity.y) < 100f)
                StartCoroutine(CenterInItemCoroutine());
        }
    }

    public void NextElementOnClick()
    {
        if (!m_semaphoreRutine && m_currentMovement == MovementScroll.inactive)
        {
            // Recording the current centre element lets GetDistanceForCenter step one element to
            // the right.
            m_idButtonCenter = GetCenterElementID();
            m_currentMovement = MovementScroll.right;
            StartCoroutine(CenterInItemCoroutine());
        }
    }

    public void PrevElementOnClick()
    {
        if (!m_semaphoreRutine && m_currentMovement == MovementScroll.inactive)
        {
            // Recording the current centre element lets GetDistanceForCenter step one element to
            // the left.
            m_idButtonCenter = GetCenterElementID();
            m_currentMovement = MovementScroll.left;
            StartCoroutine(CenterInItemCoroutine());
        }
    }

    private System.Collections.IEnumerator CenterInItemCoroutine()
    {
        if (!m_semaphoreRutine)
        {
            m_semaphoreRutine = true;

            // The target's x is measured in the ScrollRect's local space, and the content is moved
            // by the opposite amount. For example, a target at 120 with m_speedTransition 0.2
            // moves the content 120 to the left over 0.2 seconds.
            float distance = GetDistanceForCenter();

            float direction = distance > 0 ? -1 : 1;
            distance = Mathf.Abs(distance);

            float elapsed = 0;
            float percentage = 0;
            float distanceApply = 0;
            while (percentage != 1)
            {
                elapsed += Time.deltaTime;
                percentage = elapsed / m_speedTransition;
                float lastDistance = distanceApply;

                if (percentage > 1)
                    percentage = 1;

                distanceApply = Mathf.Lerp(0f, distance, percentage);

                // Each frame applies only the increase in the lerped distance, so the total
                // movement equals the distance exactly when the percentage is clamped to 1.
                m_content.localPosition += Vector3.right * (distanceApply - lastDistance) * direction;

                yield return null;
            }

            // Clearing both fields lets the next drag, click or update start another centring.
            m_currentMovement = MovementScroll.inactive;
            m_semaphoreRutine = false;
        }
    }

    int GetCenterElementIndex()
    {
        // Starts from the left edge of child 0, taking its pivot as its centre, in the
        // ScrollRect's local space.
        float posX = m_scrollRect.transform.InverseTransformPoint(m_content.GetChild(0).transform.position).x - ((RectTransform)m_content.GetChild(0)).sizeDelta.x / 2f ;

        for (int i = 0; i < m_elementsCount; i++)
        {
            float previousPosX = posX;
            RectTransform reactTransformChild = (RectTransform)m_content.GetChild(i);

            // Each step adds a child's width plus half the spacing. The first child whose running
            // right edge passes 0 while its left edge is below 0 is the centre. For example, a
            // start of -250 and widths of 100 give -150, -50, then 50 at index 2.
            posX += reactTransformChild.sizeDelta.x + spacing / 2;

            if (i == 0 && 0f < posX)
            {
                return 0;
            }

            if (i == m_elementsCount - 1 && 0f > previousPosX)
            {
                return m_elementsCount - 1;
            }

            if (posX > 0f && previousPosX < 0f)
            {
                return i;
            }
        }

        return 0;
    }

    int GetCenterElementID()
    {
        return m_content.GetChild(GetCenterElementIndex()).GetInstanceID();
    }

    float GetDistanceForCenter()
    {
        RectTransform selectedRect = null;

        int index = GetCenterElementIndex();

        // When the element nearest the centre is still the one recorded at the drag start or
        // click, step one element in the chosen direction. If the drag already brought another
        // element nearest, centre that one instead.
        if(m_idButtonCenter == GetCenterElementID())
        {
            if (m_currentMovement == MovementScroll.left)
            {
                index--;
            }

            if (m_currentMovement == MovementScroll.right)
            {
                index++;
            }
        }

        selectedRect = (RectTransform)m_scrollRect.content.GetChild(index);

        return m_scrollRect.transform.InverseTransformPoint(selectedRect.position).x;
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        m_currentMovement = MovementScroll.drag;

        // The window is cleared and the starting centre element is recorded only when flicks can
        // force a step.
        if (m_forceDragForDistance)
        {
            m_listTouches.Clear();
            m_idButtonCenter = GetCenterElementID();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_forceDragForDistance)
        {
            if (m_listTouches.Count >= 5)
            {
                m_listTouches.RemoveAt(0);
            }

            // Input.mousePosition gives screen pixels, the same units as
            // m_distanceForceDragPixels.
            m_listTouches.Add(Input.mousePosition);              
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        int count = m_listTouches.Count;

        if (m_forceDragForDistance)
        {
            // Compares the oldest and newest of the last five samples, so only the movement near
            // the end of the drag counts.
            if(Vector3.Distance(m_listTouches[0],m_listTouches[count -1]) > m_distanceForceDragPixels)
            {
                // A pointer moving right (x rising) steps to the previous element, and a pointer
                // moving left steps to the next.
                if(m_listTouches[0].x < m_listTouches[count - 1].x)
                {
                    m_currentMovement = MovementScroll.left;
                }
                else if(m_listTouches[0].x >= m_listTouches[count - 1].x)
                {
                    m_currentMovement = MovementScroll.right;
                }

                // Returns before endDrag is set, keeping the forced step direction for
                // UpdateCenterInItems.
                return;
            }
        }

        m_currentMovement = MovementScroll.endDrag;
    }

    #endregion

    #region Scale Item Center
    void ScaleItemCenterAwake()
    {
        // Without a pivot assigned, scaling is measured from this component's own transform.
        if (m_pivotCenter == null)
            m_pivotCenter = transform;
    }

    void InitScaleItemsCenter()
    {
        m_objectsToScale = new Transform[m_elementsCount];

        for (int i = 0; i < m_elementsCount; i++)
        {
            // Every element needs at least one child, because its first child is the one scaled.
            m_objectsToScale[i] = m_rectChildren[i].GetChild(0);
        }

    }

    void UpdateScaleItemCenter()
    {
        // The band extends m_distanceStartScale on both sides of the pivot; "left" is the larger x
        // and "right" the smaller.
        float left = m_pivotCenter.position.x + m_distanceStartScale;
        float right = m_pivotCenter.position.x - m_distanceStartScale;

        for (int i = 0; i < m_objectsToScale.Length; i++)
        {
            Vector3 posObject = m_objectsToScale[i].position;
            float percent = 1f;

            // percent is 1 at the pivot and falls linearly to 0 at the band's edges; outside the
            // band it is 0. For example, with the pivot at 0, a distance of 10 and an object at 5,
            // percent is (5-10)/(0-10) = 0.5.
            if (posObject.x < left && posObject.x > right)
            {
                if (posObject.x < m_pivotCenter.position.x)
                {
                    percent = (posObject.x - right) / (m_pivotCenter.position.x - right);
                }
                else
                {
                    percent = (posObject.x - left) / (m_pivotCenter.position.x - left);
                }
            }
            else
            {
                percent = 0;
            }

            m_objectsToScale[i].localScale = Vector3.Lerp(m_scaleNormal, m_scaleCenter, percent);
        }
    }
    #endregion

}
