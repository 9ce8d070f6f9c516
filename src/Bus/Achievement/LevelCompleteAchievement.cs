/*
 * Tracks a level-completion achievement up to level m_level by listening to mission events once
 * the achievement is loaded and not yet completed. Each mission progress or completion event runs
 * MissionProgressUpdated. For an incremental achievement, it sends at most one step per game
 * start. It sends that step only when the platform's percentage matches the levels cleared before
 * this one. For a standard achievement, it reports 100% when level m_level itself is finished.
 * After unlocking, it unsubscribes and broadcasts achievementUnlock.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Bus.Achievement
{
    public class LevelCompleteAchievement : Achievement
    {
        /// <summary>
        /// Target level number, which also serves as the step count.
        /// </summary>
        [SerializeField] int m_level;

        bool m_isAddedListeners = false;

        /// <summary>
        /// Set once a step is sent, so that a MissionProgressUpdated and a MissionCompleted event
        /// for the same run cannot both increment; cleared on the next mission game start.
        /// </summary>
        bool m_isSendIncrement = false;

        public override int totalSteps
        {
            get
            {
                return m_level;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        protected override void AchievementInitialized(IAchievement achievement)
        {
            base.AchievementInitialized(achievement);
            // Completed or unresolved achievements never subscribe, so they never receive events.
            if (achievement != null && achievement.completed == false)
            {
                AddListeners();
            }
        }

        void AddListeners()
        {
            if (m_isAddedListeners == false)
            {
                m_isAddedListeners = true;
                Messenger.AddListener(BusEvent.GameStateEvents.GameStart, OnGameStart);
                Messenger.AddListener<Level>(BusEvent.MissionModeEvents.MissionProgressUpdated, MissionProgressUpdated);
                Messenger.AddListener<Level>(BusEvent.MissionModeEvents.MissionCompleted, MissionProgressUpdated);
            }
        }

        void RemoveListeners()
        {
            if (m_isAddedListeners == true)
            {
                m_isAddedListeners = false;
                Messenger.RemoveListener(BusEvent.GameStateEvents.GameStart, OnGameStart);
                Messenger.RemoveListener<Level>(BusEvent.MissionModeEvents.MissionProgressUpdated, MissionProgressUpdated);
                Messenger.RemoveListener<Level>(BusEvent.MissionModeEvents.MissionCompleted, MissionProgressUpdated);
            }
        }

        void OnGameStart()
        {
            var gameRules = BR.MissionGameRules.current;
            if (gameRules != null)
            {
                // Resets only when a mission ruleset is active, so non-mission games leave the
                // one-step-per-run guard untouched.
                m_isSendIncrement = false;
            }
        }

        void MissionProgressUpdated(Level level)
        {
            if (_achievementManager.authenticated == false)
            {
                return;
            }
            
            // Only finished levels (progress at least 1) at or below the target count; higher
            // levels are ignored.
            if (level.progress >= 1 && level.levelNumber <= m_level) 
            {
                if (isIncremental == true)
                {
                    if (m_isSendIncrement == true)
                    {
                        return;
                    }
                    m_isSendIncrement = true;
                    // Expected percentage before this level, e.g. m_level 10 and level 4 give miss
                    // 3, so calculate = 3 / 10 * 100 = 30; level 1 gives 0.
                    double miss = System.Convert.ToDouble(level.levelNumber - 1);
                    double total = System.Convert.ToDouble(m_level);
                    double calculate = level.levelNumber == 1 ? 0 : (miss/total) * 100f;
                    GetPercentCompleted((percentComplete) => 
                    {
                        // Increments only when the stored progress matches the expected percentage
                        // exactly, which keeps each level from adding a step more than once across
                        // replays.
                        if (percentComplete == calculate)
                        {
                            IncrementAchievement(1, (bool success) => 
                            {
                                if (success)
                                {
                                    GetCompleted((isCompleted) => 
                                    {
                                        if (isCompleted)
                                        {
                                            RemoveListeners();
                                            Messenger.Broadcast<Achievement>(BusEvent.SocialEvents.achievementUnlock, this);
                                        }
                                    });
                                }
                            });
                        }
                    });
                }
                else if (level.levelNumber == m_level)
                {
                    ReportProgress(100.0f);
                    RemoveListeners();
                    Messenger.Broadcast<Achievement>(BusEvent.SocialEvents.achievementUnlock, this);
                }
            }
        }
    }
}
