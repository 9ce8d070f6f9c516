/*
 * Endless-mode HUD that shows the stored best distance and plays a panel animation the first time
 * a new high score is reported. On a loss it hands over to the revive screen after a delay.
 * Listener setup extends the base listeners, and pausing opens the endless pause screen over the
 * HUD.
 */
using BR.Store;
using Language;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIInGameEndless : GUIInGameOffline
    {
        [SerializeField]
        private UnityEngine.UI.Text m_lastHighScoreText;

        [SerializeField]
        private float m_delayShowGameOver = 1f;

        [SerializeField]
        private Animation m_distancePanelAnimation;

        private bool isHighScore;

        protected override void Start()
        {
            base.Start();
            // The stored float is cast to int before formatting, so 1234.9 shows as 1234; when no
            // value is stored, 0 is shown.
            m_lastHighScoreText.text = LanguageUtils.ConvertNumberToCurrency((int)FilePlayerPrefs.GetFloat("HighScore", 0), Language.LanguageSettings.currentLanguage);
        }

        protected override void StartListeners()
        {
            base.StartListeners();
            Messenger.AddListener<float>(BusEvent.EndlessGameModeEvents.HighScoreUpdated, HighScoreUpdated);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            Messenger.RemoveListener<float>(BusEvent.EndlessGameModeEvents.HighScoreUpdated, HighScoreUpdated);
        }

        private void HighScoreUpdated(float newHighScore)
        {
            // The flag and the listener removal together make the animation play once per HUD
            // instance.
            if (!isHighScore)
            {
                isHighScore = true;
                m_distancePanelAnimation.Play();
                Messenger.RemoveListener<float>(BusEvent.EndlessGameModeEvents.HighScoreUpdated, HighScoreUpdated);
            }
        }

        protected override void InitTutotial()
        {
            GUIManager.instance.InsertIntoUI(ConstGUI.basicTutorialIngame);
        }

        protected override void OnGameLose()
        {
            base.OnGameLose();
            inputActive = false;
            // The revive screen opens after m_delayShowGameOver seconds (1 by default), with index
            // 0 in its extras.
            GUIManager.instance.ReplaceUI(ConstGUI.revive, m_delayShowGameOver, new object[] { "index", 0 });
        }

        public override void PauseButtonOnClick()
        {
            base.PauseButtonOnClick();
            GUIManager.instance.PushUI(ConstGUI.pauseEndless);
        }
    }
}
