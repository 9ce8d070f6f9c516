using UnityEngine;

namespace BR.Multiplayer
{
	/// <summary>
	/// Catch-up speed that keeps a race close: a racer behind the leader runs a little faster, the
	/// more the further behind, and the leader a little slower, the more the bigger its lead. The
	/// rules hold one configured copy and copy its settings onto each racer (CopyTo); that copy has
	/// no racer and does nothing. The multiplier moves at a limited rate, so it never jumps.
	/// </summary>
	public class RubberbandingSpeedMultiplier : MonoBehaviour
	{
		[SerializeField] private bool m_botsOnly = true;
		[SerializeField] private float m_maxDistanceGap = 60f;
		[SerializeField] private float m_maxCatchUpMultiplier = 1.15f;
		[SerializeField] private float m_maxLeaderMultiplier = 0.95f;
		[SerializeField] private float m_changePerSecond = 0.1f;

		private BusRushCharacter m_character;
		private float m_multiplier = 1f;

		public void CopyTo(RubberbandingSpeedMultiplier target)
		{
			target.m_botsOnly = m_botsOnly;
			target.m_maxDistanceGap = m_maxDistanceGap;
			target.m_maxCatchUpMultiplier = m_maxCatchUpMultiplier;
			target.m_maxLeaderMultiplier = m_maxLeaderMultiplier;
			target.m_changePerSecond = m_changePerSecond;
		}

		/// <summary>
		/// Joins the speed chain in Start, after the rules have added the DistanceSpeedMultiplier
		/// (which overwrites the speed), so this one scales the speed after it.
		/// </summary>
		private void Start()
		{
			m_character = GetComponent<BusRushCharacter>();
			if (m_character != null)
			{
				m_character.SpeedGetter += GetSpeedMultiplier;
			}
		}

		private void OnDestroy()
		{
			if (m_character != null)
			{
				m_character.SpeedGetter -= GetSpeedMultiplier;
			}
		}

		private void Update()
		{
			if (m_character == null)
			{
				return;
			}
			m_multiplier = Mathf.MoveTowards(m_multiplier, TargetMultiplier(), m_changePerSecond * Time.deltaTime);
		}

		/// <summary>
		/// Compares this racer with the others still running. Example: 30 behind the leader with a
		/// 60 maximum gap and 1.15 maximum gives 1.075.
		/// </summary>
		private float TargetMultiplier()
		{
			MultiplayerGameRules rules = MultiplayerGameRules.current;
			NetworkPlayerInfo playerInfo;
			if (rules == null || rules.characterToPlayerInfo == null ||
				!rules.characterToPlayerInfo.TryGetValue(m_character, out playerInfo) ||
				playerInfo.status != NetworkPlayerStatus.Playing ||
				(m_botsOnly && !playerInfo.isBot) || m_maxDistanceGap <= 0f)
			{
				return 1f;
			}

			float distance = m_character.currentDistance;
			float gapToLeader = float.MinValue;
			float leadOverNext = float.MaxValue;
			foreach (var entry in rules.characterToPlayerInfo)
			{
				if (entry.Key == m_character || entry.Key == null || entry.Value.status != NetworkPlayerStatus.Playing)
				{
					continue;
				}
				float gap = entry.Key.currentDistance - distance;
				gapToLeader = Mathf.Max(gapToLeader, gap);
				leadOverNext = Mathf.Min(leadOverNext, -gap);
			}

			if (gapToLeader == float.MinValue)
			{
				return 1f;
			}
			if (gapToLeader > 0f)
			{
				return Mathf.Lerp(1f, m_maxCatchUpMultiplier, gapToLeader / m_maxDistanceGap);
			}
			return Mathf.Lerp(1f, m_maxLeaderMultiplier, leadOverNext / m_maxDistanceGap);
		}

		private void GetSpeedMultiplier(ref float speed)
		{
			speed *= m_multiplier;
		}
	}
}
