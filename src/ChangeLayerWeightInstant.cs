/*
 * Sets one named Animator layer to a fixed weight the moment its state is entered or exited, as
 * m_transition chooses. The change can depend on a second layer: if that layer exists and its
 * weight is below m_requiredMinWeight, nothing is changed. A layer name the Animator does not know
 * is skipped.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChangeLayerWeightInstant : StateMachineBehaviour 
{
    public enum TransitionState
    {
        Enter,
        Exit
    }

    [SerializeField] private TransitionState m_transition;
	[SerializeField] private string m_layerId;
	[SerializeField] private float m_weight;

	[SerializeField] private string m_dependLayerId;
	[SerializeField] private float m_requiredMinWeight;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if(m_transition == TransitionState.Enter)
        {
            ApplyLayerWeight(animator);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_transition == TransitionState.Exit)
        {
            ApplyLayerWeight(animator);
        }
    }

    private void ApplyLayerWeight(Animator animator)
    {

        // GetLayerIndex returns -1 for an unknown dependency name, and then the weight check is
        // skipped entirely.
        int layerIndex = animator.GetLayerIndex(m_dependLayerId);
        if (layerIndex != -1)
        {
            if (animator.GetLayerWeight(layerIndex) < m_requiredMinWeight)
            {
                return;
            }
        }

        layerIndex = animator.GetLayerIndex(m_layerId);
        if (layerIndex != -1)
        {
            animator.SetLayerWeight(layerIndex, m_weight);
        }
    }
}
