// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api, AdMob): no ad is ever filled unless a test sets
// AdMobStandIn.Fill; load results come through the player loop; an ad that is shown opens, and it is rewarded or
// closed only by a test's own call (AdMobStandIn.RewardShown / CloseShown).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize IABBanner = new AdSize(468, 60);
        public static readonly AdSize Leaderboard = new AdSize(728, 90);
        public static readonly AdSize SmartBanner = new AdSize(0, 0);

        public AdSize(int width, int height) { Width = width; Height = height; }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class AdRequest
    {
        public List<string> TestDevices { get; private set; }

        AdRequest(Builder builder) { TestDevices = new List<string>(builder.m_testDevices); }

        public class Builder
        {
            internal readonly List<string> m_testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                m_testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() { return new AdRequest(this); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            AdMobStandIn.InitializedAppId = appId;
        }
    }

    /// <summary>Stand-in controls and records for tests (not SDK API). Cleared by Engine.Reset.</summary>
    public static class AdMobStandIn
    {
        /// <summary>Whether loads are filled (default false: every load fails with "No fill").</summary>
        public static bool Fill;

        public static string InitializedAppId { get; internal set; }

        /// <summary>Ad unit ids of every LoadAd call.</summary>
        public static readonly List<string> LoadedAdUnits = new List<string>();

        /// <summary>The full-screen ad shown and not closed yet (an InterstitialAd or RewardBasedVideoAd), else null.</summary>
        public static StandInFullScreenAd Shown { get; internal set; }

        static AdMobStandIn()
        {
            Engine.Resetting += () =>
            {
                Fill = false;
                InitializedAppId = null;
                LoadedAdUnits.Clear();
                Shown = null;
                RewardBasedVideoAd.s_instance = null;
            };
        }

        /// <summary>The player watched the shown rewarded video to the end: raises its OnAdRewarded.</summary>
        public static void RewardShown(string type, double amount)
        {
            var video = Shown as RewardBasedVideoAd;
            if (video == null) throw new InvalidOperationException("No rewarded video is being shown.");
            video.RaiseRewarded(new Reward { Type = type, Amount = amount });
        }

        /// <summary>The player closed the shown ad: raises its OnAdClosed.</summary>
        public static void CloseShown()
        {
            var ad = Shown;
            if (ad == null) throw new InvalidOperationException("No ad is being shown.");
            Shown = null;
            ad.RaiseClosed();
        }

        internal static void Touch() { }

        internal static void Load(StandInAd ad, string adUnitId)
        {
            LoadedAdUnits.Add(adUnitId);
            ad.m_loaded = false;
            int generation = ++ad.m_loadGeneration;
            Engine.NextFrame(() =>
            {
                if (ad.m_destroyed || generation != ad.m_loadGeneration) return;
                if (Fill) { ad.m_loaded = true; ad.RaiseLoaded(); }
                else ad.RaiseFailed("No fill");
            });
        }
    }

    /// <summary>Events shared by the stand-in's ad objects (the SDK declares them on each ad class).</summary>
    public abstract class StandInAd
    {
        internal bool m_loaded, m_destroyed;
        internal int m_loadGeneration;

        protected StandInAd() { AdMobStandIn.Touch(); } // so Engine.Reset also forgets the shared rewarded video

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        internal void RaiseLoaded() { OnAdLoaded?.Invoke(this, EventArgs.Empty); }
        internal void RaiseFailed(string message) { OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = message }); }
        internal void RaiseOpening() { OnAdOpening?.Invoke(this, EventArgs.Empty); }
        internal void RaiseClosed() { OnAdClosed?.Invoke(this, EventArgs.Empty); }
    }

    public abstract class StandInFullScreenAd : StandInAd
    {
        public bool IsLoaded() { return m_loaded && !m_destroyed; }

        /// <summary>Shows a loaded ad: it opens in the next frame and stays shown until the test closes it.</summary>
        public void Show()
        {
            if (!IsLoaded()) return;
            m_loaded = false;
            AdMobStandIn.Shown = this;
            Engine.NextFrame(RaiseOpening);
        }
    }

    public class BannerView : StandInAd
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId;
            Size = adSize;
            Position = position;
        }

        public string AdUnitId { get; private set; }
        public AdSize Size { get; private set; }
        public AdPosition Position { get; private set; }
        /// <summary>Stand-in record: whether Show was called last (not Hide).</summary>
        public bool Visible { get; private set; } = true;

        public void LoadAd(AdRequest request) { AdMobStandIn.Load(this, AdUnitId); }
        public void Show() { Visible = true; }
        public void Hide() { Visible = false; }
        public void SetPosition(AdPosition adPosition) { Position = adPosition; }
        public void Destroy() { m_destroyed = true; Visible = false; }
    }

    public class InterstitialAd : StandInFullScreenAd
    {
        public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }

        public string AdUnitId { get; private set; }

        public void LoadAd(AdRequest request) { AdMobStandIn.Load(this, AdUnitId); }

        public void Destroy()
        {
            m_destroyed = true;
            if (AdMobStandIn.Shown == this) AdMobStandIn.Shown = null;
        }
    }

    public class RewardBasedVideoAd : StandInFullScreenAd
    {
        internal static RewardBasedVideoAd s_instance;

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance { get { return s_instance ?? (s_instance = new RewardBasedVideoAd()); } }

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { AdMobStandIn.Load(this, adUnitId); }

        internal void RaiseRewarded(Reward reward) { OnAdRewarded?.Invoke(this, reward); }
    }
}
