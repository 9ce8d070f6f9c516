/*
 * Receives JSON messages from native code and routes rewarded-ad outcomes to BxAds. The first
 * instance persists across scenes, and later ones are destroyed. receive expects a flat JSON
 * object of string values; its "status" entry is compared with AdListenerEvent member names, and
 * its "data" entry is passed on.
 */
using System.Collections.Generic;
using UnityEngine;
using AlbeTix;

public class NativeMessageReceiver : MonoBehaviour
{
    private static NativeMessageReceiver instance = null;

    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(instance.gameObject);
            if (Debug.isDebugBuild)
                Debug.Log("Message receiver initialized!");
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void receive(string data)
    {
        try
        {
            string eventKey = "status";

            Dictionary<string, string> responseParams = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(data);

            if (responseParams.ContainsKey(eventKey))
            {
                // Compares with the enum member names via ToString using ordinal, case-sensitive
                // Equals, so the status must read exactly like AD_REWARD_RECEIVED.
                if (responseParams[eventKey].Equals(AdEvent.AdListenerEvent.AD_REWARD_RECEIVED.ToString()))
                {
                    // If status matches but "data" is absent, the indexer throws
                    // KeyNotFoundException, which the catch below logs.
                    BxAds.instance.onAdRewardedSuccess(responseParams["data"]);
                }
                else if (responseParams[eventKey].Equals(AdEvent.AdListenerEvent.AD_REWARD_NOT_GIVEN.ToString()))
                {
                    // A reward not given and an ad not shown both end in the same closed-result
                    // handler.
                    BxAds.instance.onAdRewardedClosedResult(responseParams["data"]);
                }
                else if (responseParams[eventKey].Equals(AdEvent.AdListenerEvent.AD_NOT_SHOWED.ToString()))
                {
                    BxAds.instance.onAdRewardedClosedResult(responseParams["data"]);
                }
            }
        }
        catch (System.Exception e)
        {
            // Malformed JSON, the literal null deserializing to a null dictionary, or a missing
            // key all end here as a logged error instead of propagating to the caller.
            Debug.LogError("NativeMessageReceiver: " + e.Message);
        }
    }

    public void OnDestroy()
    {
        if (Debug.isDebugBuild)
            Debug.Log("MessageReceiver: Destroying!!");
    }
}
