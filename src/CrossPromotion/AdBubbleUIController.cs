using UnityEngine;
using AlbeTix.CrossPromotion;

namespace CrossPromotion
{
	/// <summary>
	/// The controls shown over the bubbles while bubble mode is on (the manager's isInBubbleMode);
	/// its close button leaves bubble mode.
	/// </summary>
	public class AdBubbleUIController : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_content;

		private bool m_initialized;

		public void Init()
		{
			m_initialized = true;
			m_content.SetActive(false);
		}

		void Update()
		{
			if(!m_initialized)
				return;

			bool inBubbleMode = CrossPromotionManager.GetInstance().isInBubbleMode;
			if(m_content.activeSelf != inBubbleMode)
				m_content.SetActive(inBubbleMode);
		}

		public void OnCloseClick()
		{
			CrossPromotionManager.GetInstance().ExitBubbleMode();
		}
	}
}
