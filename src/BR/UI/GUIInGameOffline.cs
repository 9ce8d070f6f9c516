/*
 * Shared HUD logic for the offline game modes: the start boost button, pausing and the loss flag.
 * Start hides the boost button when the player has no start boosts, has run past
 * m_startBoostMaxDistance, or has not finished the basic tutorial. In the tutorial case, the
 * subclass tutorial starts instead. Distance updates drain the button's counter image until the
 * limit is passed. A loss event marks the HUD as lost, so leaving the app no longer pauses the
 * game.
 */
using BR.Store;
using UnityEngine;
using UI;
using UnityEngine.UI;


namespace BR.UI
{
    public abstract class GUIInGameOffline : GUIInGame
    {
        [Header("Boost settings")]
        [SerializeField]
        private float m_startBoostMaxDistance = 100f;

        [SerializeField]
        protected GameObject m_startBoostButton;

        [SerializeField]
        private GameObject m_PauseButton;

        public GameObject pauseButton
        {
            get
            {
                return m_PauseButton;
            }
        }

        [SerializeField]
        Collectable m_jetpackPrefab;

        [SerializeField]
        private Image m_imageCounter;

        bool m_isLose = false;

        GUILoadingIngame m_loadingIngame;

        protected override void Start()
        {
            base.Start();

            var CharacterInstance = GameRules.current.character;

            if (BusInventory.Instance.GetConsumableProduct(ConsumableType.StartBoost).stock <= 0 || m_startBoostMaxDistance < CharacterInstance.currentDistance)
            {
                m_startBoostButton.SetActive(false);
            }

            if (Configuration.lastCompletedBasicTutorialPhase < TutorialPhase.Completed)
            {
                InitTutotial();
                m_startBoostButton.SetActive(false);
            }
        }

        protected abstract void InitTutotial();

        public virtual void PauseButtonOnClick()
        {
            // Freezes game time before broadcasting GamePaused; subclasses then push their own
            // pause screen.
            Time.timeScale = 0f;
            Messenger.Broadcast(BusEvent.GameStateEvents.GamePaused);
        }

        public void StartBoostButtonOnClick()
        {
            // A jetpack spawns 500 units above the character only when one boost is consumed, but
            // the button hides whether or not the consume succeeded.
            if (BusInventory.Instance.GetConsumableProduct(ConsumableType.StartBoost).Consume(1))
            {
                var jetpack = Instantiate(m_jetpackPrefab);
                jetpack.transform.position = GameRules.current.character.transform.position + Vector3.up * 500;
                Messenger.Broadcast(BusEvent.CollectableEvents.Jetpack, jetpack);
            }

            m_startBoostButton.SetActive(false);
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Pauses automatically when the app goes to the background, unless the pause button is
            // hidden, the game is lost, or a loading screen exists.
            if(m_PauseButton.activeSelf && pauseStatus && !m_isLose && FindObjectOfType<GUILoadingIngame>() == null)
            {
                PauseButtonOnClick();
            }
        }

        public override void OnCancel()
        {
            if (!inputActive)
                return;

            // Each cancel searches for the loading screen again until one is found; after that,
            // the found one is kept.
            if (m_loadingIngame == null)
            {
                m_loadingIngame = FindObjectOfType<GUILoadingIngame>();
            }

            if (m_PauseButton.activeSelf && m_loadingIngame == null)
            {
                base.OnCancel();
                PauseButtonOnClick();
            }
        }

        protected override void StartListeners()
        {
            Messenger.AddListener(BusEvent.GameStateEvents.Lose, OnGameLose);
            Messenger.AddListener<float>(BusEvent.CharacterEvents.DistanceUpdated, OnDistanceUpdated);
        }

        protected override void RemoveListeners()
        {
            Messenger.RemoveListener(BusEvent.GameStateEvents.Lose, OnGameLose);
            Messenger.RemoveListener<float>(BusEvent.CharacterEvents.DistanceUpdated, OnDistanceUpdated);
        }

        protected virtual void OnGameLose()
        {
            m_isLose = true;
        }

        public void OnDistanceUpdated(float dist)
        {
            // Past the limit, the button hides and the listener removes itself, so later distances
            // are ignored. Otherwise the fill falls linearly: with the default limit of 100 and a
            // distance of 25, it is 1 - 25/100 = 0.75.
            if (dist > m_startBoostMaxDistance)
            {
                m_startBoostButton.SetActive(false);
                Messenger.RemoveListener<float>(BusEvent.CharacterEvents.DistanceUpdated, OnDistanceUpdated);
            }
            else
            {
                m_imageCounter.fillAmount = 1 - (dist / m_startBoostMaxDistance);
            }
        }
    }
}
