/*
 * Mission-mode HUD that shows level progress on a slider and now and then flashes the mission
 * objective. Start fills the slider and may show the objective at once. It also subscribes to
 * progress, completion, tutorial, game state and bonus events, and OnDestroy removes the same set.
 * A static timer is advanced each frame by the WaitShowObjetive coroutine, which Focus and the end
 * of the movement tutorial start; game over, abort and level completion reset it to -1. Completing
 * the level opens the mission game-over screen, and a loss opens the revive screen.
 */
using BR.Store;
using Language;
using System;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUIInGameMissions : GUIInGameOffline
    {
        [SerializeField]
        private float m_delayShowGameOver = 0.5f;

        /// <summary>
        /// Seconds since the objective was last shown; -1 marks a timer that has not started. Being
        /// static, it is shared by every instance of this class, and Awake puts it back to -1 for
        /// each new HUD.
        /// </summary>
        static float s_timerShowObjective = -1;

        [SerializeField]
        private SliderController m_slidercontroller;

        [SerializeField]
        private AudioClip m_missionCompletedAudio;

        [SerializeField]
        private Animation m_objectiveDescriptionAnimation;

        /// <summary>
        /// Copied from the current level in Start; WaitShowObjetive shows the objective again once
        /// the timer passes this value.
        /// </summary>
        private float m_timeToShowObjective;

        private bool m_isShowObjective;

        private bool m_levelComplete;

        /// <summary>
        /// True from the start of the hide animation until its callback runs; LostFocus uses it to
        /// deactivate the panel at once.
        /// </summary>
        private bool m_playingObjetiveHideAnimation;

        private Coroutine m_timerShowObjectiveRoutine;

        protected override void Awake()
        {
            base.Awake();
            s_timerShowObjective = -1;
        }

        protected override void Start()
        {
            base.Start();
            Level currentLevel = MissionGameRules.current.currentLevel;
            // The slider is animated only when there is progress to show; a level at 0 leaves it
            // untouched.
            if (currentLevel.progress > 0f)
            {
                m_slidercontroller.SetValueAnimated(currentLevel.progress);
            }
            m_timeToShowObjective = currentLevel.timeToShowObjective;

            // The timer starts at 0 only once the movement tutorial is done, and the objective
            // shows right away only if currentDistance is below 25.
            if (Mathf.Approximately(s_timerShowObjective, -1f))
            {
                if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
                {
                    s_timerShowObjective = 0;
                    var CharacterInstance = GameRules.current.character;
                    if (CharacterInstance.currentDistance < 25)
                    {
                        ShowMissionObjective();
                    }
                }
            }

            Messenger.AddListener<Level>(BusEvent.MissionModeEvents.MissionProgressUpdated, OnLevelProgressUpdated);
            Messenger.AddListener<Level>(BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
            Messenger.AddListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseCompleted, OnTutorialPhaseEnd);

            Messenger.AddListener(BusEvent.GameStateEvents.GameAborted, OnGameAbortedAndGameOver);
            Messenger.AddListener(BusEvent.GameStateEvents.GameOver, OnGameAbortedAndGameOver);
            Messenger.AddListener(BusEvent.BonusEvents.PrepareEnter, OnEnterBonus);
            Messenger.AddListener(BusEvent.BonusEvents.PrepareExit, OnExitBonus);

            // The slider is hidden when the offline rules carry bonus rules; OnEnterBonus and
            // OnExitBonus toggle it later.
            m_slidercontroller.gameObject.SetActive(OfflineGameRules.current.bonusRules == null);
        }

        public void OnTutorialPhaseEnd(TutorialPhase phase)
        {
            // The objective first shows when the movement tutorial ends, and the repeating timer
            // starts with it.
            if (phase == TutorialPhase.MovementTutorial)
            {
                ShowMissionObjective();
                StartTimerShowObjetive();
            }
        }

        protected void ShowMissionObjective()
        {
            m_objectiveDescriptionAnimation.gameObject.SetActive(true);
            m_objectiveDescriptionAnimation.Play("IngameMissionObjectiveIn");

            // HideMissionObjective runs 4 seconds of game time later.
            Invoke("HideMissionObjective", 4f);
        }

        public override void LostFocus()
        {
            if (m_playingObjetiveHideAnimation)
            {
                m_objectiveDescriptionAnimation.gameObject.SetActive(false);
            }
        }

        protected void HideMissionObjective()
        {
            m_playingObjetiveHideAnimation = true;
            // The callback passed to the out animation deactivates the panel and clears the flag.
            StartCoroutine(m_objectiveDescriptionAnimation.Play("IngameMissionObjectiveOut", true, () =>
            {
                m_objectiveDescriptionAnimation.gameObject.SetActive(false);
                m_playingObjetiveHideAnimation = false;
            }));
        }

        protected override void InitTutotial()
        {
            GUIManager.instance.InsertIntoUI(ConstGUI.basicTutorialIngame);
        }

        public override void PauseButtonOnClick()
        {
            base.PauseButtonOnClick();
            GUIManager.instance.PushUI(ConstGUI.pauseMissions);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger.RemoveListener<Level>(BusEvent.MissionModeEvents.MissionProgressUpdated, OnLevelProgressUpdated);
            Messenger.RemoveListener<Level>(BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
            Messenger.RemoveListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseCompleted, OnTutorialPhaseEnd);

            Messenger.RemoveListener(BusEvent.GameStateEvents.GameAborted, OnGameAbortedAndGameOver);
            Messenger.RemoveListener(BusEvent.GameStateEvents.GameOver, OnGameAbortedAndGameOver);
            Messenger.RemoveListener(BusEvent.BonusEvents.PrepareEnter, OnEnterBonus);
            Messenger.RemoveListener(BusEvent.BonusEvents.PrepareExit, OnExitBonus);
        }

        protected override void OnGameLose()
        {
            base.OnGameLose();
            inputActive = false;
            // The revive screen gets index 1 here, where the endless HUD passes 0.
            GUIManager.instance.ReplaceUI(ConstGUI.revive, m_delayShowGameOver, new object[] { "index", 1 });
        }

        protected void OnGameAbortedAndGameOver()
        {
            ResetTimer();
        }

        public void OnLevelCompleted(Level level)
        {
            // Setting this flag ends the WaitShowObjetive loop on its next frame, on top of
            // ResetTimer stopping it.
            m_levelComplete = true;
            ResetTimer();

            SoundManager.Instance.PlayOneShot(m_missionCompletedAudio);

            Debug.Log("OnLevelCompleted");
            // The game-over screen opens after twice m_delayShowGameOver (1 second with the
            // default 0.5), and the rate prompt check runs in the callback.
            GUIManager.instance.ReplaceUI(ConstGUI.gameoverMissions, false, m_delayShowGameOver*2,
                null,
                () => {
                    GUIRate.CheckShowRate(GUIRate.Place.GameOver);
                });
        }

        public void OnLevelProgressUpdated(Level level)
        {
            m_slidercontroller.SetValueAnimated(level.progress);

            // Progress resets the timer, so the objective shows again only after
            // m_timeToShowObjective seconds pass without progress.
            s_timerShowObjective = 0;
        }

        public override void Focus()
        {
            base.Focus();

            // Each Focus restarts the timer coroutine, replacing any one already running.
            StartTimerShowObjetive();
        }

        void StartTimerShowObjetive()
        {
            // Before the movement tutorial is done, no timer runs. Otherwise any running routine
            // is stopped first, so only one routine advances the shared timer.
            if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
            {
                if (m_timerShowObjectiveRoutine != null) StopCoroutine(m_timerShowObjectiveRoutine);
                m_timerShowObjectiveRoutine = StartCoroutine(WaitShowObjetive());
            }
        }

        IEnumerator WaitShowObjetive()
        {
            while (true)
            {
                if (m_levelComplete) break;
                // Time.deltaTime is scaled, so the timer stands still while pausing sets timeScale
                // to 0. With m_timeToShowObjective at 10, the objective shows about every 10
                // seconds of play, unless progress or a reset breaks in.
                s_timerShowObjective += Time.deltaTime;
                if (s_timerShowObjective > m_timeToShowObjective)
                {
                    s_timerShowObjective = 0f;
                    ShowMissionObjective();
                }

                yield return null;
            }
        }

        void ResetTimer()
        {
            if (m_timerShowObjectiveRoutine != null) StopCoroutine(m_timerShowObjectiveRoutine);
            m_timerShowObjectiveRoutine = null;
            s_timerShowObjective = -1;
        }

        void OnEnterBonus()
        {
            m_slidercontroller.gameObject.SetActive(false);
        }

        void OnExitBonus()
        {
            m_slidercontroller.gameObject.SetActive(true);
        }
    }
}
