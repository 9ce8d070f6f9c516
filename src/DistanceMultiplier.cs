using UnityEngine;

/// <summary>
/// Plain holder for a distance multiplier, set in the inspector.
/// </summary>
public class DistanceMultiplier : MonoBehaviour
{
    #region Private Variables

    [SerializeField]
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
