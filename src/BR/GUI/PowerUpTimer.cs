/*
 * Drives a HUD element for one timed collectable type. Awake subscribes PowerUpActive to the
 * collectable-timer event and shows the element only if the matching power-up on the current
 * character is already active. While active, Update lets the subclass refresh through UpdateGUI
 * until time runs out. It then calls DisablePowerUp and drops the cached component. The
 * subscription lasts until OnDestroy.
 */
using UnityEngine;

namespace BR.GUI
{
    /// <summary>Clase generica para el control de los power-ups desde el HUD.</summary>
    public abstract class PowerUpTimer :MonoBehaviour
    { 
        /// <summary>TIpo de pocision que asociará este power-up.</summary>
        [SerializeField]
        protected CollectableType m_collectableType;
        /// <summary>Update cuando está activo el power-up.</summary>
        protected bool m_isActive;

        /// <summary>Referencia al power-up asociado.</summary>
        protected IPowerUp _powerUp;

        /// <summary>Función para actualizar los componentes GUI.</summary>
        protected abstract void UpdateGUI();

        #region Properties
        /// <summary>
        /// Lazily caches the character's power-up whose type equals m_collectableType. While no
        /// match exists it stays null and is searched again on each access.
        /// </summary>
        protected IPowerUp powerUp
        {
            get
            {
                if (_powerUp == null)
                {
                    IPowerUp[] powerUps = ((Component)GameRules.current.character).GetComponents<IPowerUp>();
                    // The backward scan has no break, so when several components share the type,
                    // the one at the lowest index is kept.
                    for (int i = powerUps.Length - 1; i >= 0; i--)
                    {
                        if (powerUps[i].powerUpType == m_collectableType)
                            _powerUp = powerUps[i];
                    }
                }
                return _powerUp;
            }
        }
        #endregion
        
        private void Awake()
        {
            Register();
            if (powerUp != null)
            {
                m_isActive = powerUp.isActive;
                gameObject.SetActive(m_isActive);
            }
            else
                gameObject.SetActive(false);
        }

        private void Update()
        {
            if (m_isActive)
            {
                if (powerUp != null && powerUp.time > 0)
                    UpdateGUI();
                else
                {
                    m_isActive = false;
                    DisablePowerUp();
                    // Clearing the cache makes the next access search the character again.
                    _powerUp = null;
                }
            }
        }

        protected virtual void DisablePowerUp()
        {
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            UnRegister();
        }

        /// <summary>
        /// The time argument is ignored, as are events for other types.
        /// </summary>
        protected virtual void PowerUpActive(CollectableType collectableType, float time)
        {
            if (collectableType == m_collectableType)
            {
                m_isActive = true;
                gameObject.SetActive(m_isActive);
            }
        }

        void Register()
        {
            Messenger.AddListener<CollectableType, float>((uint)BusEvent.CollectableEvents.CollectableTimerSet, PowerUpActive);
        }

        void UnRegister()
        {
            Messenger.RemoveListener<CollectableType, float>((uint)BusEvent.CollectableEvents.CollectableTimerSet, PowerUpActive);
        }

    }
}
