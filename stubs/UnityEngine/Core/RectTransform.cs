// Stand-in for UnityEngine.RectTransform (Unity engine): anchors, pivot, sizeDelta and the rect computed from the parent rect; no layout.
using System;

namespace UnityEngine
{
    public sealed partial class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_anchoredPosition = Vector2.zero;
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        internal float m_localZ;

        public RectTransform() { }

        // localPosition is derived: anchor reference point + anchoredPosition (+ z)
        internal override Vector3 GetLocalPositionCore()
        {
            var r = AnchorReference();
            return new Vector3(r.x + m_anchoredPosition.x, r.y + m_anchoredPosition.y, m_localZ);
        }

        internal override void SetLocalPositionCore(Vector3 value)
        {
            var r = AnchorReference();
            m_anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
            m_localZ = value.z;
        }

        /// <summary>Point of the parent's rect that anchoredPosition is measured from.</summary>
        Vector2 AnchorReference()
        {
            if (!(m_parent is RectTransform p)) return Vector2.zero;
            var pr = p.rect;
            float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
            float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }

        Vector2 ParentSize()
        {
            if (!(m_parent is RectTransform p)) return Vector2.zero;
            var r = p.rect;
            return new Vector2(r.width, r.height);
        }

        public Vector2 anchorMin { get => m_anchorMin; set { m_anchorMin = value; hasChanged = true; } }
        public Vector2 anchorMax { get => m_anchorMax; set { m_anchorMax = value; hasChanged = true; } }
        public Vector2 pivot { get => m_pivot; set { m_pivot = value; hasChanged = true; } }
        public Vector2 sizeDelta { get => m_sizeDelta; set { m_sizeDelta = value; hasChanged = true; } }
        public Vector2 anchoredPosition { get => m_anchoredPosition; set { m_anchoredPosition = value; hasChanged = true; } }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_localZ);
            set { m_anchoredPosition = new Vector2(value.x, value.y); m_localZ = value.z; hasChanged = true; }
        }

        /// <summary>The rectangle in local space: size from sizeDelta plus the anchors' share of the parent size, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                var ps = ParentSize();
                float w = m_sizeDelta.x + (m_anchorMax.x - m_anchorMin.x) * ps.x;
                float h = m_sizeDelta.y + (m_anchorMax.y - m_anchorMin.y) * ps.y;
                return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => m_anchoredPosition - Mul(m_sizeDelta, m_pivot);
            set
            {
                var offset = value - offsetMin;
                m_sizeDelta -= offset;
                m_anchoredPosition += Mul(offset, OneMinus(m_pivot));
                hasChanged = true;
            }
        }

        public Vector2 offsetMax
        {
            get => m_anchoredPosition + Mul(m_sizeDelta, OneMinus(m_pivot));
            set
            {
                var offset = value - offsetMax;
                m_sizeDelta += offset;
                m_anchoredPosition += Mul(offset, m_pivot);
                hasChanged = true;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize();
            if (axis == Axis.Horizontal) m_sizeDelta.x = size - ps.x * (m_anchorMax.x - m_anchorMin.x);
            else m_sizeDelta.y = size - ps.y * (m_anchorMax.y - m_anchorMin.y);
            hasChanged = true;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool fromEnd = edge == Edge.Top || edge == Edge.Right;
            float anchor = fromEnd ? 1f : 0f;
            if (vertical)
            {
                m_anchorMin.y = anchor; m_anchorMax.y = anchor; m_sizeDelta.y = size;
                m_anchoredPosition.y = fromEnd ? -inset - size * (1f - m_pivot.y) : inset + size * m_pivot.y;
            }
            else
            {
                m_anchorMin.x = anchor; m_anchorMax.x = anchor; m_sizeDelta.x = size;
                m_anchoredPosition.x = fromEnd ? -inset - size * (1f - m_pivot.x) : inset + size * m_pivot.x;
            }
            hasChanged = true;
        }

        /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        /// <summary>
        /// This body is empty because rect and localPosition are recomputed from the parent on
        /// every read. In Unity, this call forces its cached rect data to be recalculated.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        static Vector2 OneMinus(Vector2 v) => new Vector2(1f - v.x, 1f - v.y);
    }
}
