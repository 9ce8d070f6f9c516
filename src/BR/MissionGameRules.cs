/*
 * Runs mission mode on top of the offline rules. On game start it loads the level prefab named by
 * the last selected mission id, instantiates it and keeps it as currentLevel. It listens for the
 * mission-completed event, which broadcasts game over and halts the character. Lose, game over and
 * reset each save the level's data, and game over and reset also credit m_coinValue coins.
 * ResetRules destroys the level instance, and Initialize must run before Stop so the listener is
 * added before it is removed.
 */
using UnityEngine;
using BR.Store;

namespace BR
{
    public class MissionGameRules : OfflineGameRules
    {
        /// <summary>
        /// Yields the active rules only when they are a MissionGameRules, and null otherwise, so
        /// callers outside mission mode must check for null.
        /// </summary>
        public static new MissionGameRules current
        {
            get
            {
                if (GameRules.current != null && GameRules.current is MissionGameRules)
                {
                    return (MissionGameRules)GameRules.current;
                }
                return null;
            }
        }

        /// <summary>
        /// The current level instanciated specific for the rules of this game.
        /// </summary>
        public Level currentLevel { get; protected set; }

        bool m_finishedLevel;

        /// <summary>
        /// Static, so all instances share it; abort, game over and reset raise it, and nothing here
        /// sets it back to zero.
        /// </summary>
        public static int levelsPlayInSession = 0;

        string m_missionsLoseCount = "MissionsLoseCount";
        string m_missionsWinCount = "MissionsWinCount";

        public override void Initialize()
        {
            base.Initialize();
            // Stop removes this same listener.
            Messenger.AddListener<Level>(BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
        }

        public override void Stop()
        {
            base.Stop();

            Messenger.RemoveListener<Level>(BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
        }

        public override void OnGameStart()
        {
            base.OnGameStart();

            Configuration.playLevelCount++;
            // The prefab must sit under a Resources "Levels" folder, named by the selected mission
            // id.
            GameObject levelResource = Resources.Load("Levels/" + Configuration.lastSelectedMissionLevelId) as GameObject;
            currentLevel = Instantiate(levelResource).GetComponent<Level>();

            m_finishedLevel = false;

            // A negative level number removes the character's BoardHandler for this run.
            if (currentLevel.levelNumber < 0)
            {
                Object.Destroy(character.gameObject.GetComponent<BoardHandler>());
            }

            // Copies the level's extra power-up probability into the inherited field.
            m_powerUpChanceExtra = currentLevel.powerUpProbabilityExtra;
        }

        public override void OnLose()
        {
            base.OnLose();
            Configuration.missionsLoseCount++;
            m_deadCounter++;
            currentLevel.SaveData();
        }

        public override void OnGameAborted()
        {
            base.OnGameAborted();
            levelsPlayInSession++;
        }

        public override void OnGameOver()
        {
            base.OnGameOver();
            // Only game over and reset credit the run's coins; lose and abort do not.
            BusInventory.Instance.AddCurrencyStock(CurrencyType.virtualCoin, m_coinValue);
            levelsPlayInSession++;
            currentLevel.SaveData();
        }

        public override void OnReset()
        {
            base.OnReset();
            BusInventory.Instance.AddCurrencyStock(CurrencyType.virtualCoin, m_coinValue);
            levelsPlayInSession++;
            // Unity defers Destroy to the end of the frame, so currentLevel can still save its
            // data on the next line.
            ResetRules();
            currentLevel.SaveData();
        }

        public override void OnTutorialPhaseEnd(TutorialPhase phase)
        {
            base.OnTutorialPhaseEnd(phase);
            // The enum comparison only ever moves the stored phase forward. For example, if phase
            // 3 is stored and phase 2 ends, CompareTo is positive and nothing changes.
            if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(phase) < 0)
            {
                Configuration.lastCompletedBasicTutorialPhase = phase;
            }
        }

        void OnLevelCompleted(Level level)
        {
            // Broadcasts the game-over event instead of calling OnGameOver directly, then disables
            // collisions, plays the completion animation and stops the character.
            Messenger.Broadcast(BusEvent.GameStateEvents.GameOver);
            character.motor.SetCollisionsEnabled(false);
            character.armature.PlayMissionCompletedAnimation();
            character.StopMovement();
        }

        public override void ResetRules()
        {
            base.ResetRules();

            if (currentLevel != null)
            {
                Destroy(currentLevel.gameObject);
            }
        }
    }
}
