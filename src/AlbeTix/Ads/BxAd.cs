/*
 * Defines the shared ad lifecycle. Network-specific subclasses override Load, Show, Close and
 * Destroy, and report SDK events through OnAdLoaded, OnAdFailedToLoad, OnAdOpening and OnAdClosed.
 * Those methods update State, run the retry logic on the Wrapper MonoBehaviour and hand user
 * callbacks to UnityMainThreadDispatcher. BxRewardedAd adds a reward callback, and BxBannerAd
 * stores the position and size strings.
 */
using System;
using System.Collections;
using UnityEngine;

using System.Diagnostics;

namespace AlbeTix.Ads
{

    public class BxAdEventArgs : EventArgs
    {
        public string Message {get; set;}
    }

    public class BxRewardedAdEventArgs : BxAdEventArgs
    {
        public bool GotReward {get; set;}
    }

    // Base ad class
    public class BxAd
    {
        #region Attributes

        #pragma warning disable 0049
        public BxAdState State;
        #pragma warning restore 0049

        /// <summary>
        /// Counts the retries started since the last successful load; it is reset on construction
        /// and on every load.
        /// </summary>
        private int RetryCount;
        /// <summary>
        /// Kept so that a new failure can stop the previous wait and Destroy can cancel it.
        /// </summary>
        private Coroutine retryCoroutine;
        /// <summary>
        /// When true, every close starts loading the next ad at once.
        /// </summary>
        public bool ReloadOnClose = true;
        /// <summary>
        /// With the default of 3 there are at most three retries, so four load attempts in all
        /// before OnMaxRetryCountReached fires.
        /// </summary>
        public int MaxRetries = 3;
        public int RetryIntervalSeconds = 3;

        public event EventHandler<BxAdEventArgs> OnAdLoadedCallback;
        public event EventHandler<BxAdEventArgs> OnAdOpeningCallback;
        public event EventHandler<BxAdEventArgs> OnAdClosedCallback;

        public event EventHandler<BxAdEventArgs> OnMaxRetryCountReachedCallback;

        #endregion

        #region Properties

        public MonoBehaviour Wrapper {get; set;}

        public string AdCompany {get; protected set;}

        public string Id {get; set;}

        #endregion

        #region Public Methods

        public BxAd(MonoBehaviour w, string id)
        {
            Wrapper = w;
            Id = id;

            AdCompany = "None";
            
            State = BxAdState.Uninitialized;

            ResetRetries();
        }

        public virtual void OnAdLoaded(BxAdEventArgs args)
        {
            State = BxAdState.Loaded;
            ResetRetries();

            // State changes at once on the calling thread, while listeners run later through the
            // dispatcher; the null check happens at that later time.
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                if (OnAdLoadedCallback == null) return;
                OnAdLoadedCallback(this, args);
            });
        }

        public virtual void OnAdFailedToLoad(BxAdEventArgs args)
        {
            State = BxAdState.Failed;

            // Trace with MaxRetries 3: failures seeing RetryCount 0, 1 and 2 each schedule a retry
            // that raises the count, and the fourth failure sees 3 and reports the limit instead.
            if (RetryCount < MaxRetries) 
            {
                // Starting and stopping the coroutine go through the dispatcher, and any earlier
                // retry is stopped first, so only one wait runs.
                UnityMainThreadDispatcher.Instance.Enqueue(() => {
                    if (retryCoroutine != null) {
                        Wrapper.StopCoroutine(retryCoroutine);
                    }
                    retryCoroutine = Wrapper.StartCoroutine(RetryRoutine());
                });
            }
            else 
            {
                // Unlike the other notifications, this one is raised directly on the calling
                // thread.
                OnMaxRetryCountReached(new BxAdEventArgs {
                    Message = $"Ad {Id} max retries ({MaxRetries}) reached!",
                });
            }
        }

        public virtual void OnAdOpening(BxAdEventArgs args)
        {
            State = BxAdState.Showing;

            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                if (OnAdOpeningCallback == null) return;
                OnAdOpeningCallback(this, args);
            });
        }

        public virtual void OnAdClosed(BxAdEventArgs args)
        {
            State = BxAdState.Closed;

            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                if (OnAdClosedCallback == null) return;
                OnAdClosedCallback(this, args);
            });

            // Load runs once the callback is queued, not after it has run, so listeners may find
            // the next load already under way.
            if (ReloadOnClose)
                Load();
        }

        public virtual void ResetRetries()
        {
            RetryCount = 0;
        }

        public virtual IEnumerator RetryRoutine()
        {
            RetryCount++;
            State = BxAdState.Retrying;
            // State stays Retrying for RetryIntervalSeconds, then Load starts the next attempt;
            // retryCoroutine is cleared only after Load returns.
            yield return new WaitForSeconds(RetryIntervalSeconds);
            Load();
            retryCoroutine = null;
        }

        public virtual void OnMaxRetryCountReached(BxAdEventArgs args)
        {
            State = BxAdState.MaxFailsReached;
            
            if (OnMaxRetryCountReachedCallback == null) return;
            OnMaxRetryCountReachedCallback(this, args);
        }

        public virtual void Load() {}

        public virtual void Show() {}

        public virtual void Close() {}

        public virtual void Destroy()
        {
            State = BxAdState.Uninitialized;
            // A pending retry would load the destroyed ad again.
            if (retryCoroutine != null) Wrapper.StopCoroutine(retryCoroutine);
            retryCoroutine = null;
        }

        /// <summary>
        /// Calls to this method are compiled out unless DEBUG_BUILD is defined; the text is
        /// appended right after the id tag with no separator.
        /// </summary>
        [Conditional("DEBUG_BUILD")]
        protected void Debug(string text) 
        { 
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                UnityEngine.Debug.Log($"[BxAd] [{Id}]" + text); 
            });
        }

        [Conditional("DEBUG_BUILD")]
        protected void DebugFormat(string text, params object[] args) 
        { 
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                UnityEngine.Debug.Log($"[BxAd] [{Id}]" + string.Format(text, args)); 
            });
        }

        #endregion
    }

    public class BxRewardedAd : BxAd
    {
        #region Events

        public event EventHandler<BxAdEventArgs> OnAdRewardedCallback;

        #endregion

        #region Constructors

        public BxRewardedAd(MonoBehaviour w, string id): base(w, id) { }
        #endregion



        #region Methods

        protected virtual void OnAdRewarded(BxAdEventArgs args)
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                if (OnAdRewardedCallback == null) return;
                OnAdRewardedCallback(this, args);
            });
        }
        #endregion
    }

    public class BxBannerAd : BxAd
    {
        #region Nested Classes

        public enum BxBannerPosition
        {
            Top,
            Bottom,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            Center,
        }

        #endregion

        #region Attributes

        private string Position;

        private string Size;

        #endregion

        #region Constructors

        public BxBannerAd(MonoBehaviour w, string id, string pos, string size): base(w, id)
        {
            Position = pos;
            Size = size;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only the stored string changes; BxAdmobBanner keeps the size it parsed in its
        /// constructor.
        /// </summary>
        public virtual void SetSize(string sizeDef)
        {
            Size = sizeDef;
        }

        public virtual string GetSize()
        {
            return Size;
        }

        public virtual void SetPosition(string position)
        {
            Position = position;
        }

        public virtual string GetPosition()
        {
            return Position;
        }

        #endregion
    }
}
