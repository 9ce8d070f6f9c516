// Stand-in for TMPro.TMP_Text and TextMeshProUGUI (TextMesh Pro): the text and its style settings kept as set; no glyphs are laid out.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// The setters here only store the value. In TextMesh Pro, setting a property also marks the
    /// text's layout and mesh dirty so they are rebuilt. Here nothing is rebuilt, so preferred
    /// sizes and the drawn text never change.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private bool m_enableVertexGradient;
        [SerializeField] private TMP_ColorGradient m_fontColorGradientPreset;
        [SerializeField] private VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        [SerializeField] private float m_fontSize = 36f;
        [SerializeField] private bool m_enableAutoSizing;
        [SerializeField] private float m_fontSizeMin = 18f;
        [SerializeField] private float m_fontSizeMax = 72f;
        [SerializeField] private FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] private TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] private float m_characterSpacing;
        [SerializeField] private float m_wordSpacing;
        [SerializeField] private float m_lineSpacing;
        [SerializeField] private float m_paragraphSpacing;
        [SerializeField] private bool m_enableWordWrapping = true;
        [SerializeField] private TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] private TextureMappingOptions m_horizontalMapping = TextureMappingOptions.Character;
        [SerializeField] private TextureMappingOptions m_verticalMapping = TextureMappingOptions.Character;
        [SerializeField] private bool m_enableKerning = true;
        [SerializeField] private bool m_enableExtraPadding;
        [SerializeField] private Vector4 m_margin;
        [SerializeField] private VertexSortingOrder m_geometrySortingOrder = VertexSortingOrder.Normal;
        [SerializeField] private bool m_isRichText = true;
        [SerializeField] private bool m_parseCtrlCharacters = true;
        [SerializeField] private bool m_useMaxVisibleDescender = true;
        [SerializeField] private TMP_SpriteAsset m_spriteAsset;

        /// <summary>The shown string; null is kept as empty.</summary>
        public virtual string text { get => m_text; set => m_text = value ?? string.Empty; }

        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }

        /// <summary>The material the text uses (one per component here: no per-instance copy is made).</summary>
        public virtual Material fontMaterial { get => material; set => material = value; }

        public bool enableVertexGradient { get => m_enableVertexGradient; set => m_enableVertexGradient = value; }
        public TMP_ColorGradient colorGradientPreset { get => m_fontColorGradientPreset; set => m_fontColorGradientPreset = value; }
        public VertexGradient colorGradient { get => m_fontColorGradient; set => m_fontColorGradient = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        /// <summary>
        /// With auto sizing on, TextMesh Pro's layout picks a size between fontSizeMin and
        /// fontSizeMax and fontSize then reads that size. Here no layout runs, so fontSize stays
        /// whatever was last set.
        /// </summary>
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public float characterSpacing { get => m_characterSpacing; set => m_characterSpacing = value; }
        public float wordSpacing { get => m_wordSpacing; set => m_wordSpacing = value; }
        public float lineSpacing { get => m_lineSpacing; set => m_lineSpacing = value; }
        public float paragraphSpacing { get => m_paragraphSpacing; set => m_paragraphSpacing = value; }
        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }
        public TextOverflowModes overflowMode { get => m_overflowMode; set => m_overflowMode = value; }
        public TextureMappingOptions horizontalMapping { get => m_horizontalMapping; set => m_horizontalMapping = value; }
        public TextureMappingOptions verticalMapping { get => m_verticalMapping; set => m_verticalMapping = value; }
        public bool enableKerning { get => m_enableKerning; set => m_enableKerning = value; }
        public bool extraPadding { get => m_enableExtraPadding; set => m_enableExtraPadding = value; }
        public virtual Vector4 margin { get => m_margin; set => m_margin = value; }
        public VertexSortingOrder geometrySortingOrder { get => m_geometrySortingOrder; set => m_geometrySortingOrder = value; }
        public bool richText { get => m_isRichText; set => m_isRichText = value; }
        public bool parseCtrlCharacters { get => m_parseCtrlCharacters; set => m_parseCtrlCharacters = value; }
        public bool useMaxVisibleDescender { get => m_useMaxVisibleDescender; set => m_useMaxVisibleDescender = value; }
        public TMP_SpriteAsset spriteAsset { get => m_spriteAsset; set => m_spriteAsset = value; }
    }

    /// <summary>TextMesh Pro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
