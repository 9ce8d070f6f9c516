using System.IO;
using PrinoNex.UNet;
using UnityEngine;

namespace BR.Multiplayer
{
	/// <summary>
	/// Bumps between racers, used when the match has player collisions on. It sits on a trigger
	/// under each racer. The side that runs the racer (its client, or the host for a bot) decides
	/// for that racer only and tells the other sides, which play the same reaction on their copy:
	/// a racer that steers into another one side by side is knocked back to the lane it came from,
	/// and a racer that runs into another from behind is slowed for a moment. A racer in a bubble
	/// is not knocked about. The rules destroy this object when the racer finishes.
	/// </summary>
	public class MultiplayerCharacterCollisionHandler : NetworkEntityComponent
	{
		private enum BumpType : byte { Side, Rear }

		[SerializeField] private float m_sideBySideDistance = 1.5f;
		[SerializeField] private float m_rearSpeedMultiplier = 0.6f;
		[SerializeField] private float m_rearPenaltyDuration = 0.75f;
		[SerializeField] private float m_bumpCooldown = 0.5f;

		private BusRushCharacter m_character;
		private float m_lastBumpTime = -1000f;

		private void Start()
		{
			m_character = GetComponentInParent<BusRushCharacter>();
			RegisterToNetwork();
		}

		private void OnDestroy()
		{
			UnregisterToNetwork();
		}

		private void OnTriggerEnter(Collider other)
		{
			MultiplayerCharacterCollisionHandler otherHandler = other.GetComponent<MultiplayerCharacterCollisionHandler>();
			if (otherHandler == null || otherHandler == this || otherHandler.m_character == null || m_character == null)
			{
				return;
			}
			if (!MultiplayerBusRushCharacterSynchronizer.IsControlledHere(network, clientId) ||
				Time.time - m_lastBumpTime < m_bumpCooldown ||
				m_character.GetComponentInChildren<Bubble>() != null)
			{
				return;
			}

			BusRushCharacter otherCharacter = otherHandler.m_character;
			float gap = otherCharacter.currentDistance - m_character.currentDistance;
			BumpType type = BumpType.Rear;
			float side = 0f;
			if (Mathf.Abs(gap) <= m_sideBySideDistance)
			{
				Vector3 right = Vector3.Cross(Vector3.up, PathController.Instance.GetDirection(m_character.currentDistance));
				side = Mathf.Sign(Vector3.Dot(otherCharacter.transform.position - m_character.transform.position, right));
				// Only the racer moving sideways into the other is knocked back; the local
				// velocity's x is the lane-switch speed.
				if (m_character.velocity.x * side <= 0f)
				{
					return;
				}
				type = BumpType.Side;
			}
			else if (gap < 0f)
			{
				return; // the racer in front is left alone
			}

			Bump(type, side);
			SendBump(type, side);
		}

		private void Bump(BumpType type, float side)
		{
			m_lastBumpTime = Time.time;
			if (type == BumpType.Side)
			{
				m_character.Crash(0f, -side);
				m_character.MoveToLastLane();
			}
			else if (MultiplayerGameRules.current != null)
			{
				MultiplayerGameRules.current.ApplySpeedMultiplier(clientId, "mpBump" + clientId, m_rearSpeedMultiplier, 1f, m_rearPenaltyDuration, true);
			}
		}

		private void SendBump(BumpType type, float side)
		{
			if (network == null)
			{
				return;
			}
			MemoryStream ms = new MemoryStream(8);
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write((byte)type);
			writer.Write(side);
			writer.Close();
			network.Send(sharedMessageId, ms.ToArray(), true, clientIdTarget: "broadcast");

			MultiplayerBusRushCharacterSynchronizer synchronizer = m_character.GetComponent<MultiplayerBusRushCharacterSynchronizer>();
			if (synchronizer != null)
			{
				synchronizer.SendPositionInfo(true);
			}
		}

		public override void OnNetworkMessageReceived(string senderClientId, byte[] data)
		{
			if (m_character == null || MultiplayerBusRushCharacterSynchronizer.IsControlledHere(network, clientId))
			{
				return;
			}
			BinaryReader reader = new BinaryReader(new MemoryStream(data));
			BumpType type = (BumpType)reader.ReadByte();
			float side = reader.ReadSingle();
			reader.Close();
			Bump(type, side);
		}
	}
}
