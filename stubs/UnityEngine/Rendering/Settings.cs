// Stand-in for UnityEngine.RenderSettings and QualitySettings (Unity engine): the scene's lighting values and the quality level, kept as set.
namespace UnityEngine
{
    public static class RenderSettings
    {
        static Material s_skybox;
        static bool s_skyboxSet;

        static RenderSettings()
        {
            Engine.Resetting += Reset;
        }

        static void Reset()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            s_skybox = null;
            s_skyboxSet = false;
        }

        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>The scene's skybox material: the engine's default skybox until one is set.</summary>
        public static Material skybox
        {
            get
            {
                if (!s_skyboxSet)
                {
                    s_skybox = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
                    s_skyboxSet = true;
                }
                return s_skybox;
            }
            set
            {
                s_skybox = value;
                s_skyboxSet = true;
            }
        }
    }

    public static class QualitySettings
    {
        static int s_level;

        static QualitySettings()
        {
            Engine.Resetting += () => s_level = 0;
        }

        /// <summary>Unity's default quality levels (the project's own list is not known here).</summary>
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        /// <summary>Starts at level 0.</summary>
        public static int GetQualityLevel() => s_level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            if (index < 0 || index >= names.Length) return;
            s_level = index;
        }
    }
}
