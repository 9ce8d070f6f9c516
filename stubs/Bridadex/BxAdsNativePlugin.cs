// Stand-in for the native Android ad and remote-config plugin "com.bridadex.BxAds" (reached through
// AndroidJavaClass). Plain stand-in for the ads: no ad is filled unless a test fills one. Small working replacement for the
// remote-config part: properties come from the local settings file (StandIns.StandInSettings) once the
// server request has completed, else the caller's default; the server request completes through the player loop and is announced to the
// GameObject "BxAds" as the native side does with UnitySendMessage. Keeps the consent state and records the
// show requests, banner requests and analytics calls it is given (Calls).
// Test-only switches (not plugin API): FillRewarded() fills one rewarded ad, whose show request then waits
// until the test's CompleteRewardedAd(watched) delivers the native "receive" message; ConsentRequired and
// ConsentAccepted are the device's consent state. Keeps the local notifications the game schedules
// (Notifications, NotificationsActive: stand-in records, not plugin API).
using System.Collections.Generic;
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

        /// <summary>Where the game last put the banner (SetBannerPosition).</summary>
        public static int BannerPosition { get; private set; }

        /// <summary>Whether the game last said play is under way (EnterInGame) or over (ExitInGame).</summary>
        public static bool InGame { get; private set; }

        /// <summary>The calls this plugin was given, e.g. "OnWin", "showBanner", "SaveButtonPress(Levels)" (stand-in record).</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Test switches: the consent dialog applies to this device / the player accepted it.</summary>
        public static bool ConsentRequired, ConsentAccepted;

        static bool s_rewardedFilled, s_rewardedShowing;

        /// <summary>A local notification as the game scheduled it (AddGameNotification); time in milliseconds from now.</summary>
        public class GameNotification { public string title, description, iconName; public int time, priority, repeats; }

        /// <summary>The notifications scheduled and not cleared (stand-in record).</summary>
        public static readonly List<GameNotification> Notifications = new List<GameNotification>();

        /// <summary>What the game last set with setGameNotificationActive.</summary>
        public static bool NotificationsActive { get; private set; }

        public static void AddGameNotification(string title, string description, int time, int priority, int repeats, string iconName)
        {
            Notifications.Add(new GameNotification { title = title, description = description, time = time, priority = priority, repeats = repeats, iconName = iconName });
        }

        public static void ClearGameNotifications() { Notifications.Clear(); }
        public static void setGameNotificationActive(bool active) { NotificationsActive = active; }

        static BxAdsNativePlugin()
        {
            Engine.Resetting += () => { s_requested = false; s_executed = false; AdsEnabled = true; BannerPosition = 0; InGame = false; };
            Engine.Resetting += () => { Calls.Clear(); ConsentRequired = false; ConsentAccepted = false; s_rewardedFilled = false; s_rewardedShowing = false; };
            Engine.Resetting += () => { Notifications.Clear(); NotificationsActive = false; };
        }

        static void Record(string call) { Calls.Add(call); }

        /// <summary>Test switch: one rewarded ad is filled; the next show request uses it up.</summary>
        public static void FillRewarded() { s_rewardedFilled = true; }

        /// <summary>Test switch: ends the rewarded ad being shown; the native side reports it through "receive".</summary>
        public static void CompleteRewardedAd(bool watched)
        {
            if (!s_rewardedShowing) return;
            s_rewardedShowing = false;
            Send("receive", watched ? "{\"status\":\"AD_REWARD_RECEIVED\",\"data\":\"1\"}" : "{\"status\":\"AD_REWARD_NOT_GIVEN\",\"data\":\"false\"}");
        }

        public static bool IsRewardedAdAvailableToShow() { return s_rewardedFilled; }
        public static void showBanner() { Record("showBanner"); }
        public static void hideBanner() { Record("hideBanner"); }
        public static int getBannerPosition() { return BannerPosition; }

        public static bool shouldConsent() { return ConsentRequired; }
        public static bool isConsentAccepted() { return ConsentAccepted; }
        public static void showConsent() { Record("showConsent"); }
        public static void revokeConsent() { Record("revokeConsent"); ConsentAccepted = false; }

        public static void SaveEnterScreen(string screen) { Record("SaveEnterScreen(" + screen + ")"); }
        public static void SaveButtonPress(string button) { Record("SaveButtonPress(" + button + ")"); }
        public static void SaveBackButtonPress() { Record("SaveBackButtonPress"); }
        public static void SaveLevelStart(string level) { Record("SaveLevelStart(" + level + ")"); }
        public static void SaveLevelDie(string level) { Record("SaveLevelDie(" + level + ")"); }
        public static void SaveLevelComplete(string level) { Record("SaveLevelComplete(" + level + ")"); }
        public static void SaveLevelRevive(string level, string reviveType) { Record("SaveLevelRevive(" + level + "," + reviveType + ")"); }
        public static void SaveItemBuy(string item, int amount, string price) { Record("SaveItemBuy(" + item + "," + amount + "," + price + ")"); }
        public static void SaveItemWin(string item, int amount) { Record("SaveItemWin(" + item + "," + amount + ")"); }
        public static void SaveItemSpend(string item, int amount) { Record("SaveItemSpend(" + item + "," + amount + ")"); }
        public static void SaveItemEquip(string item) { Record("SaveItemEquip(" + item + ")"); }
        public static void SaveInAppItemBuy(string item, int amount, string price) { Record("SaveInAppItemBuy(" + item + "," + amount + "," + price + ")"); }
        public static void SaveInAppItemTryBuy(string item, int amount, string price) { Record("SaveInAppItemTryBuy(" + item + "," + amount + "," + price + ")"); }

        public static void SetAdsEnabled(bool enabled) { AdsEnabled = enabled; }
        public static void SetBannerPosition(int position) { BannerPosition = position; }
        public static void EnterInGame() { InGame = true; }
        public static void ExitInGame() { InGame = false; }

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
        public static void OnLoaded() { Record("OnLoaded"); Closed("onAdLoadClosedResult", ""); }
        public static void OnWin(int a, int b) { Record("OnWin"); Closed("onAdWinClosedResult", ""); }
        public static void OnDie(int a, int b) { Record("OnDie"); Closed("onAdLoseClosedResult", ""); }
        public static void OnApplicationExit() { Record("OnApplicationExit"); Closed("onAdExitClosedResult", ""); }
        public static void showInterstitial(int placement) { Record("showInterstitial"); Closed("onInterstitialClosed", "network=0"); }

        // A filled rewarded ad is shown until the test completes it; otherwise the native side answers "closed".
        public static void ShowRewardedAd(string name)
        {
            Record("ShowRewardedAd");
            if (!s_rewardedFilled) { Closed("onAdRewardedClosedResult", "false"); return; }
            s_rewardedFilled = false;
            s_rewardedShowing = true;
        }

        static void Closed(string callback, string data) { Send(callback, data); }

        static void Send(string callback, string data)
        {
            Engine.NextFrame(() =>
            {
                var receiver = GameObject.Find("BxAds");
                if (receiver != null)
                    receiver.SendMessage(callback, data, SendMessageOptions.DontRequireReceiver);
            });
        }

        /// <summary>The device's country as the ad server located it; none is known here, so the caller's default.</summary>
        public static string GetCountry(string country) { return country; }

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

        /// <summary>The server's cross-promotion line ("count#url#imageUrl#..."), kept under "crosspromotion".</summary>
        public static string GetCrossPromotionAds() { return GetStringProperty("crosspromotion", ""); }
    }
}
