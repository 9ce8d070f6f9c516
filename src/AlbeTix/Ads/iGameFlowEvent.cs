/*
 * Callback contract for ad lifecycle events, where each method takes one string payload. It covers
 * closed results per game moment, rewarded success, native ad events and open, close or
 * show-request notices.
 */
namespace AlbeTix.Ads{
    public interface iGameFlowEvent{
        
        void onAdLoadClosedResult(string data);
        void onAdWinClosedResult(string data);
        void onAdLoseClosedResult(string data);
        void onAdExitClosedResult(string data);
        void onAdRewardedClosedResult(string data);

        void onAdRewardedSuccess(string data);
        void onNativeAdEvent(string data);

        void onRewardedOpened(string data);
        void onInterstitialOpened(string data);
        void onInterstitialClosed(string data);
        void onBannerOpened(string data);
        void onBannerClosed(string data);
        void onAdShowRequested(string data);
    }
}
