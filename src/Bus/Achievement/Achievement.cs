using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Bus.Achievement
{
    public abstract class Achievement : MonoBehaviour
    {
        [Serializable]
        protected class PlatformId
        {
            #pragma warning disable 0169,0414,0649
            [SerializeField]
            private string editorId;
            [SerializeField]
            private string androidId;
            [SerializeField]
            private string iosId;

            public string id{
                get {
                    #if UNITY_EDITOR
                    return editorId;
                    #elif UNITY_ANDROID
                    return androidId;
                    #elif UNITY_IOS
                    return iosId;
                    #else
                    return androidId;
                    #endif
                }
            }
        }
        [SerializeField]
        private string m_achievementId;
        
        [SerializeField]
        protected PlatformId _platformId;

        [SerializeField]
        private bool m_isIncremental;
            
        protected AchievementManager _achievementManager;

        protected bool _isInitialized;

        public string achievementID
        {
            get
            {
                return m_achievementId;
            }
        }
            
        public string platformId
        {
            get
            {
                return _platformId.id;
            }
        }

        public virtual int totalSteps{
            get{
                return 0;
            }
        }

        public bool isIncremental
        {
            get
            {
                return m_isIncremental;
            }
        }

        protected virtual void Start()
        {
            
        }

        protected virtual void OnDestroy()
        {
            if (_achievementManager != null)
            {
                Messenger.RemoveListener((uint)BusEvent.SocialEvents.logged, LoggedEvent);
            }
        }

        public virtual void Init(AchievementManager achievementManager){
            _achievementManager = achievementManager;
            Messenger.AddListener((uint)BusEvent.SocialEvents.logged, LoggedEvent);
            LoggedEvent ();
        }

        protected void LoggedEvent(){
            if (_achievementManager == null)
            {
                return;
            }
            if (!_achievementManager.authenticated) {
                return;
            }
            _achievementManager.GetAchievement(platformId, AchievementInitialized);
        }

        protected virtual void AchievementInitialized(IAchievement achievement)
        {
            if (achievement != null)
            {
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Reports the progress.
        /// </summary>
        /// <param name="progress">Progress.</param>
        /// <param name="callback">Callback.</param>
        protected void ReportProgress(float progress, Action<bool> callback = null)
        {
            GetCompleted(delegate (bool completed)
                    {
                        if (completed)
                        {
                            if (callback != null)
                            {
                                callback(completed);
                            }
                        }
                        else
                        {
                            _achievementManager.ReportProgress(platformId, progress, callback);
                        }
                    });
        }

        /// <summary>
        /// Increment the achievement by steps
        /// </summary>
        /// <param name="steps">Steps.</param>
        /// <param name="callback">Callback.</param>
        protected void IncrementAchievement(int steps, Action<bool> callback){
            GetCompleted(delegate (bool completed){
                if (completed)
                {
                    if (callback != null)
                    {
                        callback(completed);
                    }                
                }
                else
                {
                    _achievementManager.IncrementAchievement(platformId, steps, callback);
                }
            });

        }

        /// <summary>
        /// Gets the percent completed.
        /// </summary>
        /// <param name="callback">The callback with the percent.</param>
        public void GetPercentCompleted(Action<double> callback){
            _achievementManager.GetAchievement(platformId, delegate(IAchievement achievement) {
                double percent = 0.0;
                if (achievement != null)
                {
                    percent = achievement.percentCompleted;
                }

                if (callback != null)
                {
                    callback(percent);
                }
            });
        }

        /// <summary>
        /// Gets the completed.
        /// </summary>
        /// <param name="callback">The callback with the achievement status.</param>
        public void GetCompleted(Action<bool> callback){
            _achievementManager.GetAchievement(platformId, delegate(IAchievement achievement) {
                bool completed = false;

                if (achievement != null)
                {
                    completed = achievement.completed;
                }

                if (callback != null)
                {
                    callback(completed);
                }
            });
        }
    }
}
