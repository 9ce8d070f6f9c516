/*
 * Decides when to offer the rating prompt and which of its sub-panels to open, using remote config
 * and saved play counts. The sub-panel scripts close the popup by calling CloseButtonOnClick here.
 */
using System;
using AlbeTix;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIRate : GUISubGUIBase
    {
        public enum RatePanel
        {
            rateStar = 0,
            rateFeedback = 1,
            rateGooglePlay = 2,
            rateThanksFeedback = 3
        }

        /// <summary>
        /// Where the prompt is offered; the name is matched against "rate_show_interfaces".
        /// </summary>
        public enum Place
        {
            GameOver
        }

        static bool rateShowedThisSession = false;
        static bool multiShowRateSession;

        /// <summary>
        /// Once rateApp is 1, the prompt never returns. Otherwise a saved threshold,
        /// GUINextShowRate, is set on first use to "rate_game_quantity_to_show" (default 4). Each
        /// time the prompt fires, the threshold moves forward by that many games: with playCount 4
        /// and threshold 4 it returns true and the threshold becomes 8. Unless
        /// "rate_ask_once_per_session" is 0, a static flag limits it to one true per session.
        /// </summary>
        public static bool ShouldShowRate()
        {
            if (FilePlayerPrefs.GetInt("rateApp") == 1)
            {
                return false;
            }
            multiShowRateSession = BxRemoteConfig.instance.GetIntProperty("rate_ask_once_per_session", 1) == 0;
            if (!rateShowedThisSession || multiShowRateSession)
            {
                if (FilePlayerPrefs.GetInt("GUINextShowRate", -1) == -1)
                {
                    FilePlayerPrefs.SetInt("GUINextShowRate", BxRemoteConfig.instance.GetIntProperty("rate_game_quantity_to_show", 4));
                }
                if (Configuration.playCount >= FilePlayerPrefs.GetInt("GUINextShowRate", 99999))
                {
                    FilePlayerPrefs.SetInt("GUINextShowRate", Configuration.playCount + BxRemoteConfig.instance.GetIntProperty("rate_game_quantity_to_show", 4));
                    rateShowedThisSession = true;
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Maps "rate_show_popup" to a sub-panel index: 1 gives 0, 2 gives 4, 3 gives 3, and
        /// anything else gives -1, meaning no prompt.
        /// </summary>
        public static int GetRateSubGui()
        {
            switch ((int)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueLong("rate_show_popup"))
            {
                case 1:
                    return (int)RatePanel.rateStar;
                case 2:
                    return 4;
                case 3:
                    return 3;
                default:
                    return -1;
            }
        }

        public static void CheckShowRate(string uiName)
        {
            string uis = BxRemoteConfig.instance.GetStringProperty("rate_show_interfaces", "MainMenu, GameOver");
            // This is a case-insensitive substring test on the list, so a name matches anywhere in
            // it. ShouldShowRate runs only after a match, and it advances its threshold even when
            // GetRateSubGui then returns -1.
            if (uis.Contains(uiName, StringComparison.OrdinalIgnoreCase) && ShouldShowRate())
            {
                var guiIndex = GetRateSubGui();
                if (guiIndex >= 0)
                    GUIManager.instance.ShowPopup(ConstGUI.rate, "index", guiIndex);
            }
        }

        public static void CheckShowRate(Place place)
        {
            CheckShowRate(place.ToString());
        }

        public void CloseButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI();
        }

    } 
}
