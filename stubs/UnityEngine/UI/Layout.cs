// Stand-in for UnityEngine.UI layout components, LayoutUtility and LayoutRebuilder (Unity UI): settings kept as set; no layout is computed.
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
