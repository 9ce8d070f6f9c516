/*
 * Starts the Mobile Ads SDK and builds the ad requests that the AdMob banner, interstitial and
 * rewarded classes pass to their LoadAd calls, adding any configured test devices.
 */
using GoogleMobileAds.Api;
using UnityEngine;

namespace AlbeTix.Ads.Admob
{
    public class AdmobWrapper : AdCompanyWrapper
    {
        #region Constants

        private const string m_appId = "YOUR_ADMOB_APP_ID";

        #endregion

        #region Attributes

        private AdmobWrapperParameters m_parameters;

        #endregion

        #region Constructors

        public AdmobWrapper() {}

        #endregion

        #region Public Methods

        /// <summary>
        /// The explicit cast runs after the SDK is started and throws if parameters is another
        /// AdCompanyWrapperParameters type; a null argument leaves m_parameters null.
        /// </summary>
        public override void Initialize(AdCompanyWrapperParameters parameters = null)
        {
            MobileAds.Initialize(m_appId);

            m_parameters = (AdmobWrapperParameters)parameters;
        }

        public AdRequest BuildAdRequest()
        {
            AdRequest.Builder builder = new AdRequest.Builder();
            
            // Without parameters the request is built with no test devices.
            if (m_parameters != null) {
                foreach (string testDevice in m_parameters.TestDevices) {
                    builder.AddTestDevice(testDevice);
                }
            }

            return builder.Build();
        }
        #endregion
    }
}
