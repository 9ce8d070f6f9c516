/*
 * Drives the directional-pad tutorial hint. Show turns on the arrow images for the requested
 * directions and enables the Animator; Hide turns all four arrows off and disables it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BusRush.MiniGame
{
	public class DPADTutorialAnimationController : TutorialAnimationController
	{
		[SerializeField]
		private Image m_leftImage;
		[SerializeField]
		private Image m_rightImage;
		[SerializeField]
		private Image m_upImage;
		[SerializeField]
		private Image m_downImage;
		[SerializeField]
		private Animator animator;

		/// <summary>
		/// Each flag controls only its own arrow, so Show(true, false, false, false) shows just the
		/// left arrow.
		/// </summary>
		public override void Show(bool left, bool right, bool up, bool down)
		{
			m_leftImage.gameObject.SetActive(left);
			m_rightImage.gameObject.SetActive(right);
			m_upImage.gameObject.SetActive(up);
			m_downImage.gameObject.SetActive(down);
			animator.enabled = true;
		}

		public override void Hide()
		{
			m_leftImage.gameObject.SetActive(false);
			m_rightImage.gameObject.SetActive(false);
			m_upImage.gameObject.SetActive(false);
			m_downImage.gameObject.SetActive(false);
			animator.enabled = false;
		}
	}
}
