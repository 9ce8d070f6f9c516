// Stand-in for UnityEngine.Sprite members (Unity engine): a rectangle of a texture with a pivot and pixels-per-unit, giving real bounds.
namespace UnityEngine
{
    public sealed partial class Sprite
    {
        Texture2D m_texture;
        Rect m_rect;
        Vector2 m_pivot;             // in pixels, from the rect's bottom-left corner
        float m_pixelsPerUnit = 100f;

        /// <summary>A sprite showing rect of the texture; pivot is relative to the rect (0..1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new System.ArgumentNullException(nameof(texture));
            return new Sprite
            {
                name = string.Empty,
                m_texture = texture,
                m_rect = rect,
                m_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f
            };
        }

        /// <summary>The texture; a placeholder sprite (missing art) gets a blank one of 32x32, named like the sprite.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    m_texture = new Texture2D(32, 32) { name = name };
                    m_rect = new Rect(0f, 0f, 32f, 32f);
                    m_pivot = new Vector2(16f, 16f);
                }
                return m_texture;
            }
        }

        public Rect rect
        {
            get
            {
                if (m_texture == null) _ = texture;
                return m_rect;
            }
        }

        public Vector2 pivot
        {
            get
            {
                if (m_texture == null) _ = texture;
                return m_pivot;
            }
        }

        public float pixelsPerUnit => m_pixelsPerUnit;

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var r = rect;
                var size = new Vector3(r.width / m_pixelsPerUnit, r.height / m_pixelsPerUnit, 0f);
                var centre = new Vector3((r.width * 0.5f - m_pivot.x) / m_pixelsPerUnit, (r.height * 0.5f - m_pivot.y) / m_pixelsPerUnit, 0f);
                return new Bounds(centre, size);
            }
        }
    }
}
