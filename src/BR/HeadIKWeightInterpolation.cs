using UnityEngine;


namespace BR {
	/// <summary>
	/// Blends head look weight on state enter and blocks other blends until the state exits.
	/// </summary>
	public class HeadIKWeightInterpolation : StateMachineBehaviour {
		[SerializeField]
		private float m_interpolationDuration;
		[SerializeField]
		private float m_targetWeight;

		private CharacterIKHeadLook m_ik;

		override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
			m_ik = animator.GetComponent<CharacterIKHeadLook>();
			if (m_ik != null) {
				m_ik.LerpWeight(m_targetWeight, m_interpolationDuration);
				// Set after starting the blend so this state's own blend is not blocked.
				m_ik.lockNewIntepolation = true;
			}
		}

		override public void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

		}

		override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
			if (m_ik != null) {
				m_ik.lockNewIntepolation = false;
			}
		}
	}
}
