/*
 * Exposes a read-only power-up type, chosen in the inspector, for other code to query.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour
{
    #region Inspector Variables

    [SerializeField]
    private PowerUpType m_powerUpType;

    #endregion

    #region Properties

    public PowerUpType powerUpType
    {
        get { return m_powerUpType; }
    }

    #endregion

}
