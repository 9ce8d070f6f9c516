/*
 * Keeps one scene-wide manager that owns a list of Achievement components and forwards their
 * platform requests to an AchievementPlugin. Awake settles the shared instance. Start then hands
 * each listed achievement this manager so it can subscribe and query. Every report, increment or
 * lookup passes straight through to the plugin, which is created on first use if none was
 * assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Bus.Achievement.Plugin;

namespace Bus.Achievement
{
    public class AchievementManager : MonoBehaviour, IAchievementManager
    {
        private static AchievementManager _instance;
        [SerializeField]
        private List<Achievement> m_achievements;
        [SerializeField]
        private AchievementPlugin m_achievementPlugin;

        public static AchievementManager instance
        {
            get
            {
                return _instance;
            }
        }

        internal List<Achievement> achievements
        {
            get
            {
                return m_achievements;
            }
        }

        private AchievementPlugin achievementPlugin
        {
            get
            {
                if (m_achievementPlugin == null)
                {
                    // Falls back to the native plugin for this manager when none was set in the
                    // inspector, and later reads reuse the stored instance.
                    m_achievementPlugin = AchievementPlugin.NativePluginInstance(this);
                }
                return m_achievementPlugin;
            }
        }

        public bool authenticated
        {
            get
            {
                return achievementPlugin.authenticated;
            }
        }
    
        void Awake()
        {
            // The first instance to wake becomes the shared one, and any later copy destroys its
            // whole GameObject.
            if (_instance == null)
            {
                _instance = this;
            }
            else
            {
                Destroy (gameObject);
            }
        }
    	
        void Start()
        {
            // Walks the list from last to first, and each Init subscribes the achievement and asks
            // the plugin for its current state.
            for (int i = m_achievements.Count - 1; i >= 0; i--)
            {
                m_achievements[i].Init(this);
            }
        }

        public void ReportProgress(string achievementId, float progress, System.Action<bool> callback)
        {
            achievementPlugin.ReportProgress(achievementId, progress, callback);
        }

        public void IncrementAchievement(string achievementId, int steps, System.Action<bool> callback)
        {
            achievementPlugin.IncrementAchievement(achievementId, steps, callback);
        }

        public void GetAchievement(string achievementId, System.Action<IAchievement> callback)
        {
            achievementPlugin.GetAchievement(achievementId, callback);
        }
    }
}
