// Stand-in for UnityEngine.GUI, GUILayout, GUISkin, GUIStyle and ScaleMode (Unity engine's immediate-mode GUI): calls are accepted and nothing is drawn; scroll positions come back unchanged.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public class GUIStyle
    {
        public GUIStyle() { }

        /// <summary>
        /// Copies only name and fontSize; Unity's copy constructor copies every property of the
        /// style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            fontSize = other.fontSize;
        }

        public string name { get; set; } = string.Empty;
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        readonly Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>(System.StringComparer.OrdinalIgnoreCase);

        public GUIStyle window => GetStyle("window");

        /// <summary>The style of that name (made on first use).</summary>
        public GUIStyle GetStyle(string styleName)
        {
            styleName = styleName ?? string.Empty;
            // An unknown name gets a new empty style, stored under that name; Unity logs a warning
            // and returns the skin's error style instead.
            if (!m_styles.TryGetValue(styleName, out var s)) m_styles[styleName] = s = new GUIStyle { name = styleName };
            return s;
        }
    }

    public static class GUI
    {
        static GUISkin s_skin;

        public static GUISkin skin
        {
            get
            {
                if (s_skin == null) s_skin = ScriptableObject.CreateInstance<GUISkin>();
                return s_skin;
            }
            set => s_skin = value;
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_type;
        internal readonly float m_value;

        internal GUILayoutOption(string type, float value)
        {
            m_type = type;
            m_value = value;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);

        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
        public static void EndArea() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }

        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}
