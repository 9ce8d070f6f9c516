/*
 * Writes a configured value to one animator parameter at selected points of a state. On entry it
 * looks up the parameter's type by hash, falling back to Int when nothing matches. m_stateBitmask
 * then decides when to write: bit value 1 writes on entry and exit, and bit value 2 writes on
 * every update. Bool, Float and Int parameters get the matching configured field, and Trigger
 * parameters are fired.
 */
using UnityEngine;

public class ParameterValueSetter : StateMachineBehaviour {
    [SerializeField] private int m_parameterHash;
    /// <summary>
    /// For example, 3 writes on entry, on every update and on exit, while 2 writes only during
    /// updates.
    /// </summary>
    [SerializeField] private int m_stateBitmask;

    [SerializeField] private int m_integerValue;
    [SerializeField] private bool m_boolValue;
    [SerializeField] private float m_floatValue;

    private AnimatorControllerParameterType m_parameterType = AnimatorControllerParameterType.Int;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The type is refreshed on every entry, so the update and exit writes use the type found
        // here.
        m_parameterType = GetParameterType(animator, m_parameterHash);

        if ((m_stateBitmask & 1) != 0) {
            SetValue(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if ((m_stateBitmask & 2) != 0) {
            SetValue(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if ((m_stateBitmask & 1) != 0) {
            SetValue(animator);
        }
    }

    private AnimatorControllerParameterType GetParameterType(Animator animator, int hash) {
        AnimatorControllerParameterType type = AnimatorControllerParameterType.Int;
        foreach (AnimatorControllerParameter p in animator.parameters) {
            // The scan does not stop at a match, so if several parameters share the hash, the last
            // one's type wins.
            if (p.nameHash.Equals(hash)) {
                type = p.type;
            }
        }

        return type;
    }

    private void SetValue(Animator animator) {
        switch (m_parameterType) {
            case AnimatorControllerParameterType.Bool: animator.SetBool(m_parameterHash, m_boolValue); break;
            case AnimatorControllerParameterType.Float: animator.SetFloat(m_parameterHash, m_floatValue); break;
            case AnimatorControllerParameterType.Int: animator.SetInteger(m_parameterHash, m_integerValue); break;
            case AnimatorControllerParameterType.Trigger: animator.SetTrigger(m_parameterHash); break;
        }
    }
}
