/*
 * Runs startup as a coroutine. It waits until both remote configs report they are fetched, then
 * loads build index 1. Next it waits a configured time for an interstitial to become available,
 * and finally loads build index 3.
 */
using System.Collections;
using AlbeTix;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameInit : MonoBehaviour
{
    // Game Initialization
    private IEnumerator Start()
    {
        Debug.LogWarning("GameInit - Start");

        while (!BxRemoteConfig.instance.Fetched || !FirebaseRemoteConfigManager.Instance.Fetched) {
            yield return new WaitForEndOfFrame();
        }

        Debug.LogWarning("GameInit - Load Ads Scene");
        var op = SceneManager.LoadSceneAsync(1);
        while (!op.isDone) {
            yield return new WaitForEndOfFrame();
        }

        float elapsedTime = 0.0f;
        var adLoaded = BxAds.instance.IsInterstitialAvailableToShow ();
        // Counting unscaled time means a zero time scale cannot stop the timeout, and index 3
        // loads whether or not an ad arrived.
        while (!adLoaded && elapsedTime < BxAds.instance.Config.StartGameTimeoutSeconds) {
            yield return new WaitForEndOfFrame ();
            elapsedTime += Time.unscaledDeltaTime;
            adLoaded = BxAds.instance.IsInterstitialAvailableToShow ();
        }
        op = SceneManager.LoadSceneAsync(3);
        while (!op.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
    }
}
