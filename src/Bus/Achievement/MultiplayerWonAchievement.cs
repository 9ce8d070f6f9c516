/*
 * Unlocks a multiplayer-win achievement. Once the loaded achievement is known to be incomplete, it
 * listens for game over. It reports 100% when a multiplayer ruleset is active and the local player
 * finished at position 0. It then unsubscribes and broadcasts achievementUnlock.
 */
using UnityEngine;
using BR;

namespace Bus.Achievement
{
    public class MultiplayerWonAchievement : Achievement
    {
        bool m_isAddedListeners = false;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        protected override void AchievementInitialized(UnityEngine.SocialPlatforms.IAchievement achievement)
        {
            base.AchievementInitialized(achievement);
            // A null or already completed achievement never subscribes.
            if (achievement != null && achievement.completed == false)
            {
                AddListeners();
            }
        }

        protected void AddListeners()
        {
            if (m_isAddedListeners == false)
            {
                m_isAddedListeners = true;
                Messenger.AddListener(BusEvent.GameStateEvents.GameOver, YouWonMacthMultiplayerCompleted);
            }
        }

        protected void RemoveListeners()
        {
            if (m_isAddedListeners == true)
            {
                m_isAddedListeners = false;
                Messenger.RemoveListener(BusEvent.GameStateEvents.GameOver, YouWonMacthMultiplayerCompleted);
            }
        }

        void YouWonMacthMultiplayerCompleted()
        {
            if (_achievementManager.authenticated == false)
            {
                return;
            }
            
            // Game over also fires for other modes; the missing multiplayer ruleset filters those
            // out.
            var gameRules = global::BR.Multiplayer.MultiplayerGameRules.current;
            if (gameRules != null)
            {
                // Position 0 is the winning place, and any other position leaves the listener in
                // place for later matches.
                if (global::BR.Multiplayer.MultiplayerSessionManager.currentSession.localPlayerInfo.playerPosition == 0)
                {
                    ReportProgress(100.0f);
                    RemoveListeners();
                    Messenger.Broadcast<Achievement>(BusEvent.SocialEvents.achievementUnlock, this);
                }
            }
        }
    }
}
