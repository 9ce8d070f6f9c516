using UnityEngine;

namespace Cinemachine.Utility
{
    /// <summary>
    /// Handy extensions for Rect
    /// </summary>
    public static class UnityRectExtensions
    {
        /// <summary>
        /// Returns a copy of this rectangle, inflated by delta.x on the
        /// horizontal sides and delta.y on the vertical sides.
        /// Negative values cause the rectangle to be smaller.
        /// </summary>
        /// <param name="r">Original rectangle</param>
        /// <param name="delta">Size delta to apply to the rectangle.</param>
        /// <returns>A new rectangle with the size delta applied</returns>
        public static Rect Inflated(this Rect r, Vector2 delta)
        {
            // Each side moves out by delta, so the size grows by twice delta and the center stays
            // put. For example, a 10x4 rect with delta (1,1) becomes 12x6.
            return new Rect(
                r.xMin - delta.x, r.yMin - delta.y, 
                r.width + delta.x * 2, r.height + delta.y * 2);
        }
    }
}
