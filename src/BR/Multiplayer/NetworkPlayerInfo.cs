/*
 * Describes one player in a multiplayer session and packs it into a byte array whose contents are
 * chosen by a set of NetworkPlayerDataFlags. Serialize writes each flagged field in a fixed order,
 * and DeserializeSafe and DeserializeUnsafe read the same flagged fields back in that order.
 * Sender and receiver therefore stay compatible only while they use the same flags and all three
 * methods keep one field order. The safe reader falls back to a default per field when a read
 * fails, while the unsafe reader lets the exception escape. Equality goes by id alone.
 */
using System.IO;
using System;
using UnityEngine;

namespace BR.Multiplayer
{
	public class NetworkPlayerInfo
	{
		/// <summary>
		/// Identity used by Equals. It is a public field, so the readers and direct writes can
		/// replace it, even though the id property has no setter.
		/// </summary>
		public string m_id;
		private string m_playerName;
		private byte m_playerIndex;
		private NetworkPlayerStatus m_status;
		/// <summary>
		/// Time of the last contact. The property setter also records the gap since the previous
		/// value in m_lastHeardFromDeltaTime.
		/// </summary>
		private double m_lastHeardFromTime;
		private double m_lastHeardFromDeltaTime;

		private BoardType m_boardType;
		private CharacterType m_characterType;
		/// <summary>
		/// The constructors and both readers allocate exactly three slots, which matches the three
		/// bytes Serialize writes.
		/// </summary>
		private MultiplayerConsumableType[] m_equippedPickups;

		private string m_playerCustomizationSettings;
		private byte m_playerPosition;

		private float m_gameStartTimestamp;
		private string m_clientSessionId;
		private string m_country;
		private int m_gameVersion;
		private bool m_isBot;

		/// <summary>
		/// Equips the same pickup in all three slots, after the five-argument constructor has set
		/// the core fields.
		/// </summary>
		public NetworkPlayerInfo(string id, string playerName, byte playerIndex, BoardType boardType, CharacterType charType, MultiplayerConsumableType pickup, string playerCustomization)
			:this(id, playerName, playerIndex, boardType, charType)
		{
			m_playerCustomizationSettings = playerCustomization;
			m_equippedPickups = new MultiplayerConsumableType[3];
			for (int i = 0; i < 3; i++) {
				m_equippedPickups[i] = pickup;
			}
		}

		/// <summary>
		/// Copies at most the first three pickups, and longer arrays are truncated. With a shorter
		/// array the remaining slots keep the enum's default value: two pickups fill slots 0 and 1
		/// and leave slot 2 at the default.
		/// </summary>
		public NetworkPlayerInfo(string id,
		                         string playerName, 
		                         byte playerIndex, 
		                         BoardType boardType,
		                         CharacterType charType,
		                         MultiplayerConsumableType[] pickups,
		                         string playerCustomization)
			:this(id, playerName, playerIndex, boardType, charType)
		{
			m_playerCustomizationSettings = playerCustomization;
			// Replaces the array the chained constructor allocated.
			m_equippedPickups = new MultiplayerConsumableType[3];

			int size = pickups.Length >= 3 ? 3 : pickups.Length;
			for (int i = 0; i < size; i++) {
				m_equippedPickups[i] = pickups[i];
			}
		}

		/// <summary>
		/// Sets up a freshly connecting player: status Connecting, last-heard time taken from
		/// Unity's unscaled clock, zero delta, empty customization and position 0. Session id,
		/// country, game version and bot flag stay at their type defaults.
		/// </summary>
		public NetworkPlayerInfo(string id,
		                         string playerName, 
		                         byte playerIndex, 
		                         BoardType boardType,
		                         CharacterType charType)
		{
			m_id = id;
			m_playerName = playerName;
			m_playerIndex = playerIndex;
			m_lastHeardFromTime = Time.unscaledTime;
			m_lastHeardFromDeltaTime = 0d;
			m_status = NetworkPlayerStatus.Connecting;
			m_boardType = boardType;
			m_characterType = charType;
			m_equippedPickups = new MultiplayerConsumableType[3];
			m_playerCustomizationSettings = string.Empty;
			playerPosition = 0;
		}

		/// <summary>
		/// Rebuilds a player from bytes using the All103 flag set and the safe reader, so short
		/// data yields fallback values rather than an exception.
		/// </summary>
		public NetworkPlayerInfo(byte[] data)
		{
			Deserialize(data, true);
		}


		public string id
		{
			get { return m_id; }
		}

		public string playerName
		{
			get { return m_playerName; }
			set { m_playerName = value; }
		}

		public byte playerIndex
		{
			get { return m_playerIndex; }
			set { m_playerIndex = value; }
		}

		public NetworkPlayerStatus status
		{
			get { return m_status; }
			set { m_status = value; }
		}

		public double lastHeardFromTime
		{
			get { return m_lastHeardFromTime; }
			set { 
				// For example, if the player was last heard at 12.0 and the value is set to 12.5,
				// the delta becomes 0.5. The delta is measured from whatever the previous value
				// was, including the time taken at construction.
				m_lastHeardFromDeltaTime = value - m_lastHeardFromTime;
				m_lastHeardFromTime = value;
			}
		}

		public double lastHeardFromDeltaTime
		{
			get { return m_lastHeardFromDeltaTime; }
		}

		public BoardType boardType
		{
			get { return m_boardType; }
			set { m_boardType = value; }
		}

		public CharacterType characterType
		{
			get { return m_characterType; }
			set { m_characterType = value; }
		}

		public MultiplayerConsumableType[] equippedPickups
		{
			get { return m_equippedPickups; }
			set { m_equippedPickups = value; }
		}

		public string playerCustomizationSettings
		{
			get { return m_playerCustomizationSettings; }
			set { m_playerCustomizationSettings = value; }
		}

		public byte playerPosition
		{
			get { return m_playerPosition; }
			set { m_playerPosition = value; }
		}

		public float gameStartTimestamp
		{
			get { return m_gameStartTimestamp; }
			set { m_gameStartTimestamp = value; }
		}

		public string clientSessionId
		{
			get { return m_clientSessionId; }
			set { m_clientSessionId = value; }
		}

		public string country
		{
			get { return m_country; }
			set { m_country = value; }
		}

		public int gameVersion
		{
			get { return m_gameVersion; }
			set { m_gameVersion = value; }
		}

		public bool isBot
		{
			get { return m_isBot; }
			set { m_isBot = value; }
		}
	  
		/// <summary>
		/// Compares ids only, and every other field is ignored.
		/// </summary>
		public bool Equals(NetworkPlayerInfo other)
		{
			if(this != null && other != null)
				return other.m_id.Equals(m_id);

			return this == null && other == null;
		}

		#region Deserialize
		/// <summary>
		/// Reads each flagged field in the order Serialize writes them. A failed read puts a fixed
		/// fallback into that field and moves on. Once the stream is exhausted, every later flagged
		/// field fails too and takes its fallback. Unflagged fields keep their current values.
		/// </summary>
		public void DeserializeSafe(NetworkPlayerDataFlags dataFlags, byte[] data)
		{
			MemoryStream ms = new MemoryStream(data);
			BinaryReader reader = new BinaryReader(ms);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.ID))
			{
				try
				{
					m_id = reader.ReadString();
				} catch {
					// "not_set" marks an id that could not be read.
					m_id = "not_set";
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerName))
			{
				try
				{
					m_playerName = reader.ReadString();
				} catch {
					m_playerName = "not_set";
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerIndex))
			{
				try
				{
					m_playerIndex = reader.ReadByte();
				} catch {
					m_playerIndex = 0;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.LastHeardFromTime))
			{
				try
				{
					m_lastHeardFromTime = reader.ReadDouble();
				} catch {
					m_lastHeardFromTime = 0d;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.LastHeardFromDeltaTime))
			{
				try
				{
					m_lastHeardFromDeltaTime = reader.ReadDouble();
				} catch {
					m_lastHeardFromDeltaTime = 0d;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.Status))
			{
				try
				{
					m_status = (NetworkPlayerStatus)reader.ReadByte();
				} catch {
					m_status = NetworkPlayerStatus.Connecting;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.BoardType))
			{
				try
				{
					m_boardType = (BoardType)reader.ReadByte();
				} catch {
					m_boardType = BoardType.Tron;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.CharacterType))
			{
				try
				{
					m_characterType = (CharacterType)reader.ReadByte();
				} catch {
					m_characterType = CharacterType.Roy;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.EquippedPickups))
			{
				// A fresh array is allocated before reading, so the previous loadout is replaced
				// either way. If the read fails midway, all three slots become Mine, including
				// ones already read.
				m_equippedPickups = new MultiplayerConsumableType[3];
				try
				{
					m_equippedPickups[0] = (MultiplayerConsumableType)reader.ReadByte();
					m_equippedPickups[1] = (MultiplayerConsumableType)reader.ReadByte();
					m_equippedPickups[2] = (MultiplayerConsumableType)reader.ReadByte();
				} catch {
					m_equippedPickups[0] = MultiplayerConsumableType.Mine;
					m_equippedPickups[1] = MultiplayerConsumableType.Mine;
					m_equippedPickups[2] = MultiplayerConsumableType.Mine;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerCustomization))
			{
				try
				{
					m_playerCustomizationSettings = reader.ReadString();
				} catch {
					m_playerCustomizationSettings = string.Empty;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerPosition))
			{
				try
				{
					m_playerPosition = reader.ReadByte();
				} catch {
					m_playerPosition = 0;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.GameStartTimeStamp))
			{
				try
				{
					m_gameStartTimestamp = reader.ReadSingle();
				} catch {
					m_gameStartTimestamp = 0f;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.ClientSessionId))
			{
				try
				{
					m_clientSessionId = reader.ReadString();
				} catch {
					m_clientSessionId = string.Empty;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.Country))
			{
				try
				{
					m_country = reader.ReadString();
				} catch {
					m_country = string.Empty;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.GameVersion))
			{
				try
				{
					m_gameVersion = reader.ReadInt32();
				} catch {
					// -1 marks a game version that could not be read.
					m_gameVersion = -1;
				}
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.IsBot))
			{
				try
				{
					m_isBot = reader.ReadBoolean();
				} catch {
					m_isBot = false;
				}
			}

			reader.Close();
		}

		/// <summary>
		/// Uses the same layout and order as DeserializeSafe. Any read error, such as running past
		/// the end of the data, propagates to the caller and leaves the fields read before it
		/// already updated.
		/// </summary>
		public void DeserializeUnsafe(NetworkPlayerDataFlags dataFlags, byte[] data)
		{
			MemoryStream ms = new MemoryStream(data);
			BinaryReader reader = new BinaryReader(ms);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.ID))
				m_id = reader.ReadString();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerName))
				m_playerName = reader.ReadString();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerIndex))
				m_playerIndex = reader.ReadByte();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.LastHeardFromTime))
				m_lastHeardFromTime = reader.ReadDouble();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.LastHeardFromDeltaTime))
				m_lastHeardFromDeltaTime = reader.ReadDouble();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.Status))
				m_status = (NetworkPlayerStatus)reader.ReadByte();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.BoardType))
				m_boardType = (BoardType)reader.ReadByte();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.CharacterType))
				m_characterType = (CharacterType)reader.ReadByte();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.EquippedPickups))
			{
				m_equippedPickups = new MultiplayerConsumableType[3];
				m_equippedPickups[0] = (MultiplayerConsumableType)reader.ReadByte();
				m_equippedPickups[1] = (MultiplayerConsumableType)reader.ReadByte();
				m_equippedPickups[2] = (MultiplayerConsumableType)reader.ReadByte();
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerCustomization))
				m_playerCustomizationSettings = reader.ReadString();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerPosition))
				m_playerPosition = reader.ReadByte();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.GameStartTimeStamp))
				m_gameStartTimestamp = reader.ReadSingle();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.ClientSessionId))
				m_clientSessionId = reader.ReadString();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.Country))
				m_country = reader.ReadString();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.GameVersion))
				m_gameVersion = reader.ReadInt32();

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.IsBot))
				m_isBot = reader.ReadBoolean();

			reader.Close();
		}

		/// <summary>
		/// Dispatches to the safe or unsafe reader, and unsafe is the default.
		/// </summary>
		public void Deserialize(NetworkPlayerDataFlags dataFlags, byte[] data, bool safe = false)
		{
			if(safe)
				DeserializeSafe(dataFlags, data);
			else
				DeserializeUnsafe(dataFlags, data);
		}

		/// <summary>
		/// Reads the All103 flag set, which matches the default of Serialize.
		/// </summary>
		public void Deserialize(byte[] data, bool safe = false)
		{
			Deserialize(NetworkPlayerDataFlags.All103, data, safe);
		}
		#endregion

		#region Serializer
		/// <summary>
		/// Writes only flagged fields, with no marker for which were written, so the reader must be
		/// given the same flags. Enums go out as single bytes, strings with BinaryWriter's length
		/// prefix, and lastHeardFromTime and its delta as doubles.
		/// </summary>
		public byte[] Serialize(NetworkPlayerDataFlags dataFlags = NetworkPlayerDataFlags.All103)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.ID))
				writer.Write(m_id);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerName))
				writer.Write(m_playerName);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerIndex))
				writer.Write(m_playerIndex);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.LastHeardFromTime))
				writer.Write(m_lastHeardFromTime);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.LastHeardFromDeltaTime))
				writer.Write(m_lastHeardFromDeltaTime);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.Status))
				writer.Write((byte)m_status);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.BoardType))
				writer.Write((byte)m_boardType);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.CharacterType))
				writer.Write((byte)m_characterType);

			// Needs at least three entries in equippedPickups, since the property setter accepts
			// an array of any length.
			if(dataFlags.HasFlag(NetworkPlayerDataFlags.EquippedPickups))
			{
				writer.Write((byte)m_equippedPickups[0]);
				writer.Write((byte)m_equippedPickups[1]);
				writer.Write((byte)m_equippedPickups[2]);
			}

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerCustomization))
				writer.Write(m_playerCustomizationSettings);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.PlayerPosition))
				writer.Write(m_playerPosition);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.GameStartTimeStamp))
				writer.Write(m_gameStartTimestamp);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.ClientSessionId))
				writer.Write(m_clientSessionId);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.Country))
				writer.Write(m_country);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.GameVersion))
				writer.Write(m_gameVersion);

			if(dataFlags.HasFlag(NetworkPlayerDataFlags.IsBot))
				writer.Write(m_isBot);

			writer.Close();
			// ToArray still works after Close, because MemoryStream keeps its buffer readable once
			// closed.
			return ms.ToArray();
		}
		#endregion
	}
}
