// Stand-in for UnityEngine.UI.InputField (Unity UI): text kept (filtered by the content type, as typing would be) and onValueChanged fired when it changes; no keyboard.
using System;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, IntegerNumber = 2, DecimalNumber = 3 }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        protected InputField() { }

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }

        /// <summary>The text; characters the content type doesn't accept are dropped, as the field would refuse them when typed.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                string v = Filter(value ?? string.Empty);
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        string Filter(string value)
        {
            if (m_ContentType != ContentType.IntegerNumber && m_ContentType != ContentType.DecimalNumber) return value;
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsDigit(c) && c <= '9') { sb.Append(c); continue; }
                if (c == '-' && sb.Length == 0) { sb.Append(c); continue; }
                if ((c == '.' || c == ',') && m_ContentType == ContentType.DecimalNumber && sb.ToString().IndexOfAny(new[] { '.', ',' }) < 0) sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
