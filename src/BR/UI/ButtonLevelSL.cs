/*
 * Drives one level-select button: it loads a Level lazily from m_idLevel and turns its progress
 * into lock, unlocked or star graphics. Start picks one of three presentations: the level named by
 * the GUILevelUnlock preference and already completed is handed to GUILevelsMenu; an unlocked
 * level with no progress may show a push or Facebook popup; other completed levels show their
 * stars. Clicks open the level-select popup for an unlocked level or play the padlock press
 * animation for a locked one.
 */
using UnityEngine;

using BR.Facebook;
using BR.UI;
using Facebook=BR.Facebook;
using UnityEngine.UI;
using UnityEngine.Events;
using UI;

namespace BR.UI
{
    public class ButtonLevelSL : MonoBehaviour, IButtonSelectLevel
    {
        [Header("Settings Level")]
        [SerializeField]
        private string m_idLevel;

        [Header("Settings Button")]
        [SerializeField]
        private StarsController m_starsController;
        [SerializeField]
        private GameObject m_goBgStars;
        [SerializeField]
        private GameObject m_goLock;
        [SerializeField]
        private Animation m_animationIconLock;
        [SerializeField]
        private Sprite m_spriteComplete;
        [SerializeField]
        private Image m_image;


        [SerializeField]
        private GameObject lvlNumber;
        [SerializeField]
        private GameObject lvlPanel;

        private Level m_level;
        public string idLevel {
            get {
                return m_idLevel;
            }
            set {
                m_idLevel = value;
            }
        }
        /// <summary>
        /// Backslashes in the id become forward slashes before loading, so "world1\\lvl3" loads as
        /// "world1/lvl3".
        /// </summary>
        public Level level
        {
            get
            {
                if (m_level == null)
                {
                    m_level = Level.Load(m_idLevel.Replace("\\", "/"));
                }

                return m_level;
            }
        }

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);

            var idLevelTemp = FilePlayerPrefs.GetString("GUILevelUnlock", string.Empty);

            // Compares the stored id with this level's id, so only the one matching button is
            // reported to the parent menu with SetButtonLevelFinished.
            if (idLevelTemp == level.levelId && level.unlocked && level.maxProgress >= 1)
            {
                LevelUnlockUpdateGraphicButton();
                GetComponentInParent<GUILevelsMenu>().SetButtonLevelFinished(this);
            }
            else if (level.unlocked && level.maxProgress < 1)
            {
                LevelUnlockUpdateGraphicButton();
                // A push takes precedence, and the Facebook popup with index 0 opens only when no
                // push is due and IsFacebookPopUpAvailable(6) allows it.
                if (PushManager.Instance.IsTimeToPush())
                {
                    PushManager.Instance.ShowPush();
                }
                else if (BusFacebookManager.IsFacebookPopUpAvailable(6))
                {
                    GUIManager.instance.ShowPopup(ConstGUI.facebook,
                        "index", 0);
                }
            }
            else if (level.unlocked && level.maxProgress >= 1)
            {
                DisableIconLock();
                ActiveBgStars();
                m_starsController.SetStars(GetNumberStar(level.maxProgress));
            }
        }

        public void Init()
        {
            DisableIconLock();

            if (level.maxProgress >= 1)
            {
                ActiveBgStars();
                m_starsController.SetStars(GetNumberStar(level.maxProgress));
            }

        }

        /// <summary>
        /// Shows the star background, while LevelUnlockUpdateGraphicButton hides it; both hide the
        /// lock and show the level number.
        /// </summary>
        public void DisableIconLock()
        {
            m_goLock.SetActive(false);
            m_goBgStars.SetActive(true);
            enableLevelNumber();
        }

        public void LevelUnlockUpdateGraphicButton()
        {
            m_goLock.SetActive(false);
            m_goBgStars.SetActive(false);
            enableLevelNumber();
        }

        /// <summary>
        /// Returns the largest whole number from 1 to 3 that progress reaches: 2.5 gives 2, 0.7
        /// gives 0, and 5 gives 3.
        /// </summary>
        private int GetNumberStar(float progress)
        {
            var result = 0;

            for (int i = 1; i < 4; i++)
            {
                if (progress >= i)
                {
                    result = i;
                }
            }

            return result;
        }

        public void OnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            var inputActive = transform.GetComponentInParent<GUIBase>().inputActive;

            // The locked branch runs regardless of inputActive, so the padlock still reacts while
            // the parent GUI is not taking input.
            if (level.unlocked)
            {
                if (inputActive)
                {
                    Configuration.lastSelectedMissionLevelId = m_idLevel;

                    GUIManager.instance.ShowPopup(ConstGUI.selectLevel);
                }
            }
            else
            {
                // Skips the restart when the press animation is already playing, so repeated taps
                // do not cut it off.
                if (!m_animationIconLock.IsPlaying("AnimationPressPadlockLock"))
                {
                    StartCoroutine(m_animationIconLock.Play("AnimationPressPadlockLock", false, null));
                }
            }
        }

        /// <summary>
        /// Same as OnClick but without the inputActive check, so it opens the popup even while the
        /// parent GUI ignores input.
        /// </summary>
        public void OnForceClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            if (level.unlocked)
            {
                Configuration.lastSelectedMissionLevelId = m_idLevel;

                GUIManager.instance.ShowPopup(ConstGUI.selectLevel);
            }
            else
            {
                if (!m_animationIconLock.IsPlaying("AnimationPressPadlockLock"))
                {
                    StartCoroutine (m_animationIconLock.Play("AnimationPressPadlockLock", false, null));
                }
            }
        }

        public void Unlock()
        {
            level.Unlock();
            enableLevelNumber();
        }

        public int GetSiblingIndex()
        {
            return transform.GetSiblingIndex();
        }

        public Coroutine AnimateComplete()
        {
            return AnimateCompleteLevel();
        }

        public Coroutine AnimateUnlock()
        {
            return StartCoroutine(m_animationIconLock.Play(false, null));
        }

        /// <summary>
        /// Stars are derived from level.maxProgress at call time, so progress should be saved
        /// before this runs.
        /// </summary>
        public Coroutine AnimateCompleteLevel()
        {
            ActiveBgStars();
            return m_starsController.SetStarsAnimated(GetNumberStar(level.maxProgress));
        }

        private void ActiveBgStars()
        {
            m_image.sprite = m_spriteComplete;
            m_goBgStars.SetActive(true);
        }

        public void enableLevelNumber()
        {
            this.lvlNumber.SetActive(true);
            this.lvlPanel.SetActive(true);
        }
    }
}
