/*
 * Shows a power-up's remaining time as whole seconds and animates the element in and out.
 * Activation moves it first among its siblings and plays the show clip only when going from
 * inactive to active. Deactivation plays the hide clip and hides the object afterwards.
 * m_itWasTransition marks a pending transition, so OnEnable can snap the show clip to its end or
 * hide the object again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BR.GUI
{
    /// <summary>
    /// Implementación de la clase generica para mostrar contadores.
    /// </summary>
    public class PowerUpTimerCounter :PowerUpTimer
    { 
        /// <summary>Componente del timer tipo texto.</summary>
        [SerializeField]
        private Text m_textCounter;
        /// <summary>ANimación entrada y salida para cuando aparece el power-up.</summary>
        [SerializeField]
        private Animation m_animation;
        /// <summary>Flag temporal para controlar  la transición de aparecida del power-up.</summary>
        private bool m_itWasTransition;

        protected override void UpdateGUI()
        {
            // Rounds up, so 2.1 seconds left shows "3".
            m_textCounter.text = Mathf.CeilToInt(powerUp.time).ToString();
        }

        void OnEnable()
        {
            if (m_itWasTransition)
            {
                if (m_isActive)
                {
                    m_animation.Play("ShowPowerUp");
                    m_animation["ShowPowerUp"].normalizedTime = 1;
                }
                else if (m_animation.gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
                m_itWasTransition = false;
            }
        }

        protected override void PowerUpActive(CollectableType collectableType, float time)
        {
            if (collectableType == m_collectableType)
            {
                // Enabling here runs OnEnable at once, before the flag below is set, so OnEnable
                // only sees a transition left from an earlier call.
                gameObject.SetActive(true);
                gameObject.transform.SetAsFirstSibling();
                if (m_animation != null && !m_isActive)
                {
                    if (m_animation.isPlaying)
                        m_animation.CrossFade("ShowPowerUp");
                    else
                        m_animation.Play("ShowPowerUp");
                }
                m_isActive = true;
                m_itWasTransition = true;
            }
        }

        protected override void DisablePowerUp()
        {
            if (m_animation != null)
            {
                StartCoroutine(m_animation.Play("HidePowerUp", false, () =>
                {
                    // Hides only if no clip is playing and no activation arrived while the hide
                    // clip ran.
                    if (!m_animation.isPlaying && !m_isActive)
                    {
                        gameObject.SetActive(false);
                        m_itWasTransition = false;
                    }
                }));
                m_itWasTransition = true;
            }
            else
                base.DisablePowerUp();
        }
    }
}
