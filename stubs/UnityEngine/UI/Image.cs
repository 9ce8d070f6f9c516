// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI): sprite or texture, fill and aspect kept as set; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private float m_FillAmount = 1f;

        protected Image() { }

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        protected RawImage() { }

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }
}
