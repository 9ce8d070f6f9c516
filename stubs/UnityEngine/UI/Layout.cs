// Stand-in for UnityEngine.UI layout components, LayoutUtility and LayoutRebuilder (Unity UI): settings kept as set; a
// horizontal layout group places its children in a row (each at its own size, as without child control) once a frame.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A component that can take its RectTransform out of layout.</summary>
    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;

        protected GridLayoutGroup() { }

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    /// <summary>
    /// Places its active children left to right in sibling order from its upper-left corner, each at its own size, with
    /// spacing between them, as Unity's layout rebuild does before a frame is drawn (here in LateUpdate).
    /// </summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        protected HorizontalLayoutGroup() { }

        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        protected virtual void LateUpdate()
        {
            float x = 0f;
            foreach (Transform child in transform)
            {
                if (!(child is RectTransform rect) || !child.gameObject.activeSelf) continue;
                if (child.GetComponent<ILayoutIgnorer>() is ILayoutIgnorer ignorer && ignorer.ignoreLayout) continue;
                rect.anchorMin = rect.anchorMax = new Vector2(0f, 1f);
                var size = rect.sizeDelta;
                rect.anchoredPosition = new Vector2(x + size.x * rect.pivot.x, -size.y * (1f - rect.pivot.y));
                x += size.x + m_Spacing;
            }
        }
    }

    public static class LayoutUtility
    {
        /// <summary>The minimum height layout would give rect: no element here declares one (Image and Text have none,
        /// and layout groups compute nothing), so it is 0.</summary>
        public static float GetMinHeight(RectTransform rect) => 0f;
    }

    /// <summary>No layout runs here, so a rebuild has nothing to do.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
