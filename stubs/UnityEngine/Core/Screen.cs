// Stand-in for UnityEngine.Screen (Unity engine): a 1080x1920 portrait phone unless the host/tests say otherwise (Engine.SetScreen).
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5,
        Landscape = 3
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static ScreenOrientation s_orientation = ScreenOrientation.Portrait;

        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 420f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Here fullScreen and fullScreenMode are independent fields, while in Unity fullScreen
        /// follows the mode, for example false when the mode is Windowed.
        /// </summary>
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        /// <summary>
        /// The safe area is always the whole screen, with none of the device cutouts that Unity
        /// subtracts.
        /// </summary>
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        /// <summary>
        /// The refresh rate is fixed at 60, and resolutions lists only the current size. Unity
        /// reports the display's real modes.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };

        /// <summary>Setting a portrait/landscape orientation turns the screen (width and height swap when needed).</summary>
        public static ScreenOrientation orientation
        {
            get => s_orientation;
            set
            {
                s_orientation = value;
                bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if ((portrait && width > height) || (landscape && height > width))
                {
                    int w = width;
                    width = height;
                    height = w;
                }
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);

        /// <summary>
        /// The preferred refresh rate is ignored. Only the size and the full-screen flag are
        /// stored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
            dpi = 420f;
            s_orientation = ScreenOrientation.Portrait;
            sleepTimeout = SleepTimeout.SystemSetting;
            fullScreen = true;
            fullScreenMode = FullScreenMode.FullScreenWindow;
            autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }
}
