/*
 * Shows the Game's points count and plays m_anim on each later change. Start shows the starting
 * value without animation, and updates that arrive while inactive only store the number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BusRush.MiniGame.UI
{
	public class CharCounter : MonoBehaviour
	{
		[SerializeField]
		Text m_text;

		[SerializeField]
		Animation m_anim;
		int m_quantity = 0;

		bool m_startAnim = false;

		void Awake()
		{
			Game.OnCharacterUpdated += OnCharUpdated;
		}

		void Start()
		{
			m_quantity = FindObjectOfType<Game>().points;
			OnCharUpdated(m_quantity);
			m_startAnim = true;
		}

		void OnDestroy()
		{
			Game.OnCharacterUpdated -= OnCharUpdated;
		}

		void OnCharUpdated(int quantity)
		{
			m_quantity = quantity;
			if(gameObject.activeInHierarchy)
				m_text.text = quantity.ToString ();

			if(m_anim != null && m_startAnim)
				m_anim.Play ();
		}
	}
}
