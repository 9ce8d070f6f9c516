// Stand-in for the native Android language plugin "com.bridadex.BxLanguage" (reached through
// AndroidJavaClass): keeps the application language code, which starts as the device's ("en" here).
using UnityEngine;

namespace Bridadex
{
    [JavaClassStandIn("com.bridadex.BxLanguage")]
    public static class BxLanguageNativePlugin
    {
        static string s_language = "en";

        static BxLanguageNativePlugin() { Engine.Resetting += () => s_language = "en"; }

        public static string getDefaultLanguage() { return s_language; }
        public static void setDefaultLanguage(string language) { s_language = language; }
        public static string getStringLanguage(string property, string defaultValue) { return defaultValue; }
    }
}
