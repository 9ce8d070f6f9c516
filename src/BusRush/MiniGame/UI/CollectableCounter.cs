/*
 * Shows how many of one collectable type have been grabbed, and plays m_anim on each later change.
 * Updates for other types are ignored. Start reads the matching entry of Game.collectableGrabbed
 * and shows it without animation, and updates that arrive while inactive only store the number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BusRush.MiniGame.UI
{
	public class CollectableCounter : MonoBehaviour
	{
		[SerializeField]
		Text m_text;

		[SerializeField]
		CollectableType m_collectableType;

		[SerializeField]
		Animation m_anim;
		int m_quantity = 0;

		bool m_startAnim = false;

		void Awake()
		{
			Game.OnCollectableUpdated += OnCollectableUpdated;
		}

		void Start()
		{
			m_quantity = FindObjectOfType<Game>().collectableGrabbed.Find(x => x.collectableType == m_collectableType).quantity;
			OnCollectableUpdated(m_collectableType, m_quantity);
			m_startAnim = true;
		}

		void OnDestroy()
		{
			Game.OnCollectableUpdated -= OnCollectableUpdated;
		}

		void OnCollectableUpdated(CollectableType collectableType, int quantity)
		{
			if (m_collectableType != collectableType)
				return;

			m_quantity = quantity;
			if(gameObject.activeInHierarchy)
				m_text.text = quantity.ToString ();

			if(m_anim != null && m_startAnim)
				m_anim.Play ();
		}
	}
}
