// Stand-in for the native Android ad and remote-config plugin "com.bridadex.BxAds" (reached through
// AndroidJavaClass). Plain stand-in for the ads: no ad is ever filled. Small working replacement for the
// remote-config part: properties come from the local settings file (StandIns.StandInSettings) once the
// server request has completed, else the caller's default; the server request completes through the player loop and is announced to the
// GameObject "BxAds" as the native side does with UnitySendMessage.
using StandIns;
using UnityEngine;

namespace Bridadex
{
    [JavaClassStandIn("com.bridadex.BxAds")]
    public static class BxAdsNativePlugin
    {
        static bool s_requested;
        static bool s_executed;

        /// <summary>What the game last set with SetAdsEnabled (the native side keeps it).</summary>
        public static bool AdsEnabled { get; private set; } = true;

        static BxAdsNativePlugin()
        {
            Engine.Resetting += () => { s_requested = false; s_executed = false; AdsEnabled = true; };
        }

        public static void SetAdsEnabled(bool enabled) { AdsEnabled = enabled; }

        static void Request()
        {
            if (s_requested) return;
            s_requested = true;
            Engine.NextFrame(() =>
            {
                s_executed = true;
                var receiver = GameObject.Find("BxAds");
                if (receiver != null)
                    receiver.SendMessage("onAdsServerRequestCompleted", "", SendMessageOptions.DontRequireReceiver);
            });
        }

        // Show requests: no ad is filled, so the native side answers in the next frame that the ad closed
        // without showing, as it does when it has nothing to show.
        public static void OnLoaded() { Closed("onAdLoadClosedResult", ""); }
        public static void OnWin(int a, int b) { Closed("onAdWinClosedResult", ""); }
        public static void OnDie(int a, int b) { Closed("onAdLoseClosedResult", ""); }
        public static void OnApplicationExit() { Closed("onAdExitClosedResult", ""); }
        public static void showInterstitial(int placement) { Closed("onInterstitialClosed", "network=0"); }
        public static void ShowRewardedAd(string name) { Closed("onAdRewardedClosedResult", "false"); }

        static void Closed(string callback, string data)
        {
            Engine.NextFrame(() =>
            {
                var receiver = GameObject.Find("BxAds");
                if (receiver != null)
                    receiver.SendMessage(callback, data, SendMessageOptions.DontRequireReceiver);
            });
        }

        public static bool isAdServerQueryExcecuted() { Request(); return s_executed; }
        public static bool isAdsServerConnectionAvalaible() { Request(); return s_executed; }
        public static string getRequestError() { Request(); return ""; }

        public static int GetIntProperty(string property, int defaultValue)
        {
            Request();
            var value = StandInSettings.RemoteConfig()[property];
            return !s_executed || value == null ? defaultValue : (int)value;
        }

        public static string GetStringProperty(string property, string defaultValue)
        {
            Request();
            var value = StandInSettings.RemoteConfig()[property];
            return !s_executed || value == null ? defaultValue : (string)value;
        }
    }
}
