/*
 * Reports cross-promotion ad clicks to an HTTP endpoint as GET query strings. Start waits until
 * the manager has a proxy, reads the endpoint URL from remote config, and then subscribes to
 * onAdClicked; OnDestroy removes the subscription. A click is reported only when the remote-config
 * "cross_promo_exp" value is positive. SendRequest is public and is also called directly by
 * DoubleView.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace AlbeTix.CrossPromotion
{

    public class CrossPromotionAnalytics : MonoBehaviour
    {
        [SerializeField]
        CrossPromotionManager m_CrossPromotionManager;

        /// <summary>
        /// Placeholder {0} is the endpoint. It is followed by origin package, destination package,
        /// icon file, mode, language, experiment id, country and type code, in the argument order
        /// of SendRequest.
        /// </summary>
        string m_OnClickMessageUrlFormat = "{0}?originpkg={1}&destpkg={2}&icon={3}&crossmode={4}&lang={5}&exp={6}&country={7}&type={8}";
        [SerializeField]
        private string m_CrossPromotionIconEventURL = "http://203.0.113.10/WebCheckIcon/CrossPromoIconEvent.aspx";
        CrossPromotionManager crossPromotionManager { get { return m_CrossPromotionManager; } }

        // Use this for initialization
        IEnumerator Start()
        {
            // The wait must come first because GetEventUrl dereferences the proxy.
            while( crossPromotionManager.proxy == null)
            {
                yield return null;
            }
            // The serialized URL is the default, so it stays in use when "cross_promo_event_url"
            // is unset.
            m_CrossPromotionIconEventURL = GetEventUrl();

            if (crossPromotionManager != null)
            {
                crossPromotionManager.onAdClicked += AdOnClicked;
            }
            else
            {
                Debug.LogWarningFormat("-- CrossPromotion -- Analytics - crossPromotionManager not set");
            }
        }

        public string GetEventUrl()
        {
            return CrossPromotionManager.Instance.proxy.GetStringProperty("cross_promo_event_url", m_CrossPromotionIconEventURL);
        }

        private void OnDestroy()
        {
            crossPromotionManager.onAdClicked -= AdOnClicked;
        }

        private void AdOnClicked(CrossPromotionAd crossPromotionAd)
        {
            int exp = -1;
            exp = GetCrossPromotionExp();
            // The property defaults to 0, so clicks are sent only when remote config supplies a
            // positive experiment id.
            if (exp > 0)
                SendRequest(Application.identifier, crossPromotionAd.destinationPackage, crossPromotionAd.imageFileName, crossPromotionAd.crossPromotionMode.ToString(), CrossPromotionManager.Instance.proxy.GetApplicationLanguage(), exp.ToString(), CrossPromotionManager.Instance.proxy.GetCountry(), GetType(crossPromotionAd.adType, crossPromotionAd.crossPromotionMode));
        }

        public void SendRequest(string fromPackage, string ToPackage, string fileName, string crossPromotionMode, string language, string expId, string country, string adType)
        {
            string request = string.Format(m_OnClickMessageUrlFormat, m_CrossPromotionIconEventURL, fromPackage, ToPackage, fileName, crossPromotionMode, language, expId, country, adType);
            StartCoroutine(SendBubbleClickedRoutine(request));
        }

        public int GetCrossPromotionExp()
        {
            return CrossPromotionManager.Instance.proxy.GetIntProperty("cross_promo_exp", 0);
        }

        /// <summary>
        /// Fires the request and waits for it to finish. The response is ignored, and the WWW
        /// object is disposed when the using block ends.
        /// </summary>
        IEnumerator SendBubbleClickedRoutine(string request)
        {
            using (WWW www = new WWW(request))
            {
                yield return www;
            }
        }

        /// <summary>
        /// Builds a short type code from the ad type and mode. Examples: Bubble with BubbleMode.big
        /// gives "bub", Interstitial with InterstitialMode.Medium gives "im", and Banner gives "ba"
        /// whatever the mode. Any other type gives an empty string.
        /// </summary>
        private string GetType(AdType adType, int mode)
        {
            string result = string.Empty;
            switch (adType)
            {
                case AdType.Banner:
                    result += "ba";
                    break;
                case AdType.Bubble:
                result += "bu";
                    switch ((BubbleMode)mode)
                    {
                        case BubbleMode.small:
                            result += "s";
                            break;
                        case BubbleMode.big:
                            result += "b";
                            break;
                        case BubbleMode.empty:
                            result += "e";
                            break;
                    }
                    break;
                case AdType.Interstitial:
                result += "i";
                    switch ((InterstitialMode)mode)
                    {
                        case InterstitialMode.Small:
                            result += "s";
                            break;
                        case InterstitialMode.Medium:
                            result += "m";
                            break;
                        case InterstitialMode.Big:
                            result += "b";
                            break;
                    }
                    break;
            }

            return result;
        }
    }
}
