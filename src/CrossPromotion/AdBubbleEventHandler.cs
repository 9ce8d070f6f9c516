using UnityEngine;
using UnityEngine.EventSystems;
using AlbeTix.CrossPromotion;

namespace CrossPromotion
{
	/// <summary>
	/// Clicks on a bubble. The first click opens it (it joins the controller's active bubbles, so
	/// the background dims, and the next ad is asked for after a delay); a click on an open bubble
	/// opens its store page and reports the click.
	/// </summary>
	public class AdBubbleEventHandler : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		private float m_nextAdDelay = 1f;

		private bool m_opened;

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClick();
		}

		public void OnClick()
		{
			CrossPromotionController controller = GetComponentInParent<CrossPromotionController>();
			BubbleController bubble = GetComponent<BubbleController>();

			if(!m_opened)
			{
				m_opened = true;
				controller.activeBubbles.Add(bubble);
				controller.activeBubbleCount++;
				GetComponent<Animator>().SetInteger("state", 1);
				controller.GetNextAd(m_nextAdDelay);
			}
			else
			{
				Application.OpenURL(bubble.url);
				controller.SendBubbleClicked(bubble);
			}
		}
	}
}
