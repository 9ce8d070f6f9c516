using UnityEngine;

/// <summary>
/// Plain holder for a distance multiplier, set from code; it starts at 0.
/// </summary>
public class DistanceMultiplier : MonoBehaviour
{
    #region Private Variables

    float m_multiplierValue;

    #endregion

    #region Properties

    public float multiplierValue
    {
        get { return m_multiplierValue; }
        set { m_multiplierValue = value; }
    }

    #endregion
}
