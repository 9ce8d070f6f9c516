/*
 * Holds the match-wide settings (game state, map name, fleet id, server start timestamp, player
 * collision flag) and converts them to and from a byte array. Serialize and Deserialize handle the
 * same five fields in the same order, so the two must change together. A change of state raises
 * the change callback only when the new value differs from the last one that differed.
 */
using UnityEngine;
using System;
using System.IO;

namespace BR.Multiplayer
{
	public class NetworkGameInfo
	{
		/// <summary>
		/// Holds the last state value that differed from its predecessor. It starts at the enum's
		/// default value, because the constructor sets only m_state.
		/// </summary>
		private NetworkGameState m_lastState;
		private NetworkGameState m_state;
		private Action<NetworkGameState> m_OnNetworkGameStateChanged;
		private string m_mapName;
		private string m_fleetId;
		private float m_serverGameStartTimestamp;
		private bool m_playerCollisionEnabled;

		public NetworkGameInfo()
		{
			m_state = NetworkGameState.Initializing;
			m_fleetId = string.Empty;
		}

		public NetworkGameState state
		{ 
			get { return m_state; }
			set { 
				m_state = value;
				if (m_state != m_lastState) {
					if(m_OnNetworkGameStateChanged != null)
						m_OnNetworkGameStateChanged(m_state);
					
					m_lastState = m_state;
				}
			}
		}

		public Action<NetworkGameState> OnNetworkGameStatusChanged
		{
			get { return m_OnNetworkGameStateChanged;}
			set { m_OnNetworkGameStateChanged = value;}
		}


		public string mapName
		{
			get{ return m_mapName;}
			set { m_mapName = value;}
		}

		public string fleetId
		{
			get{ return m_fleetId;}
			set { m_fleetId = value;}
		}

		public float serverGameStartTimestamp
		{
			get{ return m_serverGameStartTimestamp; }
			set{ m_serverGameStartTimestamp = value; }
		}

		public bool playerCollisionEnabled
		{
			get{ return m_playerCollisionEnabled; }
			set{ m_playerCollisionEnabled = value; }
		}

		public void Deserialize(byte[] data)
		{
			var ms = new MemoryStream(data);
			var reader = new BinaryReader(ms);

			// This goes through the state property, so a received state change also raises the
			// callback.
			state = (NetworkGameState)reader.ReadByte();
			mapName = reader.ReadString();
			m_serverGameStartTimestamp = reader.ReadSingle();
			m_fleetId = reader.ReadString();
			m_playerCollisionEnabled = reader.ReadBoolean();

			reader.Close();
		}

		public byte[] Serialize()
		{
			var ms = new MemoryStream();
			var writer = new BinaryWriter(ms);

			writer.Write((byte)m_state);
			writer.Write(m_mapName);
			writer.Write(m_serverGameStartTimestamp);
			writer.Write(m_fleetId);
			writer.Write(m_playerCollisionEnabled);

			writer.Close();

			return ms.ToArray();
		}

	}
}
