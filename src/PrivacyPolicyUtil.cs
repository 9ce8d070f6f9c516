/*
 * Reads a JSON list of privacy-policy URLs from the Firebase remote config key
 * "privacy_policy_urls". It returns the URL whose language matches the current language, ignoring
 * case, and otherwise the URL for the "default" entry. It returns null when neither entry exists.
 */
using System;
using System.Linq;
using Language;
using Newtonsoft.Json;
using UI;
using UnityEngine;

public static class PrivacyPolicyUtil
{
    public static string GetGameUrl()
    {
        var url = string.Empty;
        var urlString = Singleton<FirebaseRemoteConfigManager>.Instance.GetValueString("privacy_policy_urls");
        var urlClass = JsonConvert.DeserializeObject<Urls>(urlString);

        var currentLanguage = LanguageSettings.currentLanguage.ToString();
        // FirstOrDefault yields null when no entry matches; a null or empty URL both trigger the
        // fallback below.
        url = urlClass.privacypolicy.Where(x => x.language.Equals(currentLanguage, StringComparison.OrdinalIgnoreCase))
                  .Select(x => x.url)
                  .FirstOrDefault();

        if (string.IsNullOrEmpty(url))
        {
            url = urlClass.privacypolicy
                      .Where(x => x.language.Equals("default", StringComparison.OrdinalIgnoreCase))
                      .Select(x => x.url)
                      .FirstOrDefault();
        }

        return url;
    }

    [Serializable]
    public class Urls
    {
        /// <summary>
        /// Maps the JSON key "privacy_policy" to this field.
        /// </summary>
        [JsonProperty(PropertyName = "privacy_policy")]
        public Privacy[] privacypolicy;

        [Serializable]
        public class Privacy
        {
            public string language;
            public string url;
        }
    }
}
