/*
 * Localized text for legacy UGUI Text. It uses the same template and argument handling as the
 * TextMesh Pro version: arguments persist across SetText, and literal backslash-n pairs become
 * newlines. TextLanguageSetting snapshots the Text appearance. A material is captured only when it
 * is not the default UI material and is applied only when one was captured, so components using
 * the default keep whatever material they have.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Language.Components
{
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("MultiLanguageTools/Text")]
    public class TextLanguageSettings : AComponentsLanguageSettings<Text, TextLanguageSetting>
    {
		private object[] m_values;
		private string m_textcached = string.Empty;

		public object[] values
		{
			get { return m_values; }
			set { m_values = value; }
		}
		public string textCached
		{
			get { return m_textcached; }
			set { m_textcached = value; }
		}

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
		public void SetAttribute(params object[] values)
        {
			m_values = values;
			UpdateText();
		}
		/// <summary>
		/// Example: template "{0} coins" with values {3} shows "3 coins". With values null, the
		/// template is shown unformatted.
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
					m_component.text = string.Format(m_textcached, m_values).Replace("\\n", "\n");
				}
			}
			else if (m_textcached.Equals(string.Empty))
			{
				m_component.text = string.Empty;
			}
		}
	}

	[Serializable]
	public class TextLanguageSetting : AComponentLanguageSetting<Text>
	{
		[SerializeField]
		public Color color;
		[SerializeField]
		public bool raycastTarget;
		[SerializeField]
		public Font font;
		[SerializeField]
		public int fontSize;
		[SerializeField]
		public FontStyle fontStyle;
		[SerializeField]
		public Material material;
		[SerializeField]
		public bool bestFit;
		[SerializeField]
		public int minSize;
		[SerializeField]
		public int maxSize;
		[SerializeField]
		public bool richText;
		[SerializeField]
		public TextAnchor textAnchor;
		[SerializeField]
		public HorizontalWrapMode horizontalWrapMode;
		[SerializeField]
		public VerticalWrapMode verticalWrapMode;
		[SerializeField]
		public float lineSpacing;

		public override void Setting(Text obj)
		{
			font = obj.font;
			fontSize = obj.fontSize;
			fontStyle = obj.fontStyle;
			bestFit = obj.resizeTextForBestFit;
			minSize = obj.resizeTextMinSize;
			maxSize = obj.resizeTextMaxSize;
			richText = obj.supportRichText;
			// Text's overflow settings are stored in the wrap-mode fields and written back in
			// SetObject.
			horizontalWrapMode = obj.horizontalOverflow;
			verticalWrapMode = obj.verticalOverflow;
			lineSpacing = obj.lineSpacing;
			textAnchor = obj.alignment;
			color = obj.color;
 
			// When the component has no material or uses the default UI one, the field keeps its
			// earlier value, which is null on a fresh snapshot.
			if (obj.material != null && obj.material.name != "Default UI Material") material = obj.material;
			raycastTarget = obj.raycastTarget;
		}

		public override void SetObject(ref Text obj)
		{
			obj.font = font;
			obj.fontSize = fontSize;
			obj.fontStyle = fontStyle;
			obj.resizeTextForBestFit = bestFit;
			obj.resizeTextMinSize = minSize;
			obj.resizeTextMaxSize = maxSize;
			obj.supportRichText = richText;
			obj.horizontalOverflow = horizontalWrapMode;
			obj.verticalOverflow = verticalWrapMode;
			obj.lineSpacing = lineSpacing;
			obj.alignment = textAnchor;
			obj.color = color;

			// A null material is skipped, leaving the component's current material in place.
			if (material != null) obj.material = material;
			obj.raycastTarget = raycastTarget;
		}

		/// <summary>
		/// Unlike the TextMesh Pro version, this compares with another TextLanguageSetting of
		/// exactly this type. A null argument throws from GetType.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj.GetType() != typeof(TextLanguageSetting)) return false;
			TextLanguageSetting setting = (TextLanguageSetting)obj;
			if (setting.font != this.font) return false;
			if (setting.fontSize != fontSize) return false;
			if (setting.fontStyle != fontStyle) return false;
			if (setting.bestFit != bestFit) return false;
			if (setting.minSize != minSize) return false;
			if (setting.maxSize != maxSize) return false;
			if (setting.richText != richText) return false;
			if (setting.horizontalWrapMode != horizontalWrapMode) return false;
			if (setting.verticalWrapMode != verticalWrapMode) return false;
			if (setting.lineSpacing != lineSpacing) return false;
			if (setting.textAnchor != textAnchor) return false;
			if (setting.color != color) return false;
			if (setting.raycastTarget != raycastTarget) return false;


			// Material is compared only when both are set. Two default materials match, a default
			// against a custom one fails, and if either side is null the materials count as equal.
			if (setting.material != null && material != null) {
				if (setting.material.name == "Default UI Material")
                {
					if (material != null && material.name != "Default UI Material") return false;
				}
				else if (setting.material != this.material)
				{
					return false;
				}
			}

			return true;
        }

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
