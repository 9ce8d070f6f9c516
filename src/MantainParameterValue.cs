/*
 * Holds one animator parameter fixed while a state plays. On entry it finds the parameter by hash
 * and records its current bool, float or int value as a boxed object. It then writes that value
 * back on every update and once more on exit, so changes made by other code during the state do
 * not stick. Parameters of other types leave the stored value unchanged, and the writes are
 * skipped while it is null.
 */
using UnityEngine;

public class MantainParameterValue : StateMachineBehaviour {
    [SerializeField] private int m_parameterHash;

    private AnimatorControllerParameter m_parameter;
    /// <summary>
    /// Boxed copy whose runtime type matches m_parameter.type, so the unboxing casts below succeed.
    /// It is only replaced when a Bool, Float or Int parameter is read.
    /// </summary>
    private object m_value;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Linear scan of the animator's parameters; it stops at the first name-hash match.
        foreach (AnimatorControllerParameter p in animator.parameters) {
            if (p.nameHash.Equals(m_parameterHash)) {
                m_parameter = p;
                break;
            }
        }

        if (m_parameter != null) {
            switch (m_parameter.type) {
                case AnimatorControllerParameterType.Bool:      m_value = animator.GetBool(m_parameterHash); break;
                case AnimatorControllerParameterType.Float:     m_value = animator.GetFloat(m_parameterHash); break;
                case AnimatorControllerParameterType.Int:       m_value = animator.GetInteger(m_parameterHash); break;
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (m_value != null) {
            switch (m_parameter.type) {
                case AnimatorControllerParameterType.Bool:      animator.SetBool(m_parameterHash, (bool)m_value); break;
                case AnimatorControllerParameterType.Float:     animator.SetFloat(m_parameterHash, (float)m_value); break;
                case AnimatorControllerParameterType.Int:       animator.SetInteger(m_parameterHash, (int)m_value); break;
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Writing once more on exit means a change made in the state's final frame is also undone.
        if (m_value != null) {
            switch (m_parameter.type) {
                case AnimatorControllerParameterType.Bool:      animator.SetBool(m_parameterHash, (bool)m_value); break;
                case AnimatorControllerParameterType.Float:     animator.SetFloat(m_parameterHash, (float)m_value); break;
                case AnimatorControllerParameterType.Int:       animator.SetInteger(m_parameterHash, (int)m_value); break;
            }
        }
    }
}
