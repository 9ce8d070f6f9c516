// Stand-in for UnityEngine.Application (Unity engine): an Android player's paths, identity and settings; values the host/tests set through Engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Application's statics here are plain values with fixed starting points: paths come from the
    /// program's folder and the system temp folder, and the player reports itself as a
    /// store-installed Android build. Events fire only when the internal Raise methods are called,
    /// and Reset puts the events and settings back to those starting values.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Lumin = 33, Stadia = 34, CloudRendering = 35, PS5 = 38
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42, Hindi = 43, Serbian = 44,
        [Obsolete("Use Hungarian instead")] Hugarian = 18
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public enum ApplicationInstallMode { Unknown = 0, Store = 1, DeveloperBuild = 2, Adhoc = 3, Enterprise = 4, Editor = 5 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        internal static string s_persistentDataPath;
        internal static bool s_isFocused = true;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        /// <summary>Folder named by UNITY_PERSISTENT_DATA_PATH, else a fresh temporary folder per Engine.Reset.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null) Engine.NewPersistentDataPath();
                return s_persistentDataPath;
            }
        }

        /// <summary>
        /// The folder the program runs from; on an Android player Unity gives the path of the .apk
        /// instead.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "unity-standin-cache");
        public static string consoleLogPath => string.Empty;

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => false;
        public static bool isPlaying => true;
        public static bool isBatchMode => false;
        public static bool isFocused => s_isFocused;

        public static string version { get; internal set; } = "1.0";
        public static string identifier { get; internal set; } = "com.standin.game";
        public static string productName { get; internal set; } = "Game";
        public static string companyName { get; internal set; } = "Company";
        public static string unityVersion => "2019.4.40f1";
        public static string installerName => "com.android.vending";
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;
        public static string buildGUID => string.Empty;
        public static string cloudProjectId => string.Empty;

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

        /// <summary>Recorded in Engine.OpenedUrls; nothing is opened.</summary>
        public static void OpenURL(string url)
        {
            lock (Engine.OpenedUrls) Engine.OpenedUrls.Add(url);
        }

        /// <summary>Recorded (Engine.QuitRequested); the host decides what to do.</summary>
        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            Engine.QuitRequested = true;
            Engine.QuitExitCode = exitCode;
        }

        [Obsolete("Application.ExternalEval is deprecated.")]
        public static void ExternalEval(string script) { }

        public static void ExternalCall(string functionName, params object[] args) { }

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) => false;

        public static bool CanStreamedLevelBeLoaded(string levelName) => UnityEngine.SceneManagement.SceneRegistry.Resolve(levelName, -1) != null;
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => UnityEngine.SceneManagement.SceneRegistry.Resolve(null, levelIndex) != null;

        /// <summary>
        /// Both events fire on the calling thread, threaded handlers first, whereas Unity raises
        /// logMessageReceived only on the main thread; a handler that throws is written to standard
        /// error and the remaining handlers still run.
        /// </summary>
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var threaded = logMessageReceivedThreaded;
            var main = logMessageReceived;
            foreach (var d in new Delegate[] { threaded, main })
            {
                if (d == null) continue;
                foreach (LogCallback h in d.GetInvocationList())
                {
                    try { h(condition, stackTrace, type); }
                    catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
                }
            }
        }

        internal static void RaiseQuitting() => Messages.Raise(quitting);
        internal static void RaiseFocusChanged(bool focus) => Messages.Raise(focusChanged, focus);

        internal static void Reset()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            quitting = null;
            focusChanged = null;
            s_isFocused = true;
            platform = RuntimePlatform.Android;
            version = "1.0";
            identifier = "com.standin.game";
            productName = "Game";
            companyName = "Company";
            targetFrameRate = -1;
            runInBackground = false;
            backgroundLoadingPriority = ThreadPriority.Normal;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            systemLanguage = SystemLanguage.English;
        }
    }
}
