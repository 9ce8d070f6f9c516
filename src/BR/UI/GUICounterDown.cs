/*
 * Runs a pre-play countdown on a slowed game clock, then hands control to the in-game screen for
 * the current mode. Start reads the optional "time" and "timeScale" extras, starts the countdown
 * coroutine and subscribes to the lose and mission-completed bus events, which OnDestroy
 * unsubscribes. The coroutine measures real time because it changes Time.timeScale itself. At each
 * step it swaps the sprite and replays the number animation, and it calls ShowGUI once the full
 * duration has passed. Losing routes to a revive or game-over screen, completing a mission stops
 * the countdown and shows the mission result, and an application pause freezes time and opens the
 * pause screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine.UI;
using BR.Endless;

namespace BR.UI
{
    public class GUICounterDown : GUIBase
    {
        [SerializeField]
        private Image m_counterImage = null;
        [SerializeField]
        private Sprite[] m_counterSprite = null;
        [SerializeField]
        private Animation m_animation = null;
        [SerializeField]
        private string m_nameAnimationShowNumber = null;

        [SerializeField]
        [Header("InGameMissions Settings")]
        private AudioClip m_missionCompletedAudio = default;

        /// <summary>
        /// Starting count. The sprite array needs at least this many entries because number N shows
        /// sprite N - 1. It is decremented while counting and ends at 1.
        /// </summary>
        [SerializeField]
        private int m_number = 3;
        /// <summary>
        /// Total countdown length in real seconds, split evenly between the numbers.
        /// </summary>
        [SerializeField]
        private float m_time = 3.0f;
        [SerializeField]
        private float m_timeScale = 0.25f;
        [SerializeField]
        private float m_delayShowGameOver = 0.5f;

        private float m_lastTimeScale = 1;
        /// <summary>
        /// Once a pause has set this, OnDestroy leaves Time.timeScale untouched instead of
        /// resetting it to 1.
        /// </summary>
        private bool m_isPauseApplication = false;


        protected override void Start()
        {
            base.Start();
            // Extras named "time" and "timeScale" can replace the serialized values, which are
            // passed in as the defaults.
            m_time = GetFloatExtra("time", m_time);
            m_timeScale = GetFloatExtra("timeScale", m_timeScale);

            StartCoroutine(CounterDownRuntime());

            Messenger.AddListener((uint)BusEvent.GameStateEvents.Lose, OnGameLose);
            Messenger.AddListener<Level>((uint)BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger.RemoveListener((uint)BusEvent.GameStateEvents.Lose, OnGameLose);
            Messenger.RemoveListener<Level>((uint)BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);

            // Restores normal speed after the slowed countdown, except after an application pause,
            // so the pause screen keeps time frozen.
            if (!m_isPauseApplication)
            {
                Time.timeScale = 1;
            }
        }

        System.Collections.IEnumerator CounterDownRuntime()
        {
            m_lastTimeScale = Time.timeScale;
            //HACK: Avoid bugs when playing an animation while time scale is zero
            Time.timeScale = m_timeScale <= 0 ? 0.00015f : m_timeScale;

            // Real time is used because Time.timeScale is slowed here, so scaled time would
            // stretch the countdown by 1 / timeScale.
            float startTime = Time.realtimeSinceStartup;
            float endTime = startTime + m_time;
            // Seconds each number stays on screen. With the defaults of 3 seconds and 3 numbers
            // this is 1 second.
            float timeToChangeNumber = m_time / m_number;

            // Stretches the clip so it lasts exactly one number step in real time. At timeScale
            // 0.25 and a 1-second step, a 0.5-second clip gets speed 0.5 / (0.25 * 1) = 2.
            m_animation[m_nameAnimationShowNumber].speed = m_animation[m_nameAnimationShowNumber].length / (Time.timeScale * timeToChangeNumber);

            UpdateCounterText();

            float numberShow = 1;

            while (true)
            {
                // With the defaults the number drops from 3 to 2 after 1 real second and to 1
                // after 2 seconds. The m_number > 1 check keeps it at 1 for the last step, so the
                // sprite index stays at 0 or above.
                if (m_number > 1 && Time.realtimeSinceStartup > startTime + (numberShow * timeToChangeNumber))
                {
                    m_number--;
                    numberShow++;
                    UpdateCounterText();
                }

                // Exit depends on endTime alone, so the last number stays up for the remaining
                // step, from 2 to 3 seconds with the defaults.
                if (Time.realtimeSinceStartup > endTime)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }


            // Not reached when OnLevelCompleted has already stopped this coroutine.
            ShowGUI();
        }

        private void UpdateCounterText()
        {
            m_counterImage.sprite = m_counterSprite[m_number - 1];

            // Stopping first restarts the clip from its beginning even if the previous number's
            // run has not finished.
            m_animation.Stop();
            m_animation.Play(m_nameAnimationShowNumber);
        }

        protected virtual void ShowGUI()
        {
            // If the mode's in-game GUI is already on the GUI stack, BackUI returns to it.
            // Otherwise ReplaceUI creates it. Modes other than Endless and Mission use the endless
            // screen.
            switch (Configuration.currentGameMode)
            {
                case GameMode.Endless:
                    if (GUIManager.instance.Contains(ConstGUI.ingameEndless))
                    {
                        GUIManager.instance.BackUI();
                    }
                    else
                    {
                        GUIManager.instance.ReplaceUI(ConstGUI.ingameEndless);
                    }
                    break;
                case GameMode.Mission:
                    if (GUIManager.instance.Contains(ConstGUI.ingameMissions))
                    {
                        GUIManager.instance.BackUI();
                    }
                    else
                    {
                        GUIManager.instance.ReplaceUI(ConstGUI.ingameMissions);
                    }
                    break;
                default:
                    if (GUIManager.instance.Contains(ConstGUI.ingameEndless))
                    {
                        GUIManager.instance.BackUI();
                    }
                    else
                    {
                        GUIManager.instance.ReplaceUI(ConstGUI.ingameEndless);
                    }
                    break;
            }
        }

        protected virtual void OnGameLose()
        {
            GameMode gameType = Configuration.currentGameMode;

            // A revive is offered when the virtual coin stock is strictly above
            // Configuration.numberCoinsToRevive or a rewarded ad can be shown. The "index" extra
            // is 0 for endless and 1 for mission.
            if (Store.BusInventory.Instance.GetCurrencyStock(Store.CurrencyType.virtualCoin) > Configuration.numberCoinsToRevive || AlbeTix.BxAds.instance.IsRewardedAdAvailableToShow())
            {
                switch (gameType)
                {
                    case GameMode.Endless:
                        GUIManager.instance.ReplaceUI(ConstGUI.revive, "index", 0);
                        break;
                    case GameMode.Mission:
                        GUIManager.instance.ReplaceUI(ConstGUI.revive, "index", 1);
                        break;
                    default:
                        GUIManager.instance.ReplaceUI(ConstGUI.revive, "index", 0);
                        break;
                }
            }
            else
            {
                // Game over is broadcast before the next screen is picked.
                Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameOver);

                HighscoreChecker checker = FindObjectOfType<HighscoreChecker>();
                // Without a HighscoreChecker in the scene the high-score screen is never shown,
                // only the mode's game-over screen.
                if (checker != null)
                {
                    if (checker.highscoreMadeInCurrentRun)
                    {
                        GUIManager.instance.ReplaceUI(ConstGUI.highScore);
                    }
                    else
                    {
                        switch (gameType)
                        {
                            case GameMode.Endless:
                                GUIManager.instance.ReplaceUI(ConstGUI.gameoverEndless);
                                break;
                            case GameMode.Mission:
                                GUIManager.instance.ReplaceUI(ConstGUI.gameoverMissions);
                                break;
                            default:
                                GUIManager.instance.ReplaceUI(ConstGUI.gameoverEndless);
                                break;
                        }
                    }
                }
                else
                {
                    switch (gameType)
                    {
                        case GameMode.Endless:
                            GUIManager.instance.ReplaceUI(ConstGUI.gameoverEndless);
                            break;
                        case GameMode.Mission:
                            GUIManager.instance.ReplaceUI(ConstGUI.gameoverMissions);
                            break;
                        default:
                            GUIManager.instance.ReplaceUI(ConstGUI.gameoverEndless);
                            break;
                    }
                }
            }
        }

        protected virtual void OnLevelCompleted(Level level)
        {
            // Stops the countdown so it cannot call ShowGUI after the result screen has been
            // requested.
            StopAllCoroutines();

            SoundManager.Instance.PlayOneShot(m_missionCompletedAudio);

            // The value passed is twice m_delayShowGameOver, which is 1.0 with the default 0.5.
            // The callback runs the rating check for "GameOver".
            GUIManager.instance.ReplaceUI(ConstGUI.gameoverMissions, false, m_delayShowGameOver * 2, null, () =>
            {
                GUIRate.CheckShowRate("GameOver");
            });
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Only the pause transition is handled. Resuming does nothing here, so time stays at 0
            // until something else changes it.
            if (pauseStatus)
            {
                m_isPauseApplication = true;
                Time.timeScale = 0;
                Messenger.Broadcast((uint)BusEvent.GameStateEvents.GamePaused);
                // Modes other than Endless and Mission get the broadcast and the frozen time but
                // no pause screen.
                switch (Configuration.currentGameMode)
                {
                    case GameMode.Endless:
                        GUIManager.instance.ChangeUI(ConstGUI.pauseEndless);
                        break;
                    case GameMode.Mission:
                        GUIManager.instance.ChangeUI(ConstGUI.pauseMissions);
                        break;
                }
            }
        }
    }
}
