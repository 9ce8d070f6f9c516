/*
 * A state machine behaviour that, on entering or on exiting its animator state as configured, sets
 * each listed parameter back to the default value stored in the controller.
 */
using UnityEngine;

public class ResetAnimatorParameter : StateMachineBehaviour
{
    private enum AnimationState
    {
        Enter,
        Exit
    };

    [SerializeField]
    private AnimationState m_state;

    /// <summary>
    /// Parameter name hashes, compared against each parameter's nameHash.
    /// </summary>
    [SerializeField]
    private int[] m_parameterHashes;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_state == AnimationState.Enter)
            ResetParameter(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_state == AnimationState.Exit)
            ResetParameter(animator);
    }

    public virtual void ResetParameter(Animator animator)
    {
        // Each parameter is checked against every hash, so three parameters and two hashes make
        // six comparisons.
        for (int i = 0; i < animator.parameterCount; i++)
        {
            var parameter = animator.GetParameter(i);

            for (int j = 0; j < m_parameterHashes.Length; j++)
            {
                if (parameter.nameHash == m_parameterHashes[j])
                {
                    switch (parameter.type)
                    {
                        case AnimatorControllerParameterType.Bool:
                            animator.SetBool(parameter.nameHash, parameter.defaultBool);
                            break;
                        case AnimatorControllerParameterType.Float:
                            animator.SetFloat(parameter.nameHash, parameter.defaultFloat);
                            break;
                        case AnimatorControllerParameterType.Int:
                            animator.SetInteger(parameter.nameHash, parameter.defaultInt);
                            break;
                        // Triggers and any other types are left unchanged.
                        default:
                            break;
                    }
                }
            }
        }
    }
}
