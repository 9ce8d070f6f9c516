using System;

namespace Bus.Achievement.Plugin
{
    public class AchievementPlugin : IAchievementManager
    {
        AchievementManager _achievementManager;

        protected virtual AchievementManager achievementManager
        {
            get
            {
                return _achievementManager;
            }
            set
            {
                _achievementManager = value;
            }
        }

        public static AchievementPlugin NativePluginInstance(AchievementManager achievementManager)
        {
            AchievementPlugin plugin;
#if UNITY_EDITOR
            plugin = new EditorAchievementPlugin();
#else

#if UNITY_ANDROID
            plugin = new AndroidAchievementPlugin();
#else // UNITY_IOS
            plugin = new IOsAchievementPlugin();
#endif
#endif
            plugin.achievementManager = achievementManager;
            return plugin;
        }

        public virtual bool authenticated
        {
            get
            {
                return false;
            }
        }

        public virtual void ReportProgress(string achievementId, float progress, Action<bool> callback)
        {
        }

        public virtual void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
        }

        public virtual void GetAchievement(string achievementId, Action<UnityEngine.SocialPlatforms.IAchievement> callback)
        {
            
        }
    }
}
