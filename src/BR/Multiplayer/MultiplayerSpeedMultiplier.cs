using PrinoNex.UNet;
using UnityEngine;

namespace BR.Multiplayer
{
	/// <summary>
	/// A timed speed effect on a racer (crash penalty, stun, boost, the stop after the finish line).
	/// The multiplier goes from a start value to a target value over a duration and then stays at
	/// the target, or switches itself off when selfDisable is set. A racer can carry several; each
	/// is found by its shared id. Effects are applied on every side by the rules, so nothing is sent.
	/// </summary>
	public class MultiplayerSpeedMultiplier : NetworkEntityComponent
	{
		private BusRushCharacter m_character;

		private float m_startMultiplier = 1f;
		private float m_targetMultiplier = 1f;
		private float m_duration;
		private float m_elapsedTime;
		private bool m_selfDisable;
		private bool m_active;

		/// <summary>
		/// The multiplier on the racer's GameObject with this shared id, or null.
		/// </summary>
		public static MultiplayerSpeedMultiplier FindSpeedMultiplier(GameObject go, string sharedId)
		{
			foreach (MultiplayerSpeedMultiplier speedMultiplier in go.GetComponents<MultiplayerSpeedMultiplier>())
			{
				if (speedMultiplier.sharedMessageId == sharedId)
				{
					return speedMultiplier;
				}
			}
			return null;
		}

		/// <summary>
		/// Starts (or restarts) the effect. elapsedTime is how long the effect has already run on the
		/// side that started it, so a late message resumes it part way through.
		/// </summary>
		public void Initialize(float startMultiplier, float targetMultiplier, float time, string clientId, string sharedId, bool selfDisable, float elapsedTime = 0f)
		{
			this.clientId = clientId;
			this.sharedMessageId = sharedId;

			m_startMultiplier = startMultiplier;
			m_targetMultiplier = targetMultiplier;
			m_duration = Mathf.Max(0f, time);
			m_elapsedTime = Mathf.Max(0f, elapsedTime);
			m_selfDisable = selfDisable;

			if (m_character == null)
			{
				m_character = GetComponent<BusRushCharacter>();
			}

			// DistanceSpeedMultiplier overwrites the speed, so this one is moved to the end of the
			// chain each time it starts, to scale the speed after it.
			m_character.SpeedGetter -= GetSpeedMultiplier;
			m_character.SpeedGetter += GetSpeedMultiplier;
			m_active = true;

			if (m_selfDisable && m_elapsedTime >= m_duration)
			{
				Disable();
			}
		}

		/// <summary>
		/// Ends the effect at once; the racer's speed is no longer scaled by it.
		/// </summary>
		public void Disable()
		{
			if (m_character != null)
			{
				m_character.SpeedGetter -= GetSpeedMultiplier;
			}
			m_active = false;
		}

		private float currentMultiplier
		{
			get
			{
				if (m_duration <= 0f)
				{
					return m_targetMultiplier;
				}
				return Mathf.Lerp(m_startMultiplier, m_targetMultiplier, m_elapsedTime / m_duration);
			}
		}

		private void Update()
		{
			if (!m_active)
			{
				return;
			}

			m_elapsedTime += Time.deltaTime;
			if (m_selfDisable && m_elapsedTime >= m_duration)
			{
				Disable();
			}
		}

		private void GetSpeedMultiplier(ref float speed)
		{
			speed *= currentMultiplier;
		}

		private void OnDestroy()
		{
			Disable();
		}
	}
}
