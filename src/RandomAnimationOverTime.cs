/*
 * Replaces the instant pick with a timed one. Entry writes a fixed placeholder value, and while
 * this layer has weight, or is the animator's only layer, frame time accumulates. Each time the
 * total reaches m_switchFrequency, a new random value is chosen.
 */
using UnityEngine;

public class RandomAnimationOverTime : InstantRandomAnimation {
    [SerializeField] private float m_switchFrequency;

    private float m_timer;

    [SerializeField] private int m_unusedParameterValue;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        m_timer = 0;
        SetParameterValue(animator, m_unusedParameterValue);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        var weight = animator.GetLayerWeight(layerIndex);
        // When the weight is 0 on a multi-layer animator, the timer pauses rather than resetting.
        if (animator.GetLayerWeight(layerIndex) > 0f || animator.layerCount == 1) {
            m_timer += Time.deltaTime;
            if (m_timer >= m_switchFrequency) {
                m_timer = 0;
                SwitchToRandomIdle(animator);
            }
        }
    }
}
