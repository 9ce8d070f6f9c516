// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): moves its content for drags, inertia and the elastic/clamped limits, and reports the normalized position through onValueChanged; no rendering.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this stub takes no scroll-wheel input, drives no scrollbars and
    /// rebuilds no layout before reading bounds; drags, inertia and limits follow Unity's formulas.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStartLocalCursor;
        [NonSerialized] Vector2 m_ContentStartPosition;

        // Bounds in the view's local space (the content's after Unity's adjustment for content smaller than the view).
        [NonSerialized] Vector2 m_ViewMin, m_ViewMax, m_ContentMin, m_ContentMax;
        [NonSerialized] Vector2 m_PrevPosition, m_PrevViewMin, m_PrevViewMax, m_PrevContentMin, m_PrevContentMax;

        // The normalized value last set per axis and the content position it gave: read back exactly while the content stays there.
        [NonSerialized] float[] m_SetValue = new float[2];
        [NonSerialized] Vector3[] m_SetAt = new Vector3[2];
        [NonSerialized] bool[] m_HasSet = new bool[2];

        protected ScrollRect() { }

        public RectTransform content { get => m_Content; set => m_Content = value; }

        public RectTransform viewport => m_Viewport;

        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Content speed in units per second (inertia after a drag); it decays to zero.</summary>
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        public override bool IsActive() => base.IsActive() && m_Content != null;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content == null) return;
            UpdateBounds();
            UpdatePrevData();
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        // ---------------------------------------------------------------- normalized position

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            UpdateBounds();
            float contentSize = m_ContentMax[axis] - m_ContentMin[axis];
            float viewSize = m_ViewMax[axis] - m_ViewMin[axis];
            if (contentSize <= viewSize) return m_ViewMin[axis] > m_ContentMin[axis] ? 1f : 0f;
            // Unity always recomputes this value from the bounds. Returning the stored value means
            // a set followed by a get gives back the same number even where the 0.01 move
            // threshold or float rounding would shift it.
            if (m_HasSet[axis] && m_SetAt[axis] == m_Content.localPosition) return m_SetValue[axis];
            return (m_ViewMin[axis] - m_ContentMin[axis]) / (contentSize - viewSize);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float hiddenLength = (m_ContentMax[axis] - m_ContentMin[axis]) - (m_ViewMax[axis] - m_ViewMin[axis]);
            float contentMinPosition = m_ViewMin[axis] - value * hiddenLength;
            float newLocalPosition = m_Content.localPosition[axis] + contentMinPosition - m_ContentMin[axis];
            var localPosition = m_Content.localPosition;
            if (Mathf.Abs(localPosition[axis] - newLocalPosition) > 0.01f)
            {
                localPosition[axis] = newLocalPosition;
                m_Content.localPosition = localPosition;
                var v = m_Velocity;
                v[axis] = 0f;
                m_Velocity = v;
                UpdateBounds();
            }
            m_SetValue[axis] = value;
            m_SetAt[axis] = m_Content.localPosition;
            m_HasSet[axis] = true;
        }

        Vector2 normalizedPosition => new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1));

        // ---------------------------------------------------------------- dragging

        Camera EventCamera()
        {
            // Unity's ScrollRect uses eventData.pressEventCamera for these conversions. Here the
            // camera comes from the Canvas found by GetComponentInParent: null in screen-space
            // overlay, otherwise its worldCamera.
            var canvas = GetComponentInParent<Canvas>();
            return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            UpdateBounds();
            m_PointerStartLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, EventCamera(), out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, EventCamera(), out var localCursor)) return;
            UpdateBounds();
            var position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
            var offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0f) position.x -= RubberDelta(offset.x, m_ViewMax.x - m_ViewMin.x);
                if (offset.y != 0f) position.y -= RubberDelta(offset.y, m_ViewMax.y - m_ViewMin.y);
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position == m_Content.anchoredPosition) return;
            m_Content.anchoredPosition = position;
            UpdateBounds();
        }

        static float RubberDelta(float overStretching, float viewSize)
            => (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);

        // ---------------------------------------------------------------- per frame: inertia, limits, onValueChanged

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            var offset = CalculateOffset(Vector2.zero);
            if (deltaTime > 0f && !m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                var position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = m_Velocity[axis];
                        float smooth = m_Elasticity;
                        // Unity triples this smoothing time while the wheel is scrolling; with no
                        // wheel input here, m_Elasticity is always used as is.
                        position[axis] = Mathf.SmoothDamp(m_Content.anchoredPosition[axis], m_Content.anchoredPosition[axis] + offset[axis], ref speed, smooth, Mathf.Infinity, deltaTime);
                        if (Mathf.Abs(speed) < 1f) speed = 0f;
                        m_Velocity[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f) m_Velocity[axis] = 0f;
                        position[axis] += m_Velocity[axis] * deltaTime;
                    }
                    else
                    {
                        m_Velocity[axis] = 0f;
                    }
                }
                if (m_MovementType == MovementType.Clamped)
                {
                    offset = CalculateOffset(position - m_Content.anchoredPosition);
                    position += offset;
                }
                SetContentAnchoredPosition(position);
            }

            if (m_Dragging && m_Inertia && deltaTime > 0f)
            {
                var newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
                float t = Mathf.Clamp01(deltaTime * 10f);
                m_Velocity = m_Velocity + (newVelocity - m_Velocity) * t;
            }

            if (m_ViewMin != m_PrevViewMin || m_ViewMax != m_PrevViewMax || m_ContentMin != m_PrevContentMin
                || m_ContentMax != m_PrevContentMax || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }

        void UpdatePrevData()
        {
            m_PrevPosition = m_Content == null ? Vector2.zero : m_Content.anchoredPosition;
            m_PrevViewMin = m_ViewMin; m_PrevViewMax = m_ViewMax;
            m_PrevContentMin = m_ContentMin; m_PrevContentMax = m_ContentMax;
        }

        // ---------------------------------------------------------------- bounds

        void UpdateBounds()
        {
            var view = viewRect;
            var r = view.rect;
            m_ViewMin = new Vector2(r.xMin, r.yMin);
            m_ViewMax = new Vector2(r.xMax, r.yMax);
            if (m_Content == null) { m_ContentMin = m_ContentMax = Vector2.zero; return; }

            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var min = new Vector2(float.MaxValue, float.MaxValue);
            var max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                Vector2 p = view.InverseTransformPoint(c);
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }

            // Content smaller than the view is treated as view-sized, placed by its pivot (as Unity does).
            var pivot = m_Content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float viewSize = m_ViewMax[axis] - m_ViewMin[axis];
                float size = max[axis] - min[axis];
                float excess = viewSize - size;
                if (excess <= 0f) continue;
                float centre = (min[axis] + max[axis]) * 0.5f - excess * (pivot[axis] - 0.5f);
                min[axis] = centre - viewSize * 0.5f;
                max[axis] = centre + viewSize * 0.5f;
            }
            m_ContentMin = min;
            m_ContentMax = max;
        }

        /// <summary>How far the content (moved by delta) must go back to be within the view's limits.</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            var min = m_ContentMin + delta;
            var max = m_ContentMax + delta;
            if (m_Horizontal)
            {
                float maxOffset = m_ViewMax.x - max.x;
                float minOffset = m_ViewMin.x - min.x;
                if (minOffset < -0.001f) offset.x = minOffset;
                else if (maxOffset > 0.001f) offset.x = maxOffset;
            }
            if (m_Vertical)
            {
                float maxOffset = m_ViewMax.y - max.y;
                float minOffset = m_ViewMin.y - min.y;
                if (maxOffset > 0.001f) offset.y = maxOffset;
                else if (minOffset < -0.001f) offset.y = minOffset;
            }
            return offset;
        }
    }
}
