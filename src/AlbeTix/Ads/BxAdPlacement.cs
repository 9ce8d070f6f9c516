/*
 * Groups a set of ads of type T both by AdCompany and in input order, and tracks which ad is ready
 * to show. LoadAds subscribes the placement to each ad's loaded, closed and max-retry callbacks
 * and starts loading according to LoadMode. Those callbacks then move State and LoadedAd, using
 * the ad that GetBestAd returns. Every callback returns at once while State is Uninitialized, so
 * LoadAds must run before any event has an effect. Reset unsubscribes, calls Destroy on each ad
 * and returns the placement to Uninitialized.
 */
namespace AlbeTix.Ads
{
    using System;
    using System.Collections.Generic;

    public partial class BxAdPlacement<T> where T : BxAd
    {
        protected bool m_startedLoading = false;
        
        /// <summary>
        /// Keyed by AdCompany, and each list keeps the order in which ads came from the
        /// constructor's collection; ConcurrentByCompany treats that order as a fallback chain.
        /// </summary>
        protected Dictionary<string, LinkedList<T>> m_adsByCompany;
        /// <summary>
        /// Every ad in input order; used for subscribing, for Reset and for Individual mode.
        /// </summary>
        protected LinkedList<T> m_unsortedAds;

        public T LoadedAd { get; protected set; }

        public string Id { get; private set; }

        public PlacementLoadMode LoadMode { get; private set; }

        public BxAdPlacementState State { get; private set; }

        /// <summary>
        /// Invoked whenever the placement enters OutOfAds; Reset sets it back to null, so
        /// subscribers must attach again after a reset.
        /// </summary>
        public Action<BxAdPlacement<T>> OnAdListEmpty = null;

        /// <summary>
        /// Only builds the lists; nothing is subscribed or loaded here. Example: ads [A1(AdMob),
        /// F1(Facebook), A2(AdMob)] give AdMob:[A1,A2], Facebook:[F1] and unsorted [A1,F1,A2].
        /// </summary>
        public BxAdPlacement(ICollection<T> ads, string id, PlacementLoadMode loadMode)
        {
            State = BxAdPlacementState.Uninitialized;

            m_adsByCompany = new Dictionary<string, LinkedList<T>>();
            m_unsortedAds = new LinkedList<T>();

            foreach (var ad in ads)
            {
                if (!m_adsByCompany.ContainsKey(ad.AdCompany))
                {
                    m_adsByCompany.Add(ad.AdCompany, new LinkedList<T>());
                }

                m_adsByCompany[ad.AdCompany].AddLast(ad);
                m_unsortedAds.AddLast(ad);
            }

            this.Id = id;
            this.LoadMode = loadMode;
        }

        /// <summary>
        /// Once every ad reports MaxFailsReached, the placement becomes OutOfAds and notifies
        /// OnAdListEmpty; otherwise, in ConcurrentByCompany mode, the failed ad's successor in its
        /// company list is loaded.
        /// </summary>
        public void OnMaxRetryCountReached(object sender, BxAdEventArgs args)
        {
            if (BxAdPlacementState.Uninitialized == State)
            {
                return;
            }
            else if (CheckAllAdsState(BxAdState.MaxFailsReached))
            {
                State = BxAdPlacementState.OutOfAds;

                if (OnAdListEmpty != null)
                {
                    OnAdListEmpty(this);
                }
            }
            else
            {
                var ad = sender as T;

                switch (this.LoadMode)
                {
                    case PlacementLoadMode.Individual:

                        break;

                    case PlacementLoadMode.Concurrent:

                        break;

                    case PlacementLoadMode.ConcurrentByCompany:

                        // Searches every company list for the failed ad. Example: AdMob [A1,A2,A3]
                        // where A1 fails starts A2, while a failed A3 has no successor, so nothing
                        // loads.
                        foreach (var adList in m_adsByCompany.Values)
                        {
                            var node = adList.First;

                            while (null != node && node.Value != ad)
                            {
                                node = node.Next;
                            }

                            if (null != node)
                            {
                                var nextNode = node.Next;
                                if (null != nextNode)
                                {
                                    nextNode.Value.Load();
                                }
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Only closing the currently loaded ad matters; a replacement comes from GetBestAd, and
        /// with none the placement waits in Loading.
        /// </summary>
        public void OnAdClosed(object sender, BxAdEventArgs args)
        {
            if (BxAdPlacementState.Uninitialized == State)
            {
                return;
            }
            else
            {
                // A direct cast, so a sender that is not a T throws here.
                var ad = (T)sender;
                if (ad == LoadedAd)
                {
                    var nextAd = GetBestAd();
                    LoadedAd = nextAd;
                    if (null == nextAd)
                    {
                        State = BxAdPlacementState.Loading;
                    }

                    // OutOfAds is declared only if the closed ad will not reload and no ad is
                    // still Loading or Retrying, since any of those could still deliver an ad.
                    if (null == nextAd && !ad.ReloadOnClose && !CheckAnyAdState(BxAdState.Loading) && !CheckAnyAdState(BxAdState.Retrying))
                    {
                        State = BxAdPlacementState.OutOfAds;

                        if (OnAdListEmpty != null)
                        {
                            OnAdListEmpty(this);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Recomputes LoadedAd after any ad loads; if GetBestAd returns null, LoadedAd becomes null
        /// and State is left unchanged.
        /// </summary>
        public void OnAdLoaded(object sender, BxAdEventArgs args)
        {
            if (BxAdPlacementState.Uninitialized == State)
            {
                return;
            }
            else
            {
                this.LoadedAd = this.GetBestAd();
                if (null != this.LoadedAd)
                {
                    this.State = BxAdPlacementState.LoadedAdReady;
                }
            }
        }

        /// <summary>
        /// Returns false and does nothing when already Uninitialized. Both lists are kept, so a
        /// later LoadAds subscribes to and loads the same ad objects.
        /// </summary>
        public bool Reset()
        {
            if (BxAdPlacementState.Uninitialized != State)
            {
                foreach (BxAd ad in m_unsortedAds)
                {
                    ad.OnMaxRetryCountReachedCallback -= OnMaxRetryCountReached;
                    ad.OnAdClosedCallback -= OnAdClosed;
                    ad.OnAdLoadedCallback -= OnAdLoaded;
                    ad.Destroy();
                }

                this.OnAdListEmpty = null;
                this.State = BxAdPlacementState.Uninitialized;
                this.LoadedAd = null;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Handlers are added on every call, before the state check; loading starts only from
        /// Uninitialized.
        /// </summary>
        public void LoadAds()
        {
            foreach (var ad in m_unsortedAds)
            {
                ad.OnMaxRetryCountReachedCallback += OnMaxRetryCountReached;
                ad.OnAdClosedCallback += OnAdClosed;
                ad.OnAdLoadedCallback += OnAdLoaded;
            }

            if (BxAdPlacementState.Uninitialized == State)
            {
                this.State = BxAdPlacementState.Loading;

                switch (this.LoadMode)
                {
                    case PlacementLoadMode.Individual:

                        LoadIndividual();
                        break;

                    case PlacementLoadMode.Concurrent:

                        LoadAllConcurrent();
                        break;

                    case PlacementLoadMode.ConcurrentByCompany:

                        LoadConcurrentByCompany();
                        break;
                }
            }
        }

        #region Private Methods
        
        /// <summary>
        /// Starts only the first ad in input order; an empty placement loads nothing.
        /// </summary>
        private void LoadIndividual()
        {
            var node = m_unsortedAds.First;
            if (null == node)
            {
                return;
            }

            var ad = node.Value;
            ad.Load();
        }

        private void LoadAllConcurrent()
        {
            foreach (var adList in m_adsByCompany.Values)
            {
                foreach (var ad in adList)
                {
                    ad.Load();
                }
            }
        }

        /// <summary>
        /// Starts the head of each company list; later ads in a list start only through
        /// OnMaxRetryCountReached.
        /// </summary>
        private void LoadConcurrentByCompany()
        {
            foreach (var adList in m_adsByCompany.Values)
            {
                var node = adList.First;
                if (null == node)
                {
                    continue;
                }

                var ad = node.Value;
                ad.Load();
            }
        }

        #endregion
    }
}
