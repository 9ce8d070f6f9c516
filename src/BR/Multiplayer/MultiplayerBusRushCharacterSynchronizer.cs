using System.IO;
using PrinoNex;
using UnityEngine;

namespace BR.Multiplayer
{
	/// <summary>
	/// Keeps a racer in step on every side. The side that runs the racer (its player's client, or
	/// the host for a bot) sends where it is on the path: distance, target lane, height, whether it
	/// is grounded or crouching. It sends a few times a second and at once when the lane, jump or
	/// crouch changes. The other sides follow it: the lane is taken as it is, a distance error is
	/// closed over a few frames (or at once when the sender asks not to interpolate), and a jump or
	/// crouch seen in the stream is played on the local copy.
	/// </summary>
	public class MultiplayerBusRushCharacterSynchronizer : NetworkTransformSynchronizer
	{
		[SerializeField] private float m_sendInterval = 0.1f;
		[SerializeField] private float m_distanceCorrectionSpeed = 5f;
		[SerializeField] private float m_maxInterpolatedError = 10f;

		private BusRushCharacter m_character;
		private float m_sendTimer;
		private int m_sentSequence;
		private int m_receivedSequence = -1;
		private float m_distanceError;

		private float m_lastSentLane;
		private bool m_lastSentGrounded = true;
		private bool m_lastSentCrouching;

		private bool m_remoteGrounded = true;
		private bool m_remoteCrouching;

		/// <summary>
		/// True on the side that runs this client's racer: the player's own client, or the host
		/// for a bot (bots exist only on the host).
		/// </summary>
		internal static bool IsControlledHere(INetwork network, string clientId)
		{
			if (network == null)
			{
				return true;
			}
			if (network.localClientId == clientId)
			{
				return true;
			}
			if (network.isHost && MultiplayerSessionManager.currentSession != null)
			{
				NetworkPlayerInfo playerInfo = MultiplayerSessionManager.currentSession.GetPlayerInfo(clientId);
				return playerInfo != null && playerInfo.isBot;
			}
			return false;
		}

		protected override void Start()
		{
			m_character = GetComponent<BusRushCharacter>();
			base.Start();
		}

		protected override void Update()
		{
			if (m_character == null || network == null)
			{
				return;
			}

			if (IsControlledHere(network, clientId))
			{
				m_sendTimer += Time.deltaTime;
				if (m_sendTimer >= m_sendInterval || HasStateChanged())
				{
					SendPositionInfo(false);
				}
			}
			else if (m_distanceError != 0f)
			{
				float step = m_distanceError * Mathf.Clamp01(Time.deltaTime * m_distanceCorrectionSpeed);
				m_character.currentDistance += step;
				m_distanceError -= step;
			}
		}

		private bool HasStateChanged()
		{
			return m_character.currentLane != m_lastSentLane ||
				m_character.motor.isGrounded != m_lastSentGrounded ||
				m_character.isCrouching != m_lastSentCrouching;
		}

		/// <summary>
		/// Sends the racer's place on the path now. With interpolate false the other sides put
		/// their copy exactly there instead of easing it over.
		/// </summary>
		public void SendPositionInfo(bool reliable, bool interpolate = true)
		{
			if (m_character == null)
			{
				m_character = GetComponent<BusRushCharacter>();
			}
			if (network == null || m_character == null)
			{
				return;
			}

			m_sendTimer = 0f;
			m_lastSentLane = m_character.currentLane;
			m_lastSentGrounded = m_character.motor.isGrounded;
			m_lastSentCrouching = m_character.isCrouching;

			MemoryStream ms = new MemoryStream(32);
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(++m_sentSequence);
			writer.Write(m_character.currentDistance);
			writer.Write(m_character.currentLane);
			writer.Write(m_character.transform.position.y);
			writer.Write(m_character.velocity.y);
			writer.Write(m_lastSentGrounded);
			writer.Write(m_lastSentCrouching);
			writer.Write(interpolate);
			writer.Close();

			network.Send(sharedMessageId, ms.ToArray(), reliable, clientIdTarget: "broadcast");
		}

		public override void OnNetworkMessageReceived(string senderClientId, byte[] data)
		{
			if (m_character == null || IsControlledHere(network, clientId))
			{
				return;
			}

			BinaryReader reader = new BinaryReader(new MemoryStream(data));
			int sequence = reader.ReadInt32();
			if (sequence <= m_receivedSequence)
			{
				reader.Close();
				return; // older than what was already applied
			}
			m_receivedSequence = sequence;

			float distance = reader.ReadSingle();
			float lane = reader.ReadSingle();
			float height = reader.ReadSingle();
			float verticalSpeed = reader.ReadSingle();
			bool grounded = reader.ReadBoolean();
			bool crouching = reader.ReadBoolean();
			bool interpolate = reader.ReadBoolean();
			reader.Close();

			m_character.currentLane = lane;

			float error = distance - m_character.currentDistance;
			if (!interpolate || Mathf.Abs(error) > m_maxInterpolatedError)
			{
				m_character.currentDistance = distance;
				m_distanceError = 0f;
				Vector3 position = m_character.transform.position;
				m_character.transform.position = new Vector3(position.x, height, position.z);
			}
			else
			{
				m_distanceError = error;
			}

			// The owner left the ground going up: the local copy jumps with the same speed.
			if (m_remoteGrounded && !grounded && verticalSpeed > 0f && m_character.motor.isGrounded)
			{
				m_character.motor.Jump(verticalSpeed);
			}
			if (!m_remoteCrouching && crouching && !m_character.isCrouching)
			{
				m_character.motor.Crouch();
			}
			m_remoteGrounded = grounded;
			m_remoteCrouching = crouching;
		}
	}
}
