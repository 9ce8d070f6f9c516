/*
 * Fetches remote configuration over HTTP and saves it in FilePlayerPrefs. Init sends the request,
 * and ParseHTTPResult clears previously stored properties and walks the '#'-separated response. It
 * stores int and string properties under formatted keys, then sets Fetched and calls
 * OnFetchCompleted. The property getters read those stored keys, so they return their defaults
 * until values have been saved. Cross-promotion text is kept only in a field, although the enabled
 * flag is also saved.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System;
using System.Text.RegularExpressions;
using System.Linq;
using AlbeTix;

public class BxRemoteConfigStandalone : MonoBehaviour, BxRemoteConfigImpl
{
    public Action OnFetchCompleted { get; set; }
   

    public bool Fetched { get; private set; }


    private static bool m_isFetching = false;

	/// <summary>
	/// Example: the int property "lives" is stored under "rmcfg_setprop_lives".
	/// </summary>
	private static string m_playerPrefFormat = "rmcfg_{0}_{1}";
	private static string m_intProp = "setprop";
	private static string m_stringProp = "setstringprop";
	private static string m_shouldConsentKey = "should_consent_gdpr";
	private static string m_crossPromotionKey = "crosspromotion";
	private static string m_crossPromotion_enabled_Key = "cross_promotion_enabled";
	private string m_crossPromotionString;
	public bool m_crossPromotion_enabled = false;

    private void DeleteOldData()
    {
        var keys = FilePlayerPrefs.GetAllKeys();
		// Produces the pattern rmcfg_(setprop|setstringprop)_.*, so other prefs such as
		// ShouldConsentGDPR survive the cleanup.
		var regex = new Regex(string.Format(m_playerPrefFormat, string.Format("({0}|{1})", m_intProp, m_stringProp),".*"));

        for (int i = 0; i < keys.Count; i++)
        {
            if (regex.IsMatch(keys[i]))
            {
                FilePlayerPrefs.DeleteKey (keys [i]);
            }
        }
    }
	private void ParseHTTPResult(string result)
	{
        DeleteOldData();

        // Each marker token consumes the tokens after it by advancing i. Example:
        // "setprop#lives#3#should_consent_gdpr#1" stores rmcfg_setprop_lives = "3" and
        // ShouldConsentGDPR = "1"; unrecognized tokens are skipped one at a time.
        string[] entryList = result.Split('#');
		var validStringKeys = new string[]{
			m_stringProp,
			m_intProp
		};
		for (int i =0; i < entryList.Length; ++i) {

			if (entryList [i] == m_shouldConsentKey) {
				++i;
				FilePlayerPrefs.SetString ("ShouldConsentGDPR", entryList [i]);
			} 
			else if (entryList [i] == m_crossPromotion_enabled_Key) {
				++i;
				int enabled = 0;
				// Text that does not parse leaves 0, so only exactly "1" turns the flag on.
				int.TryParse (entryList [i], out enabled);
				m_crossPromotion_enabled = enabled == 1;
				FilePlayerPrefs.SetBool (m_crossPromotion_enabled_Key, m_crossPromotion_enabled);
			} 
			else if (entryList [i] == m_crossPromotionKey) {
				++i;
				int numCrossPromotions = 0;
				int.TryParse (entryList [i], out numCrossPromotions);
				// Keeps the count prefix, e.g. "crosspromotion#2#a#b#c#d" yields "2#a#b#c#d#"; an
				// unparsable count reads no pairs.
				m_crossPromotionString = entryList [i] + "#";
				for (int cp = 0; cp < numCrossPromotions; ++cp) {
					++i;
					m_crossPromotionString += entryList [i] + "#";
					++i;
					m_crossPromotionString += entryList [i] + "#";
				}
			} 
			else if (validStringKeys.Contains(entryList [i])) {
				var type = entryList [i];
				++i;
				var key = entryList [i];
				++i;
                var value = entryList [i];

				FilePlayerPrefs.SetString(string.Format (m_playerPrefFormat, type, key),value);
            
            }
        }

        Fetched = true;
        if (null != OnFetchCompleted)
        {
            OnFetchCompleted();
        }
    }
	void BxRemoteConfigImpl.Init(RemoteConfigInitParameters parameters)
	{
		// The response text goes to ParseHTTPResult as the completion callback.
		NetworkUtils.StartHttpWebRequest(this, parameters.baseURL + "?package=" + parameters.packageName + "&check_gdpr=Y&force_update_country=Y", ParseHTTPResult,parameters.timeoutMillis);
	}

	/// <summary>
	/// Values are stored as text; the default is used when the key is missing or the text is not an
	/// integer.
	/// </summary>
	int BxRemoteConfigImpl.GetIntProperty(string key, int defaultValue)
	{
		int parsed;
		var toParse = FilePlayerPrefs.GetString (string.Format(m_playerPrefFormat, m_intProp, key), defaultValue.ToString());
		if(!int.TryParse(toParse,out parsed)){
			parsed = defaultValue;
		}
		return parsed;
	}

	string BxRemoteConfigImpl.GetStringProperty(string key, string defaultValue)
	{
		return FilePlayerPrefs.GetString (string.Format(m_playerPrefFormat, m_stringProp, key), defaultValue);
	}

	/// <summary>
	/// Null until a response containing the cross-promotion marker is parsed by this instance.
	/// </summary>
	string BxRemoteConfigImpl.GetCrossPromotionString()
	{
		return m_crossPromotionString;
	}

	string BxRemoteConfigImpl.GetCountryCode()
	{
		return "AR";
	}

	/// <summary>
	/// Reflects only this instance's field, which starts false; the saved preference is not read
	/// back here.
	/// </summary>
	bool BxRemoteConfigImpl.IsCrosspromotionEnabled()
	{
		return m_crossPromotion_enabled;
	}
}
