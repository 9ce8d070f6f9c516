using System.IO;
using PrinoNex.UNet;
using UnityEngine;

namespace BR.Multiplayer
{
	/// <summary>
	/// Remote logging for multiplayer debugging. The debug menu picks a player and calls
	/// SendStartLogging; that player's game then forwards every line of its log to the one who asked,
	/// where the lines are printed with the player's id in front.
	/// </summary>
	public class MultiplayerDebugListener : NetworkEntityComponent
	{
		private enum DebugMessage : byte { StartLogging, LogLine }

		private const string RemotePrefix = "[remote ";

		private string m_logReceiverId;
		private bool m_forwarding;

		private void Start()
		{
			if (string.IsNullOrEmpty(sharedMessageId))
			{
				sharedMessageId = "MultiplayerDebugListener";
			}
			if (UNetwork.current != null)
			{
				RegisterToNetwork();
			}
		}

		private void OnDestroy()
		{
			Application.logMessageReceived -= OnLogMessageReceived;
			UnregisterToNetwork();
		}

		/// <summary>
		/// Asks the player with this id to send its log here from now on.
		/// </summary>
		public void SendStartLogging(string playerId)
		{
			if (network == null || playerId == network.localClientId)
			{
				return; // the local log is already on this machine
			}

			Send(DebugMessage.StartLogging, playerId, string.Empty);
			Debug.LogFormat("Asked {0} for its log", playerId);
		}

		/// <summary>
		/// The target travels in the message too: the host also sees what it passes on between
		/// players, and acts only on what is meant for it.
		/// </summary>
		private void Send(DebugMessage message, string targetId, string text)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write((byte)message);
			writer.Write(targetId);
			writer.Write(text);
			writer.Close();

			network.Send(sharedMessageId, ms.ToArray(), true, clientIdTarget: targetId);
		}

		public override void OnNetworkMessageReceived(string senderClientId, byte[] data)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(data));
			DebugMessage message = (DebugMessage)reader.ReadByte();
			string targetId = reader.ReadString();
			string text = reader.ReadString();
			reader.Close();

			if (targetId != network.localClientId)
			{
				return;
			}

			switch (message)
			{
				case DebugMessage.StartLogging:
					m_logReceiverId = senderClientId;
					Application.logMessageReceived -= OnLogMessageReceived;
					Application.logMessageReceived += OnLogMessageReceived;
					break;

				case DebugMessage.LogLine:
					Debug.Log(RemotePrefix + senderClientId + "] " + text);
					break;
			}
		}

		private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
		{
			// Lines that came from another player are not sent back, so two players logging to
			// each other do not echo forever.
			if (m_forwarding || network == null || string.IsNullOrEmpty(m_logReceiverId) || condition.StartsWith(RemotePrefix))
			{
				return;
			}

			m_forwarding = true;
			Send(DebugMessage.LogLine, m_logReceiverId, type + ": " + condition);
			m_forwarding = false;
		}
	}
}
