/*
 * Tutorial popup that stops time while enabled. When disabled, it restores the timeScale saved on
 * enable and broadcasts BasicPhaseCompleted with its configured phase.
 */
using UnityEngine;

namespace BR.UI
{
	public class GUITutorialBalance : global::UI.GUIBase
	{
		[SerializeField]
		TutorialPhase m_tutorialPhase;
		
		float m_originalTimeScale = 1f;
		
		public override void OnCancel()
		{
			Resume();
		}
		
		public void OnEnable()
		{
			m_originalTimeScale = Time.timeScale;
			Time.timeScale = 0f;
		}
		
		public void OnDisable()
		{
			Time.timeScale = m_originalTimeScale;
		
			Messenger.Broadcast<TutorialPhase>((uint)BusEvent.TutorialEvents.BasicPhaseCompleted, m_tutorialPhase);
		}
		
		public void Resume()
		{
		}
	}
}
