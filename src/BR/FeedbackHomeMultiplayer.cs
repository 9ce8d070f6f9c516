/*
 * Decides which home-screen hint animations to show from designer-set conditions. Each
 * PhaseConditions entry pairs a Feedback kind with objects to activate, an Animation and a list of
 * Conditions that must all pass. Start reads the completed multiplayer match count once and
 * evaluates every entry, while later calls to PrepareAnimationsFeedback with a specific kind
 * re-check only that kind. EndFeedback hides an entry and writes the "<kind>FeedbackPressed" key
 * that the Pressed condition reads, so entries with a Pressed condition stay hidden once ended.
 */
namespace BR
{
	using System.Collections.Generic;
	using UnityEngine;
	using BR.Store;
	using BR.UI.Multiplayer;


	public class FeedbackHomeMultiplayer : global::UI.GUIBase
	{
		[HeaderAttribute("Conditions Feedback")]
		[SerializeField]
		public PhaseConditions[] m_PhaseCondition;
		[SerializeField]
		public Color m_outOfBoxesColor;

		List<GameObject> m_animObj;
		Animation m_anims;
		/// <summary>
		/// Read once in Start; every later evaluation uses this cached count.
		/// </summary>
		int m_multiplayerPartiesPlayed;

		[System.Serializable]
		public class PhaseConditions
		{
			public Feedback m_feedback;
			public GameObject[] m_animationObj;
			public Animation m_animation;

			public Conditions[] m_conditions;
			bool m_pressed;
			public bool pressed{ get { return m_pressed; } set { m_pressed = value; } }
		}

		[System.Serializable]
		public class Conditions
		{
			public Condition m_compareMethod;
			public int m_value;	
		}

		public enum Condition
		{
			//INTEGER CONDITIONS
			Equal = 0,
			Upper,
			Lower,
			Pressed,
			Pickups,
			//NONE
			None
		};

		public enum Feedback
		{
			QuickMatch = 0,
			UserName,
			PickupSlots,
			PickUpBoxes,
			None
		}


		void Start()
		{
			m_animObj = new List<GameObject>();
			m_multiplayerPartiesPlayed = FilePlayerPrefs.GetInt ("number_match_multiplayer_completed", 0);
			PrepareAnimationsFeedback();
		}

		/// <summary>
		/// Conditions are ANDed and evaluation stops at the first failure. An entry with no
		/// conditions, or only None ones (which have no case in the switch), is shown. Example:
		/// with 3 matches played, Lower 5 and Upper 1 both pass, so the entry's objects and
		/// animation are enabled.
		/// </summary>
		public void PrepareAnimationsFeedback(Feedback type = Feedback.None)
		{
			for (int i = 0; i < m_PhaseCondition.Length; i++)
			{
				if (type != Feedback.None &&  m_PhaseCondition [i].m_feedback != type) 
				{
					continue;
				}
				Conditions[] cond = m_PhaseCondition [i].m_conditions;
				bool canFeedback = true;

				for (int j = 0; j < cond.Length && canFeedback; j++)
				{
					switch (cond [j].m_compareMethod)
					{
						
						case Condition.Equal:
							canFeedback = (this.m_multiplayerPartiesPlayed == cond [j].m_value);
							break;
						
						case Condition.Lower:
							canFeedback = this.m_multiplayerPartiesPlayed < cond [j].m_value;
							break;

						case Condition.Upper:
							canFeedback = this.m_multiplayerPartiesPlayed > cond [j].m_value;
							break;

						case Condition.Pressed: 
							// The key is built from the enum name, for example
							// "UserNameFeedbackPressed", which is the same key EndFeedback sets to
							// 1.
							canFeedback = FilePlayerPrefs.GetInt (m_PhaseCondition [i].m_feedback + "FeedbackPressed", 0) == 0;
							break;	
						           
						case Condition.Pickups:
							// Passes while PickupsTotalStock is below 3 and tints the image white.
							// Otherwise it passes only if pickup boxes are in stock, tinted
							// m_outOfBoxesColor, and is reset to white when it fails.
							canFeedback = this.gameObject.GetComponent<UI.Multiplayer.GUIMultiplayerHome>().PickupsTotalStock() < 3;
							if (canFeedback) {
								m_PhaseCondition[i].m_animation.gameObject.GetComponent<UnityEngine.UI.Image>().color = UnityEngine.Color.white;
							} else {
								canFeedback =  (int)BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).stock > 0;
								m_PhaseCondition[i].m_animation.gameObject.GetComponent<UnityEngine.UI.Image>().color = canFeedback? m_outOfBoxesColor : UnityEngine.Color.white;
							}
							break;
						
					}
				}
				if (canFeedback)
				{
					foreach (GameObject obj in m_PhaseCondition[i].m_animationObj) {
						obj.SetActive (true);
					}			
					m_PhaseCondition [i].m_animation.enabled = true;
				} 
				else if (type != Feedback.None)
				{
					// A targeted refresh whose conditions fail ends that kind, which also records
					// it as pressed.
					EndFeedback (type);
				}
			}
		}


		public void EndFeedback(Feedback type)
		{
			bool found = false;
			// Scans from the last entry and stops at the first match, so only one entry of the
			// given kind is hidden.
			for (int i = m_PhaseCondition.Length - 1; i >= 0 && !found; i--)
			{
				if (m_PhaseCondition [i].m_feedback == type)
				{
					for (int j = 0; j < m_PhaseCondition [i].m_animationObj.Length; j++) {
						m_PhaseCondition[i].m_animationObj[j].SetActive (false);
					}
					m_PhaseCondition [i].m_animation.enabled = false;
					FilePlayerPrefs.SetInt (type + "FeedbackPressed", 1);
					found = true;
				}
			}
		}
	}
}
