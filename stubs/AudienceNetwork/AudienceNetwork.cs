// Stand-in for the Audience Network SDK (AudienceNetwork, Facebook's ads): no ad is ever filled unless a test sets
// AudienceNetworkStandIn.Fill; load results come through the player loop; a shown ad logs its impression, and it
// completes or closes only by a test's own call (AudienceNetworkStandIn.CompleteShown / CloseShown).
// The SDK's AdSize/AdPosition enums and bridge callback delegates are declared by the fragments in src, which this
// assembly cannot see, so sizes and positions are taken as System.Enum and the callbacks are Action / Action<string>.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudienceNetwork
{
    public static class AdSettings
    {
        public static void AddTestDevice(string deviceID)
        {
            AudienceNetworkStandIn.TestDevices.Add(deviceID);
        }
    }

    public class RewardData
    {
        public string UserId { get; set; }
        public string Currency { get; set; }
    }

    /// <summary>Stand-in controls and records for tests (not SDK API). Cleared by Engine.Reset.</summary>
    public static class AudienceNetworkStandIn
    {
        /// <summary>Whether loads are filled (default false: every load fails with "No fill").</summary>
        public static bool Fill;

        public static readonly List<string> TestDevices = new List<string>();

        /// <summary>Placement ids of every LoadAd call.</summary>
        public static readonly List<string> LoadedPlacements = new List<string>();

        /// <summary>The interstitial or rewarded video shown and not closed yet, else null.</summary>
        public static object Shown { get; internal set; }

        static AudienceNetworkStandIn()
        {
            Engine.Resetting += () => { Fill = false; TestDevices.Clear(); LoadedPlacements.Clear(); Shown = null; };
        }

        /// <summary>The player watched the shown rewarded video to the end: raises RewardedVideoAdComplete.</summary>
        public static void CompleteShown()
        {
            var video = Shown as RewardedVideoAd;
            if (video == null) throw new InvalidOperationException("No rewarded video is being shown.");
            video.RewardedVideoAdComplete?.Invoke();
        }

        /// <summary>The player closed the shown ad: raises its DidClose callback.</summary>
        public static void CloseShown()
        {
            object ad = Shown;
            if (ad == null) throw new InvalidOperationException("No ad is being shown.");
            Shown = null;
            if (ad is InterstitialAd) ((InterstitialAd)ad).interstitialAdDidClose?.Invoke();
            else ((RewardedVideoAd)ad).RewardedVideoAdDidClose?.Invoke();
        }

        /// <summary>Answers a load in the next frame, unless the ad was disposed or loaded again meanwhile.</summary>
        internal static void Load(string placementId, Func<int> generation, Func<bool> disposed, Action loaded, Action<string> failed)
        {
            LoadedPlacements.Add(placementId);
            int current = generation();
            Engine.NextFrame(() =>
            {
                if (disposed() || generation() != current) return;
                if (Fill) loaded();
                else failed("No fill");
            });
        }
    }

    public class AdView : IDisposable
    {
        int m_generation;
        bool m_disposed, m_loaded;

        public AdView(string placementId, Enum size)
        {
            PlacementId = placementId;
            Size = size;
        }

        public string PlacementId { get; private set; }
        public Enum Size { get; private set; }
        /// <summary>Stand-in record: where Show last placed the banner (null before).</summary>
        public Enum ShownPosition { get; private set; }
        public GameObject RegisteredGameObject { get; private set; }

        public Action AdViewDidLoad { get; set; }
        public Action<string> AdViewDidFailWithError { get; set; }
        public Action AdViewWillLogImpression { get; set; }

        public void Register(GameObject gameObject) { RegisteredGameObject = gameObject; }

        public bool LoadAd()
        {
            m_generation++;
            m_loaded = false;
            AudienceNetworkStandIn.Load(PlacementId, () => m_generation, () => m_disposed,
                () => { m_loaded = true; AdViewDidLoad?.Invoke(); },
                error => AdViewDidFailWithError?.Invoke(error));
            return true;
        }

        /// <summary>Places a loaded banner; it logs its impression in the next frame.</summary>
        public bool Show(Enum position)
        {
            if (!m_loaded || m_disposed) return false;
            ShownPosition = position;
            Engine.NextFrame(() => { if (!m_disposed) AdViewWillLogImpression?.Invoke(); });
            return true;
        }

        public void Dispose() { m_disposed = true; m_loaded = false; }
    }

    /// <summary>What the interstitial and the rewarded video share: load through the stand-in's fill switch, show, dispose.</summary>
    public abstract class FullScreenAd : IDisposable
    {
        int m_generation;
        bool m_disposed, m_loaded;

        protected FullScreenAd(string placementId) { PlacementId = placementId; }

        public string PlacementId { get; private set; }
        public GameObject RegisteredGameObject { get; private set; }

        protected abstract void Loaded();
        protected abstract void Failed(string error);
        protected abstract void LoggedImpression();

        public void Register(GameObject gameObject) { RegisteredGameObject = gameObject; }

        public bool IsValid() { return m_loaded && !m_disposed; }

        public bool LoadAd()
        {
            m_generation++;
            m_loaded = false;
            AudienceNetworkStandIn.Load(PlacementId, () => m_generation, () => m_disposed,
                () => { m_loaded = true; Loaded(); }, Failed);
            return true;
        }

        /// <summary>Shows a loaded ad: it logs its impression in the next frame and stays shown until the test completes or closes it.</summary>
        public bool Show()
        {
            if (!IsValid()) return false;
            m_loaded = false;
            AudienceNetworkStandIn.Shown = this;
            Engine.NextFrame(LoggedImpression);
            return true;
        }

        public void Dispose()
        {
            m_disposed = true;
            m_loaded = false;
            if (AudienceNetworkStandIn.Shown == this) AudienceNetworkStandIn.Shown = null;
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string placementId) : base(placementId) { }

        public Action InterstitialAdDidLoad { get; set; }
        public Action<string> InterstitialAdDidFailWithError { get; set; }
        public Action InterstitialAdWillLogImpression { get; set; }
        public Action interstitialAdDidClose { get; set; }
        public Action interstitialAdActivityDestroyed { get; set; }

        protected override void Loaded() { InterstitialAdDidLoad?.Invoke(); }
        protected override void Failed(string error) { InterstitialAdDidFailWithError?.Invoke(error); }
        protected override void LoggedImpression() { InterstitialAdWillLogImpression?.Invoke(); }
    }

    public class RewardedVideoAd : FullScreenAd
    {
        public RewardedVideoAd(string placementId, RewardData rewardData = null) : base(placementId) { RewardData = rewardData; }

        public RewardData RewardData { get; private set; }

        public Action RewardedVideoAdDidLoad { get; set; }
        public Action<string> RewardedVideoAdDidFailWithError { get; set; }
        public Action RewardedVideoAdWillLogImpression { get; set; }
        public Action RewardedVideoAdComplete { get; set; }
        public Action RewardedVideoAdDidClose { get; set; }

        protected override void Loaded() { RewardedVideoAdDidLoad?.Invoke(); }
        protected override void Failed(string error) { RewardedVideoAdDidFailWithError?.Invoke(error); }
        protected override void LoggedImpression() { RewardedVideoAdWillLogImpression?.Invoke(); }
    }
}

namespace AudienceNetwork.Utility
{
    public interface IAdUtilityBridge
    {
        double deviceWidth();
        double deviceHeight();
        double width();
        double height();
        double convert(double deviceSize);
        void prepare();
    }

    /// <summary>Device metrics from the engine stand-in's Screen; density is Screen.dpi / 160 (1 when the dpi is unknown).</summary>
    public class AdUtilityBridgeAndroid : IAdUtilityBridge
    {
        static double Density { get { return Screen.dpi > 0f ? Screen.dpi / 160.0 : 1.0; } }

        public double deviceWidth() { return Screen.width; }
        public double deviceHeight() { return Screen.height; }
        public double width() { return Screen.width / Density; }
        public double height() { return Screen.height / Density; }
        public double convert(double deviceSize) { return deviceSize / Density; }
        public void prepare() { }
    }
}
