// Stand-in for UnityEngine.Material members and UnityEngine.Shader (Unity engine): materials keep the property values set on them (by name or property id); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();

        static Shader()
        {
            Engine.Resetting += () => { lock (s_found) s_found.Clear(); };
        }

        /// <summary>The shader of that name (one instance per name, as the built player's shaders are).</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_found)
            {
                // Any nonempty name gives a shader here, unlike Unity, where Find returns null for
                // a shader that is not in the build.
                if (!s_found.TryGetValue(name, out var s) || !IsAlive(s)) s_found[name] = s = new Shader { name = name };
                return s;
            }
        }

        /// <summary>A stable id per property name for this run.</summary>
        public static int PropertyToID(string name)
        {
            name = name ?? string.Empty;
            lock (s_ids)
            {
                if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1;
                return id;
            }
        }

        /// <summary>
        /// Every shader here has the fixed queue 2000, whereas Unity takes a shader's queue from
        /// that shader's own Queue tag.
        /// </summary>
        public int renderQueue { get; internal set; } = 2000;
    }

    public partial class Material
    {
        Dictionary<int, float> m_floats = new Dictionary<int, float>();
        Dictionary<int, Color> m_colors = new Dictionary<int, Color>();
        Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();
        int m_renderQueue = -1;

        static readonly int s_Color = Shader.PropertyToID("_Color");
        static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        /// <summary>A copy of the source material's shader and property values.</summary>
        public Material(Material source)
        {
            if (source == null) throw new System.ArgumentNullException(nameof(source));
            CopyFrom(source);
            name = source.name;
        }

        void CopyFrom(Material source)
        {
            shader = source.shader;
            m_floats = new Dictionary<int, float>(source.Floats);
            m_colors = new Dictionary<int, Color>(source.Colors);
            m_textures = new Dictionary<int, Texture>(source.Textures);
            m_renderQueue = source.m_renderQueue;
        }

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy.CopyFrom(this);
            return copy;
        }

        public Shader shader { get; set; }

        /// <summary>The shader's queue unless one was set on the material.</summary>
        public int renderQueue
        {
            get => m_renderQueue >= 0 ? m_renderQueue : shader != null ? shader.renderQueue : 2000;
            set => m_renderQueue = value;
        }

        public Color color
        {
            get => GetColor(s_Color);
            set => SetColor(s_Color, value);
        }

        public Texture mainTexture
        {
            get => GetTexture(s_MainTex);
            set => SetTexture(s_MainTex, value);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        /// <summary>
        /// Unset properties read as 0 here, and in the two getters below as transparent black or
        /// null, while a Unity material starts out with its shader's default property values.
        /// </summary>
        public float GetFloat(int nameID) => Floats.TryGetValue(nameID, out var v) ? v : 0f;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Colors.TryGetValue(nameID, out var v) ? v : new Color(0f, 0f, 0f, 0f);

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Textures.TryGetValue(nameID, out var v) ? v : null;

        // placeholders made without running a constructor still get their tables
        Dictionary<int, float> Floats => m_floats ??= new Dictionary<int, float>();
        Dictionary<int, Color> Colors => m_colors ??= new Dictionary<int, Color>();
        Dictionary<int, Texture> Textures => m_textures ??= new Dictionary<int, Texture>();
    }
}
