/*
 * Localized text for TextMesh Pro. TMSettings keeps a template string and optional format
 * arguments, formats them into the TextMeshProUGUI, and turns literal backslash-n pairs into real
 * newlines. TMSetting is a serializable snapshot of the component's visual properties. Setting
 * captures the snapshot from a component, SetObject applies it back, and Equals tests whether a
 * component already matches it. The generic base types pair the text component with this setting
 * type.
 */
using System;
using TMPro;
using UnityEngine;

namespace Language.Components
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	[AddComponentMenu("MultiLanguageTools/Text TM")]
	public class TMSettings : AComponentsLanguageSettings<TextMeshProUGUI, TMSetting>
	{
		/// <summary>
		/// When this is null, UpdateText shows the template as is, without string.Format.
		/// </summary>
		private object[] m_values;
		/// <summary>
		/// Starts empty, so UpdateText clears the component's text until a template is set.
		/// </summary>
		private string m_textcached = string.Empty;

		/// <summary>
		/// Assigning through this property does not refresh the text; call UpdateText afterwards.
		/// </summary>
		public object[] values
		{
			get { return m_values; }
			set { m_values = value; }
		}
		/// <summary>
		/// Like values, setting this does not redraw; only the SetText and SetAttribute methods
		/// call UpdateText.
		/// </summary>
		public string textCached
		{
			get { return m_textcached; }
			set { m_textcached = value; }
		}

		/// <summary>
		/// Earlier arguments are kept. After SetText("{0} pts", 5), a later SetText("Lv {0}") shows
		/// "Lv 5".
		/// </summary>
		public void SetText(string text)
		{
			m_textcached = text;
			UpdateText();
		}
		public void SetText(string text, params object[] values)
		{
			m_textcached = text;
			m_values = values;
			UpdateText();
		}
		/// <summary>
		/// Keeps the cached template and swaps only the arguments, e.g. for a counter that changes
		/// while its label stays the same.
		/// </summary>
		public void SetAttribute(params object[] values)
		{
			m_values = values;
			UpdateText();
		}
		/// <summary>
		/// Example: template "Score: {0}\\nBest" with values {10} becomes "Score: 10" and "Best" on
		/// two lines. string.Format throws FormatException when the template uses an index beyond
		/// the values given, and a null template throws on Equals.
		/// </summary>
		public virtual void UpdateText()
		{
			if (!m_textcached.Equals(string.Empty))
			{
				if (m_values == null)
				{
					m_component.text = m_textcached.Replace("\\n", "\n");
				}
				else
				{
					// Replace runs after Format, so literal backslash-n pairs inside argument
					// values are also turned into newlines.
					m_component.text = string.Format(m_textcached, m_values).Replace("\\n", "\n");
				}
			}
			else if (m_textcached.Equals(string.Empty))
			{
				m_component.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Holds one set of TextMesh Pro appearance values. Any property added here must be handled in
	/// Setting, SetObject and Equals to stay in step.
	/// </summary>
	[Serializable]
	public class TMSetting : AComponentLanguageSetting<TextMeshProUGUI>
	{
		[SerializeField]
		public TMP_FontAsset font;
		[SerializeField]
		public Material fontMaterial;
		[SerializeField]
		public Color color;
		[SerializeField]
		public bool enableVertexGradient;
		[SerializeField]
		public TMP_ColorGradient colorGradientPreset;
		[SerializeField]
		public VertexGradient colorGradient;
		[SerializeField]
		public float fontSize;
		[SerializeField]
		public bool enableAutoSizing;
		[SerializeField]
		public float fontSizeMin;
		[SerializeField]
		public float fontSizeMax;
		[SerializeField]
		public FontStyles fontStyle;
		[SerializeField]
		public TextAlignmentOptions alignment;
		[SerializeField]
		public float characterSpacing;
		[SerializeField]
		public float wordSpacing;
		[SerializeField]
		public float lineSpacing;
		[SerializeField]
		public float paragraphSpacing;
		[SerializeField]
		public bool enableWordWrapping;
		[SerializeField]
		public TextOverflowModes overflowMode;
		[SerializeField]
		public TextureMappingOptions horizontalMapping;
		[SerializeField]
		public TextureMappingOptions verticalMapping;
		[SerializeField]
		public bool enableKerning;
		[SerializeField]
		public bool extraPadding;
		[SerializeField]
		public Vector4 margin;
		[SerializeField]
		public VertexSortingOrder geometrySortingOrder;
		[SerializeField]
		public bool richText;
		[SerializeField]
		public bool raycastTarget;
		[SerializeField]
		public bool parseCtrlCharacters;
		[SerializeField]
		public bool useMaxVisibleDescender;
		[SerializeField]
		public TMP_SpriteAsset spriteAsset;

		/// <summary>
		/// Copies each property from the component into the snapshot; SetObject is its exact
		/// mirror.
		/// </summary>
		public override void Setting(TextMeshProUGUI obj)
		{
			font = obj.font;
			fontMaterial = obj.material;
			color = obj.color;
			enableVertexGradient = obj.enableVertexGradient;
			colorGradientPreset = obj.colorGradientPreset;
			colorGradient = obj.colorGradient;
			fontSize = obj.fontSize;
			enableAutoSizing = obj.enableAutoSizing;
			fontSizeMin = obj.fontSizeMin;
			fontSizeMax = obj.fontSizeMax;
			fontStyle = obj.fontStyle;
			alignment = obj.alignment;
			characterSpacing = obj.characterSpacing;
			wordSpacing = obj.wordSpacing;
			lineSpacing = obj.lineSpacing;
			paragraphSpacing = obj.paragraphSpacing;
			enableWordWrapping = obj.enableWordWrapping;
			overflowMode = obj.overflowMode;
			horizontalMapping = obj.horizontalMapping;
			verticalMapping = obj.verticalMapping;
			enableKerning = obj.enableKerning;
			extraPadding = obj.extraPadding;
			margin = obj.margin;
			geometrySortingOrder = obj.geometrySortingOrder;
			richText = obj.richText;
			raycastTarget = obj.raycastTarget;
			parseCtrlCharacters = obj.parseCtrlCharacters;
			useMaxVisibleDescender = obj.useMaxVisibleDescender;
			spriteAsset = obj.spriteAsset;
		}

		/// <summary>
		/// The ref parameter is only used to set properties; the reference itself is never
		/// reassigned.
		/// </summary>
		public override void SetObject(ref TextMeshProUGUI obj)
		{
			obj.font = font;
			obj.material = fontMaterial;
			obj.color = color;
			obj.enableVertexGradient = enableVertexGradient;
			obj.colorGradientPreset = colorGradientPreset;
			obj.colorGradient = colorGradient;
			obj.fontSize = fontSize;
			obj.enableAutoSizing = enableAutoSizing;
			obj.fontSizeMin = fontSizeMin;
			obj.fontSizeMax = fontSizeMax;
			obj.fontStyle = fontStyle;
			obj.alignment = alignment;
			obj.characterSpacing = characterSpacing;
			obj.wordSpacing = wordSpacing;
			obj.lineSpacing = lineSpacing;
			obj.paragraphSpacing = paragraphSpacing;
			obj.enableWordWrapping = enableWordWrapping;
			obj.overflowMode = overflowMode;
			obj.horizontalMapping = horizontalMapping;
			obj.verticalMapping = verticalMapping;
			obj.enableKerning = enableKerning;
			obj.extraPadding = extraPadding;
			obj.margin = margin;
			obj.geometrySortingOrder = geometrySortingOrder;
			obj.richText = richText;
			obj.raycastTarget = raycastTarget;
			obj.parseCtrlCharacters = parseCtrlCharacters;
			obj.useMaxVisibleDescender = useMaxVisibleDescender;
			obj.spriteAsset = spriteAsset;

		}

		/// <summary>
		/// Compares against a TextMeshProUGUI component, not another TMSetting, and returns true
		/// when the component already shows every captured value. A null argument throws from
		/// GetType.
		/// </summary>
		public override bool Equals(object obj)
		{
			// This is an exact type match, so a subclass of TextMeshProUGUI also returns false.
			if (obj.GetType() != typeof(TextMeshProUGUI)) return false;
			TextMeshProUGUI setting = (TextMeshProUGUI)obj;
			if (setting.font != this.font) return false;
			if (setting.material != fontMaterial) return false;
			if (setting.color != color) return false;
			if (setting.enableVertexGradient != enableVertexGradient) return false;
			if (setting.colorGradientPreset != colorGradientPreset) return false;
			// VertexGradient is compared one corner color at a time.
			if (setting.colorGradient.bottomLeft != colorGradient.bottomLeft) return false;
			if (setting.colorGradient.bottomRight != colorGradient.bottomRight) return false;
			if (setting.colorGradient.topLeft != colorGradient.topLeft) return false;
			if (setting.colorGradient.topRight != colorGradient.topRight) return false;
			if (setting.fontSize != fontSize) return false;
			if (setting.enableAutoSizing != enableAutoSizing) return false;
			if (setting.fontSizeMin != fontSizeMin) return false;
			if (setting.fontSizeMax != fontSizeMax) return false;
			if (setting.fontStyle != fontStyle) return false;
			if (setting.alignment != alignment) return false;
			if (setting.characterSpacing != characterSpacing) return false;
			if (setting.wordSpacing != wordSpacing) return false;
			if (setting.lineSpacing != lineSpacing) return false;
			if (setting.paragraphSpacing != paragraphSpacing) return false;
			if (setting.enableWordWrapping != enableWordWrapping) return false;
			if (setting.overflowMode != overflowMode) return false;
			if (setting.horizontalMapping != horizontalMapping) return false;
			if (setting.verticalMapping != verticalMapping) return false;
			if (setting.enableKerning != enableKerning) return false;
			if (setting.extraPadding != extraPadding) return false;
			if (setting.margin != margin) return false;
			if (setting.geometrySortingOrder != geometrySortingOrder) return false;
			if (setting.richText != richText) return false;
			if (setting.raycastTarget != raycastTarget) return false;
			if (setting.parseCtrlCharacters != parseCtrlCharacters) return false;
			if (setting.useMaxVisibleDescender != useMaxVisibleDescender) return false;
			if (setting.spriteAsset != spriteAsset) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
