/*
 * Sets Remote Config defaults in Awake, then either fetches server values or simulates a fetch,
 * and calls onFetchCompleted when done. With m_SimulateFetch on, a coroutine waits 0.1 seconds,
 * marks the values as ready and fires the callback without contacting the server. Otherwise the
 * continuation of FetchAsync activates the fetched values and sets a volatile flag that a
 * coroutine polls each frame. The typed getters read the active value for a key, falling back to
 * the defaults set here.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.RemoteConfig;

/// <summary>
/// Firebase remote config manager.
/// </summary>
public class FirebaseRemoteConfigManager : Singleton<FirebaseRemoteConfigManager> 
{
	[SerializeField]
	private bool m_SimulateFetch = true;

	public Action onFetchCompleted;

	/// <summary>
	/// Written by the fetch continuation and read by the polling coroutine, which is why it is
	/// volatile.
	/// </summary>
	private volatile bool m_FetchDone;

	public bool IsFetching { get; protected set;}
	/// <summary>
	/// Mirrors IsFetching, which is true only when fetched values were activated or the fetch was
	/// simulated.
	/// </summary>
	public bool Fetched { get { return IsFetching; } }

	private void Awake () 
	{
		Initialize();
	}

	private void Initialize()
	{
        Dictionary<string, object> defaults = new System.Collections.Generic.Dictionary<string, object>();

        // These are the values that are used if we haven't fetched data from the
        // server
        // yet, or if we ask for values that the server doesn't have:
        defaults.Add("minigame_snake_enabled", true);
        defaults.Add("double_crosspromotion_active", false);
        defaults.Add("show_onloaded_ad", true);
		defaults.Add("games_in_double_ad", "MS2;COW");
		defaults.Add("show_continue_button", false);

        defaults.Add("one_time_offer_pack_activated", false);
        defaults.Add("privacy_policy_urls", "{  \"privacy_policy\": [    {      \"language\": \"default\",      \"url\": \"https://policy.example/BR2/privacy-policy\"    },    {      \"language\": \"japanese\",      \"url\": \"http://policy.example/br2/privacy-policy/ja/\"    }  ]}");
        // Numeric defaults mix long, int and float values, and the typed getters convert whatever
        // is stored.
        defaults.Add("one_time_offer_pack_level_number", 6L);
        defaults.Add("one_time_offer_pack_endless_played", 5L);
        defaults.Add("one_time_offer_pack_endless_highscore", 1500f);
        defaults.Add("one_time_offer_pack_multiplayer_played", 4L);
        defaults.Add("product_price_multiplier", 1.5f);
        defaults.Add("iaps_products_multiplier", 1.5f);
        defaults.Add("pickups_price_multiplier", 1f);
        defaults.Add("multiplayer_enabled", false);
        defaults.Add("rate_show_popup", 3);
        defaults.Add("multiplayer_games_for_unlock", 2);
        defaults.Add("multiplayer_only_enabled", 1);
        defaults.Add("free_premium_pack_is_activated", false);
        defaults.Add("buy_premium_coin_direct_in_game", false);
		defaults.Add("buy_premium_coin_direct_min_pack", 0);
		defaults.Add("mainmenu_buttons_random_pos", false);

		defaults.Add("multiplayer_lock_condition", "false;1");
		defaults.Add("main_menu_endless_btn_state", "true;-1");
		defaults.Add("main_menu_levels_btn_state", "true;-1");
		defaults.Add("main_menu_multiplayer_btn_state", "true;-1");
		defaults.Add("main_menu_snake_btn_state", "true;-1");
		defaults.Add("subscripion1_condition", "true;8;10");
		defaults.Add("rewarded_ad_continue_available", true);

		defaults.Add("crosspromotion_spenders", true);
        defaults.Add("exitpopup_enable", false);

        FirebaseRemoteConfig.SetDefaults(defaults);

		// Cached values younger than 30 minutes can be reused instead of fetching again.
		TimeSpan cacheExpiration = TimeSpan.FromMinutes(30);
		if (m_SimulateFetch)
		{
			StartCoroutine(WaitSimulateFetch());
		}
		else
		{
			FirebaseRemoteConfig.FetchAsync(cacheExpiration).ContinueWith(fetchTask =>
				{
					// onFetchCompleted runs on the Unity main thread once the fetched values are
					// activated. This continuation may run off the Unity main thread.
					IsFetching = false;

					ConfigInfo info = FirebaseRemoteConfig.Info;
					// Any status other than Success leaves IsFetching false, and the completion
					// callback still fires.
					switch (info.LastFetchStatus)
					{
						case LastFetchStatus.Success:
							bool isActivate = FirebaseRemoteConfig.ActivateFetched();
							IsFetching = isActivate;

							break;
					}
					m_FetchDone = true;
				} );
			// Started right after the fetch so it can watch m_FetchDone from the main thread.
			StartCoroutine(WaitFetchCompleted());
		}
	}

	private IEnumerator WaitSimulateFetch()
	{
		yield return new WaitForSeconds(0.1f);
		IsFetching = true;

		if (onFetchCompleted != null)
		{
			onFetchCompleted();
		}
	}


	private IEnumerator WaitFetchCompleted()
	{
		while (!m_FetchDone)
		{
			yield return null;
		}

		if (onFetchCompleted != null)
		{
			onFetchCompleted();
		}
	}

	public string GetValueString(string key)
	{
		return FirebaseRemoteConfig.GetValue(key).StringValue;
	}

	public long GetValueLong(string key)
	{
		return FirebaseRemoteConfig.GetValue(key).LongValue;
	}

	public double GetValueDouble(string key)
	{
		return FirebaseRemoteConfig.GetValue(key).DoubleValue;
	}

	public bool GetValueBool(string key)
	{
		return FirebaseRemoteConfig.GetValue(key).BooleanValue;
	}

	public byte[] GetValueBytes(string key)
	{
		// ToArray returns a new copy of the bytes.
		return FirebaseRemoteConfig.GetValue(key).ByteArrayValue.ToArray();
	}
}
