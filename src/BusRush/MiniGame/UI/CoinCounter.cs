/*
 * Shows the Game's coin count and plays m_anim on each later change. Start shows the starting
 * value without animation, and updates that arrive while inactive only store the number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BusRush.MiniGame.UI
{
	public class CoinCounter : MonoBehaviour
	{
		[SerializeField]
		Text m_text;

		[SerializeField]
		Animation m_anim;
		int m_quantity = 0;

		bool m_startAnim = false;

		void Awake()
		{
			Game.OnCoinsUpdated += OnCoinsUpdated;
		}

		void Start()
		{
			m_quantity = FindObjectOfType<Game>().coins;
			OnCoinsUpdated(m_quantity);
			m_startAnim = true;
		}

		void OnDestroy()
		{
			Game.OnCoinsUpdated -= OnCoinsUpdated;
		}

		void OnCoinsUpdated(int quantity)
		{
			m_quantity = quantity;
			if(gameObject.activeInHierarchy)
				m_text.text = quantity.ToString ();

			if(m_anim != null && m_startAnim)
				m_anim.Play ();
		}
	}
}
