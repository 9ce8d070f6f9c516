/*
 * Shows the skate park tutorial phase by phase as the Messenger bus reports them, and removes
 * itself a set time after the Completed phase. The listeners are added in Start and removed in
 * OnDestroy with the same handlers, so a destroyed panel stops receiving phase events. Update runs
 * the closing countdown once the Completed phase has been shown.
 */
using TMPro;
using UnityEngine;


namespace BR.UI
{
    public class GUITutorialSkatePark : GUITutorialBase
    {
        /// <summary>
        /// Counted down in place by Update, so the serialized value is used up and not restored.
        /// </summary>
        [SerializeField]
        private float m_timeWaitToClose;

        private bool m_isFinishTutorial;

        protected override void Start()
        {
            base.Start();

            Messenger.AddListener<SkateParkTutorialPhase>((uint)BusEvent.TutorialEvents.SkateParkPhaseStarted, OnParseStarted);
            Messenger.AddListener<SkateParkTutorialPhase>((uint)BusEvent.TutorialEvents.SkateParkPhaseCompleted, OnPhaseCompleted);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger.RemoveListener<SkateParkTutorialPhase>((uint)BusEvent.TutorialEvents.SkateParkPhaseStarted, OnParseStarted);
            Messenger.RemoveListener<SkateParkTutorialPhase>((uint)BusEvent.TutorialEvents.SkateParkPhaseCompleted, OnPhaseCompleted);
        }

        private void Update()
        {
            if (m_isFinishTutorial)
            {
                m_timeWaitToClose -= Time.deltaTime;

                // With a wait of 2 the object is destroyed on the first frame after more than 2
                // seconds have passed since Completed was received.
                if (m_timeWaitToClose < 0)
                {
                    Destroy(this.gameObject);
                }
            }
        }

        private void OnParseStarted(SkateParkTutorialPhase tutorialPhase)
        {
            // The phase's enum value is used as the index for ShowTutorialPhase, so the enum order
            // must match the phases set up in the base tutorial.
            ShowTutorialPhase((int)tutorialPhase);

            if (tutorialPhase == SkateParkTutorialPhase.Completed)
            {
                m_isFinishTutorial = true;
            }
        }

        private void OnPhaseCompleted(SkateParkTutorialPhase tutorialPhase)
        {

        }
    }
}
