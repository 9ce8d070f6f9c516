/*
 * Receiver for ad notifications, declared in the global namespace. Each callback passes the ad
 * type and network adapter for one event: load success or failure, opened or not opened, click,
 * reward, or close.
 */
using UnityEngine;
using AlbeTix.Ads;

    public interface IAdEventListener
    {
        void OnAdLoaded(AdType type, NetworkAdapter adapter);
        void OnAdFailedToLoad(AdType type, NetworkAdapter adapter);
        void OnAdClosed(AdType type, NetworkAdapter adapter);
        void OnAdRewardReceived(AdType type, NetworkAdapter adapter);
        void OnAdOpened(AdType type, NetworkAdapter adapter);
        void OnAdNotOpened(AdType type, NetworkAdapter adapter);
        void OnAdClicked(AdType type, NetworkAdapter adapter);
    }
