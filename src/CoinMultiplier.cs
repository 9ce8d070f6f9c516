/*
 * Holds a coin multiplier value, 2 by default, which can be set in the inspector or by code.
 */
using UnityEngine;

public class CoinMultiplier : MonoBehaviour
{
    #region Inspector Variables

    [SerializeField]
    float m_multiplierValue = 2f;

    #endregion

    #region Properties

    public float multiplierValue
    {
        get { return m_multiplierValue; }
        set { m_multiplierValue = value; }
    }

    #endregion
}
