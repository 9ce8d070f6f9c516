/*
 * Star-picking sub-panel of the rating popup. Tapping a star lights that many images and reveals
 * the rate button, and accepting sends the player to another sub-panel chosen by the star count.
 */
using AlbeTix;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUIRateStars : GUIBase
    {
        [SerializeField]
        private Image[] m_buttons;
        [SerializeField]
        private GameObject m_buttonRate;
        private int m_star;
        [Tooltip("Color para darle cuando esta activo")]
        private Color m_normal = new Color(1f, 1f, 1f, 1f);
        [Tooltip("Color para darle cuando esta desactivado")]
        private Color m_colorDisable = new Color(1f, 1f, 1f, 0.01f);

        /// <summary>
        /// Starts with no rating: the rate button is hidden and every star is at near-zero alpha.
        /// </summary>
        void Start()
        {
            m_buttonRate.SetActive(false);
            for (int i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i].color = m_colorDisable;
            }
        }

        /// <summary>
        /// Lights the first quantity images and dims the rest. With 5 images and quantity 3,
        /// indexes 0 to 2 show and 3 to 4 fade. A quantity past the array length lights all of
        /// them.
        /// </summary>
        void SetStar(int quantity)
        {
            for (int i = 0; i < m_buttons.Length; i++)
            {
                if (i < quantity)
                {
                    m_buttons[i].color = m_normal;
                }
                else
                {
                    m_buttons[i].color = m_colorDisable;
                }
            }
        }

        public void AcceptButtonOnClick()
        {
            // The tap is ignored while input is inactive or before any star is picked, since
            // m_star stays 0 until StarButtonOnClick runs.
            if (!inputActive)
                return;
            SoundManager.Instance.PlayButtonGeneric();
            if (m_star != 0)
            {
                // At or above "rate_min_stars" (default 4) the store rating panel opens; lower
                // ratings open the thanks panel. The panels follow ConstGUI.Rate, where 3 is the
                // store rating and 2 the thanks, so RatePanel's names for these two are swapped.
                if (m_star >= BxRemoteConfig.instance.GetIntProperty("rate_min_stars", 4))
                {
                    GetComponentInParent<GUIRate>().ShowSubGui((int)GUIRate.RatePanel.rateThanksFeedback);
                }
                else
                {
                    GetComponentInParent<GUIRate>().ShowSubGui((int)GUIRate.RatePanel.rateGooglePlay);
                }
            }
        }

        public void CloseButtonOnClick()
        {
            GetComponentInParent<GUIRate>().CloseButtonOnClick();
        }

        public void StarButtonOnClick(int star)
        {
            SoundManager.Instance.PlayButtonGeneric();
            // The first tap reveals the rate button; later taps only change the count.
            if (!m_buttonRate.activeSelf) m_buttonRate.SetActive(true);

            m_star = star;
            SetStar(star);
        }

        public override void OnCancel()
        {
            base.OnCancel();
            CloseButtonOnClick();
        }
    }
}
