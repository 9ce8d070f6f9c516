/*
 * Writes a random integer to an animator int parameter each time its state is entered. It makes up
 * to four draws to avoid repeating the previous pick, so a repeat can still happen, and it always
 * happens when the range holds a single value.
 */
using UnityEngine;

public class InstantRandomAnimation : StateMachineBehaviour {
    [SerializeField] private int m_fromRandomValue;
    [SerializeField] private int m_toRandomValue;
    [SerializeField] private int m_parameterHash;

    /// <summary>
    /// Starts at 0, so even the first pick tries to avoid 0.
    /// </summary>
    private int m_lastRandom;

    public int fromRandomValue { get { return m_fromRandomValue; } set { m_fromRandomValue = value; } }
    public int toRandomValue { get { return m_toRandomValue; } set { m_toRandomValue = value; } }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        SwitchToRandomIdle(animator);
    }

    public void SwitchToRandomIdle(Animator animator) {
        int randomValue = 0;

        // Random idle
        int c = 0;
        do {
            // The integer overload excludes the upper bound: from 0 to 3 yields 0, 1 or 2, and
            // equal bounds yield that bound.
            randomValue = Random.Range(m_fromRandomValue, m_toRandomValue);
            ++c;
        }
        while (randomValue == m_lastRandom && c < 4);

        m_lastRandom = randomValue;
        
        SetParameterValue(animator, randomValue);
    }

    public void SetParameterValue(Animator animator, int value) {
        animator.SetInteger(m_parameterHash, value);
    }
}
