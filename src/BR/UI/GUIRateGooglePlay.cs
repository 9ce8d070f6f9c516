/*
 * Store-rating sub-panel of the rating popup; each choice closes the whole popup through the
 * parent GUIRate.
 */
using AlbeTix;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIRateGooglePlay : GUIBase
    {

        public void AcceptButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // Setting rateApp to 1 makes GUIRate.ShouldShowRate return false from then on.
            FilePlayerPrefs.SetInt("rateApp", 1);

            Application.OpenURL(BxRemoteConfig.instance.GetStringProperty("market_url", "https://play.google.com/store/apps/details?id=com.torretra.busrush2"));
            GetComponentInParent<GUIRate>().CloseButtonOnClick();
        }

        public void LaterButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            AnalyticsBack();

            // This overwrites the threshold ShouldShowRate just set. With playCount 10 the next
            // prompt comes at 12 (default 2) instead of 14. Closing leaves the threshold alone.
            FilePlayerPrefs.SetInt("GUINextShowRate", Configuration.playCount + BxRemoteConfig.instance.GetIntProperty("rate_game_quantity_to_show_later", 2));
            GetComponentInParent<GUIRate>().CloseButtonOnClick();
        }

        public void CloseButtonOnClick()
        {
            AnalyticsBack();

            GetComponentInParent<GUIRate>().CloseButtonOnClick();
        }

        void AnalyticsBack()
        {
        }

        public override void OnCancel()
        {
            base.OnCancel();
            CloseButtonOnClick();
        }
    }
} 
