using UnityEngine;

namespace BR
{
    /// <summary>
    /// Endless mode rules: counts time played, pays the run's coins out on game over, reset and
    /// restart, and can hand over to another mode after the movement tutorial.
    /// </summary>
    public class EndlessGameRules : OfflineGameRules {
        /// <summary>
        /// Time counter in seconds used in the endless game mode
        /// </summary>
        int m_secondsPlayed;

        /// <summary>
        /// The current rules, when they are endless game rules.
        /// </summary>
        public static EndlessGameRules current
        {
            get
            {
                // Returns null when another kind of rules is active, so callers must check before
                // use.
                if (GameRules.current != null && GameRules.current is EndlessGameRules)
                    return GameRules.current as EndlessGameRules;
                else
                    return null;
            }
        }

        /// <summary>
        /// Initializes the game and most of its components.
        /// </summary>		
        public override void Initialize() {
            base.Initialize();
            // These listeners are removed in Stop; both must stay paired or handlers pile up
            // across games.
            Messenger.AddListener<float>(BusEvent.CharacterEvents.DistanceUpdated, OnDistanceUpdated);
            Messenger.AddListener(BusEvent.EndlessGameModeEvents.RestartEndless,OnRestartEndless);
        }

        /// <summary>
        /// Used to add additional character features, like AI's.
        /// </summary>
        protected override void InitializeCharacter()
        {
            base.InitializeCharacter();
            character.gameObject.AddComponent<Endless.HighscoreChecker>();
        }

        /// <summary>
        /// Stops the game.
        /// </summary>
        public override void Stop() {
            base.Stop();
            Messenger.RemoveListener<float>(BusEvent.CharacterEvents.DistanceUpdated, OnDistanceUpdated);
            Messenger.RemoveListener(BusEvent.EndlessGameModeEvents.RestartEndless, OnRestartEndless);
        }

        /// <summary>
        /// When the game starts.
        /// </summary>		
        public override void OnGameStart()
        {
            base.OnGameStart();

            // Endless plays are counted only after the movement tutorial is the last completed
            // phase.
            if(Configuration.lastCompletedBasicTutorialPhase == TutorialPhase.MovementTutorial)
            {
                Configuration.playEndlessCount++;
            }
            Debug.Log("Configuration.playEndlessCount    "+ Configuration.playEndlessCount);
            
            // Holds the start time here and is turned into a duration on game over or abort.
            m_secondsPlayed = Mathf.CeilToInt(Time.time);
        }

        /// <summary>
        /// When the player has lost
        /// </summary>
        public override void OnLose()
        {
            base.OnLose();
            m_deadCounter++;
        }

        public override void OnGameAborted()
        {
            base.OnGameAborted();
            // Converts the stored start time into elapsed seconds; e.g. start 12, now 95.4 gives
            // ceil(83.4) = 84.
            m_secondsPlayed = Mathf.CeilToInt(Time.time - m_secondsPlayed);
            // Both abort and game over add time; each run should reach only one of them or time is
            // counted twice.
            Configuration.endlessSecondsCount += m_secondsPlayed;
        }

        /// <summary>
        /// When the game is over and the user has given-upped in continuing.
        /// </summary>
        public override void OnGameOver()
        {
            base.OnGameOver();
            m_secondsPlayed = Mathf.CeilToInt(Time.time - m_secondsPlayed);
            Configuration.endlessSecondsCount += m_secondsPlayed;
            // Coins of the run are added here, and also on reset and on restart; a path that
            // reaches more than one pays more than once.
            BR.Store.BusInventory.Instance.AddCurrencyStock(BR.Store.CurrencyType.virtualCoin,m_coinValue);
        }

        public override void OnReset()
        {
            base.OnReset();
            BR.Store.BusInventory.Instance.AddCurrencyStock(BR.Store.CurrencyType.virtualCoin, m_coinValue);
            ResetRules();
        }

        /// <summary>
        /// Called from Messenger (EndlessDeadUI.cs) once restart button is pressed in-game OR back button is pressed inside the game in scoreboard
        /// </summary>
        private void OnRestartEndless()
        {
            BR.Store.BusInventory.Instance.AddCurrencyStock(BR.Store.CurrencyType.virtualCoin, m_coinValue);
        }

        /// <summary>
        /// Called whenever the user has passed a tutorial section during tutorial session
        /// </summary>
        /// <param name="phase"></param>
        public override void OnTutorialPhaseEnd(TutorialPhase phase)
        {
            base.OnTutorialPhaseEnd(phase);
            // Saved at once so the completed phase survives a quit right after the tutorial.
            Configuration.lastCompletedBasicTutorialPhase = phase;
            Configuration.SaveValues();
            // Handing over happens only when a target mode was chosen; the default mode means stay
            // in endless.
            if(phase == TutorialPhase.MovementTutorial && Configuration.tutorialGameMode != default(GameMode))
            {
                loadNextMode();
            }
        }

        /// <summary>
        /// Called when the character has moved sufficienty
        /// </summary>
        /// <param name="distance">Distance.</param>
        void OnDistanceUpdated(float distance)
        {           
            distanceValue = distance;            
        }

        void loadNextMode()
        {
            character.armature.PlayMissionCompletedAnimation();
            character.StopMovement();

            switch(Configuration.tutorialGameMode)
            {
                default:
                    break;
                case GameMode.Mission:
                    // UI ids 42 and 43 must match the GUIManager's screens for mission and
                    // multiplayer.
                    global::UI.GUIManager.instance.ReplaceUI(42);                                
                break;
                case GameMode.Multiplayer :
                    global::UI.GUIManager.instance.ReplaceUI(43);                    
                    break;
            }
        }
    }
}
