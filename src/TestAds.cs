/*
 * Test MonoBehaviour that forwards UI button calls to the BxAds singleton to show interstitials,
 * rewarded ads and banners, and reports interstitial events in a text box. Callbacks queue their
 * msgBox updates through UnityMainThreadDispatcher so the text changes on Unity's main thread.
 */
using AlbeTix;
using AlbeTix.Ads;
using UnityEngine;
using UnityEngine.UI;

public class TestAds : MonoBehaviour
{

    public Text msgBox;
    private bool m_gotReward;

    void Start()
    {
        
    }

    private void OnDestroy()
    {
    }

    public void OnAdClosed(object sender, BxAdEventArgs args)
    {
    }

    public void OnAdRewarded(object sender, BxAdEventArgs args)
    {
        m_gotReward = true;
    }

    void Update()
    {
        
    }

    public void ShowInterstitial()
    {
        // Passes interstitialShowed and interstitialClosed as callbacks, which write status text
        // to msgBox.
        BxAds.instance.ShowInterstitial(interstitialShowed, interstitialClosed);
    }

    public void ShowRewarded()
    {
        // Cleared before each show so a flag left from an earlier reward is not counted; the
        // reward callback sets it true.
        m_gotReward = false;
        BxAds.instance.ShowRewardedAd(provider => { },
            reward => { m_gotReward = true; });
    }

    public void ShowBanner()
    {
        BxAds.instance.ShowBanner();
    }

    public void HideBanner()
    {
        BxAds.instance.HideBanner();
    }

    public void interstitialShowed(AdProviders ad)
    {
        UnityMainThreadDispatcher.Instance.Enqueue(() =>
        {
            msgBox.text = "Interstitial Showed!";
        });
    }

    public void interstitialClosed(AdProviders ad)
    {
        UnityMainThreadDispatcher.Instance.Enqueue(() =>
        {
            msgBox.text = "Interstitial Closed!";
        });
    }

    public void rewardedDone(bool giveReward)
    {
        UnityMainThreadDispatcher.Instance.Enqueue(() =>
        {
            msgBox.text = "Rewarded Closed! give reward:" + giveReward;
        });
    }

}
