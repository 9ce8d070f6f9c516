/*
 * Collects cross-promotion ads and hands them to a CrossPromotionManager, and also serves as that
 * manager's ICrossPromotionProxy for remote config, language, country and banner visibility. Start
 * waits until BxAds.instance exists, subscribes to BxRemoteConfig's fetch-completed event, and
 * then builds the ad list at once. Because m_IsInitialized is already set by then, the later fetch
 * callback returns early. Non-interstitial ads are parsed from a '#'-delimited string returned by
 * an Android static call. Interstitial ads are parsed from a JSON remote-config property. Both end
 * up in m_AdsList, which is passed to m_CrossPromotionManager.Initialize together with this proxy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

namespace AlbeTix.CrossPromotion
{
    public class BxAdsCrossPromotionProxy : MonoBehaviour, ICrossPromotionProxy
    {
        /// <summary>
        /// JSON shape read by Newtonsoft: a top-level "insterstitials" array of objects with url
        /// and imageUrl, e.g. {"insterstitials":[{"url":"a","imageUrl":"b"}]} yields one entry with
        /// url "a" and imageUrl "b".
        /// </summary>
        [System.Serializable]
        private class InstertitialJson
        {
            [JsonProperty("insterstitials")]
            public List<InsterstitialAds> insterstialList;
            [System.Serializable]
            public class InsterstitialAds
            {
                [JsonProperty]
                public string url;
                [JsonProperty]
                public string imageUrl;
            }
        }

        [SerializeField]
        bool m_Debug;
        [SerializeField]
        CrossPromotionManager m_CrossPromotionManager;
        /// <summary>
        /// Holds the ads from both sources. The same list instance is given to the manager and
        /// returned by GetCrossPromotionAds, so both see any later change to it.
        /// </summary>
        List<CrossPromotionAd> m_AdsList = new List<CrossPromotionAd>();
        bool m_IsInitialized;
        [SerializeField]
        string m_CrossPromotionString = "3#https://play.google.com/store/apps/details?id=com.quaroteclimited.carunblocker#http://203.0.113.20/gamesfiles/crosspromotion/unity/battleofwizard-l.png#https://play.google.com/store/apps/details?id=com.quaroteclimited.footballstars#http://i.imgur.com/Quk64SD.png#https://play.google.com/store/apps/details?id=com.torretra.busrush&hl=en#http://i.imgur.com/QqZxKWY.png#";
        [SerializeField]
        string m_CrossPromotionInstertitialString = "{\"insterstitials\":[{\"url\":\"https://play.google.com/store/apps/details?id=com.quaroteclimited.carunblocker\",\"imageUrl\":\"http://203.0.113.20/gamesfiles/crosspromotion/unity/battleofwizard-l.png\"},{\"url\":\"https://play.google.com/store/apps/details?id=com.quaroteclimited.footballstars\",\"imageUrl\":\"http://i.imgur.com/Quk64SD.png\"}]}";

        IEnumerator Start()
        {
            // Polls once per frame. Initialization and the event subscription run only after
            // BxAds.instance has been assigned.
            while (BxAds.instance == null)
            {
                yield return null;
            }
            BxRemoteConfig.instance.onFetchCompleted += OnRemoteConfigFetchCompleted;
            InitCrossPromotion();
        }

        void OnRemoteConfigFetchCompleted()
        {
            InitCrossPromotion();
        }

        void InitCrossPromotion()
        {
            // Guards against a second build, which would append every ad to m_AdsList again.
            if (m_IsInitialized)
                return;

            m_IsInitialized = true;
            string line = m_CrossPromotionString;

            AndroidJavaObject bxAds = new AndroidJavaClass("com.bridadex.BxAds");
            // The value returned from the Java side replaces the serialized default before
            // parsing.
            line = bxAds.CallStatic<string>("GetCrossPromotionAds");



            List<CrossPromotionAd> ads = new List<CrossPromotionAd>();
            // The '#' string is used only when the manager's adType is not Interstitial, and every
            // ad parsed from it takes that adType. Interstitial ads come only from the JSON below.
            if (m_CrossPromotionManager.adType != AdType.Interstitial)
            {
                if (line != string.Empty)
                {
                    if (m_Debug)
                    {
                        Debug.Log("-- CrossPromotionInitializer -- Setting crosspromotion ads with line: " + line);
                    }
                    try
                    {
                        // Layout is a count followed by pairs of target URL and image URL.
                        // Example: "2#a#b#c#d#" splits into six fields, the last one empty after
                        // the trailing '#'. The count is 2, giving ads (a,b) and (c,d). A
                        // non-numeric count, or a count larger than the number of pairs, throws
                        // and lands in the catch.
                        string[] infoAds = line.Split('#');
                        int index = 0;
                        int lenght = int.Parse(infoAds[index]);
                        index++;
                        for (int i = 0; i < lenght; ++i)
                        {
                            string to = infoAds[index];
                            index++;
                            string url = infoAds[index];
                            index++;

                            ads.Add(new CrossPromotionAd(to, url, m_CrossPromotionManager.adType));
                            if (m_Debug)
                            {
                                Debug.Log("-- CrossPromotionInitializer -- Ad correclty added to crossPromotion ads list");
                            }
                        }
                    }
                    catch (Exception e)
                    {

                        // Discards ads already parsed, so one bad field drops every ad from this
                        // string, not just the broken one.
                        ads.Clear();
                        if (m_Debug)
                        {
                            Debug.Log("-- CrossPromotionInitializer -- Error parsing crosspromotion ads: " + e.ToString());
                        }
                    }
                }
                m_AdsList.AddRange(ads);
            }
            // The list is reused for the interstitial pass. Without clearing it, the ads just
            // added would be appended a second time.
            ads.Clear();

            string instertitialLine = m_CrossPromotionInstertitialString;
            // Read from remote config with an empty default, so when the property is unset no
            // interstitial ads are created.
            instertitialLine = GetStringProperty("crosspromotion_insterstitial_list", string.Empty);

            if (instertitialLine != string.Empty)
            {
                if (m_Debug)
                {
                    Debug.Log("-- CrossPromotionInitializer -- Setting crosspromotion Insterstitial ads with line: " + instertitialLine);
                }
                try
                {
                    // A JSON "null" or a missing array leaves nothing to iterate. The resulting
                    // exception is caught below and clears the list.
                    InstertitialJson instertitialJson = JsonConvert.DeserializeObject<InstertitialJson>(instertitialLine);
                    for (int i = 0; i < instertitialJson.insterstialList.Count; ++i)
                    {
                        InstertitialJson.InsterstitialAds insterstitialAds = instertitialJson.insterstialList[i];
                        ads.Add(new CrossPromotionAd(insterstitialAds.url, insterstitialAds.imageUrl, AdType.Interstitial));
                    }

                    if (m_Debug)
                    {
                        Debug.Log("-- CrossPromotionInitializer -- Ad correclty added to crossPromotion Insterstitial ads list");
                    }
                }
                catch (Exception e)
                {

                    ads.Clear();
                    if (m_Debug)
                    {
                        Debug.Log("-- CrossPromotionInitializer -- Error parsing crosspromotion Insterstitial ads: " + e.ToString());
                    }
                }
            }
            m_AdsList.AddRange(ads);

            // Called even when both sources produced no ads, so the manager is initialized with an
            // empty list in that case.
            m_CrossPromotionManager.Initialize(m_AdsList, this);
        }

        #region ICrossPromotionProxy

        /// <summary>
        /// Returns the live list rather than a copy.
        /// </summary>
        public List<CrossPromotionAd> GetCrossPromotionAds()
        {
            return m_AdsList;
        }

        public int GetIntProperty(string property, int valueDefault)
        {
            return BxRemoteConfig.instance.GetIntProperty(property, valueDefault);
        }
        public string GetStringProperty(string property, string valueDefault)
        {
            return BxRemoteConfig.instance.GetStringProperty(property, valueDefault);
        }

        public string GetApplicationLanguage()
        {
            return BxLanguageNative.instance.GetApplicationLanguage();
        }
        public string GetCountry()
        {
            return BxAds.instance.GetCountry("default");
        }

        public bool IsShowAdsLastInterstitial()
        {
            return BxAds.instance.LastInterstitialWasShowedSuccesfully();
        }

        /// <summary>
        /// Showing the banner is routed through BxAds' exit-from-gameplay hook, and hiding it
        /// through the enter-gameplay hook.
        /// </summary>
        public void ShowBanner()
        {
            BxAds.instance.OnExitIngame();
        }
        public void HideBanner()
        {
            BxAds.instance.OnEnterIngame();
        }
        #endregion

    }
}
