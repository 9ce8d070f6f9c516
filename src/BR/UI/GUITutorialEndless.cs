/*
 * Drives the endless-mode tutorial overlay. Phase-start messages from the Messenger bus show the
 * matching tutorial panel. Completing the Board phase shows the following panel, logs the Firebase
 * tutorial-complete event and starts a countdown, after which the overlay destroys its own
 * GameObject. The listeners added in Start are removed in OnDestroy.
 */
using UnityEngine;

namespace BR.UI
{
    public class GUITutorialEndless : GUITutorialBase
    {
        /// <summary>
        /// Seconds the last panel stays up once the tutorial is finished; Update decrements this
        /// field in place, so the serialized value is used up rather than copied.
        /// </summary>
        [SerializeField] private float m_timeWaitToClose;

        private bool m_isFinishTutorial;

        protected override void Start()
        {
            base.Start();
            Messenger.AddListener<TutorialPhase>((uint)BusEvent.TutorialEvents.BasicPhaseStarted, OnParseStarted);
            Messenger.AddListener<TutorialPhase>((uint)BusEvent.TutorialEvents.BasicPhaseCompleted, OnPhaseCompleted);
            AnalyticsEventSender.Instance.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialBegin);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener<TutorialPhase>((uint)BusEvent.TutorialEvents.BasicPhaseStarted, OnParseStarted);
            Messenger.RemoveListener<TutorialPhase>((uint)BusEvent.TutorialEvents.BasicPhaseCompleted, OnPhaseCompleted);
        }

        void Update()
        {
            if (m_isFinishTutorial)
            {
                m_timeWaitToClose -= Time.deltaTime;

                if (m_timeWaitToClose < 0f)
                {
                    Destroy(gameObject);
                }
            }
        }

        private void OnParseStarted(TutorialPhase tutorialPhase)
        {
            // Only phases whose numeric value is below 5 get a panel when they start.
            if ((int)tutorialPhase < 5)
            {
                ShowTutorialPhase((int)tutorialPhase);
            }
        }

        private void OnPhaseCompleted(TutorialPhase tutorialPhase)
        {
            if (tutorialPhase == TutorialPhase.Board)
            {
                m_isFinishTutorial = true;
                ShowTutorialPhase((int)tutorialPhase + 1);
                AnalyticsEventSender.Instance.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialComplete);
            }
        }
    }
}
