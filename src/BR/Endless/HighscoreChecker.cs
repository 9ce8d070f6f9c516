/*
 * Keeps the best distance reached across sessions. Awake loads the stored value under the
 * persistence key. Each distance update that beats the value raises it and broadcasts
 * HighScoreUpdated. Game over, restart and abort write it back. Game start clears the flag that
 * says whether the current run beat the record.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BR.Endless {
    using BR;
    public class HighscoreChecker : MonoBehaviour {
        /// <summary>
        /// Best distance held in memory; it can run ahead of the stored value until a run-ending
        /// event saves it.
        /// </summary>
        private float m_highScore;

        private bool m_highscoreMadeInCurrentRun;

        #region MEMBER_VARIABLES
        [SerializeField]
        private string m_persistenceKey = "HighScore";
        #endregion

        #region PROPERTIES

        public string persistenceKey {
            get => m_persistenceKey;
            set => m_persistenceKey = value;
        }

        public float highScore => m_highScore;

        public bool highscoreMadeInCurrentRun => m_highscoreMadeInCurrentRun;

        #endregion

        #region BEHAVIOUR_METHODS
        private void Awake() {
            // The key is read only here, so changing persistenceKey after Awake changes where
            // GameOver writes but not what was loaded.
            m_highScore = FilePlayerPrefs.GetFloat(m_persistenceKey, 0);
            
            Messenger.AddListener<float>((uint) BusEvent.CharacterEvents.DistanceUpdated, OnRunnedDistanceUpdated);
            Messenger.AddListener((uint) BusEvent.GameStateEvents.GameStart, OnGameStarted);
            // Game over, endless restart and abort all share GameOver, so the score is saved
            // however the run ends.
            Messenger.AddListener((uint) BusEvent.GameStateEvents.GameOver, GameOver);
            Messenger.AddListener((uint) BusEvent.EndlessGameModeEvents.RestartEndless, GameOver);
            Messenger.AddListener((uint) BusEvent.GameStateEvents.GameAborted, GameOver);
        }

        private void OnDestroy() {
            Messenger.RemoveListener<float>((uint) BusEvent.CharacterEvents.DistanceUpdated, OnRunnedDistanceUpdated);
            Messenger.RemoveListener((uint) BusEvent.GameStateEvents.GameStart, OnGameStarted);
            Messenger.RemoveListener((uint) BusEvent.GameStateEvents.GameOver, GameOver);
            Messenger.RemoveListener((uint) BusEvent.EndlessGameModeEvents.RestartEndless, GameOver);
            Messenger.RemoveListener((uint) BusEvent.GameStateEvents.GameAborted, GameOver);
        }
        #endregion

        private void GameOver() {
            // A best of zero or below is never written, so nothing is stored until some run covers
            // a positive distance.
            if (m_highScore > 0) {
                FilePlayerPrefs.SetFloat(m_persistenceKey, m_highScore);
            }
        }

        private void OnGameStarted() {
            m_highscoreMadeInCurrentRun = false;
        }


        private void OnRunnedDistanceUpdated(float distance) {
            // The comparison is strict: with a best of 120, an update of 120 changes nothing,
            // while 121 sets the flag, stores 121 and broadcasts it.
            if (distance > m_highScore) {
                m_highscoreMadeInCurrentRun = true;
                m_highScore = distance;
                Messenger.Broadcast((uint) BusEvent.EndlessGameModeEvents.HighScoreUpdated, m_highScore);
            }
        }
    }
}
