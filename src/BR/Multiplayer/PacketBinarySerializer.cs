/*
 * Stores small byte arrays under string ids and packs them into one binary packet. The typed Write
 * overloads encode a value with BinaryWriter and store it under an id, replacing any earlier
 * entry. The Read methods decode it again, returning the given default when the id is absent.
 * Serialize writes the entry count as a ushort, then for each entry the key string, a ushort byte
 * length and the bytes. Deserialize reads that layout from a stream and merges the entries into
 * the current map.
 */
using System.Collections.Generic;

using System.IO;

namespace BR.Multiplayer
{
	public class PacketBinarySerializer
	{
		private Dictionary<string, byte[]> m_messages;
		public Dictionary<string, byte[]> messages
		{
			// Created on first use, so the property never returns null unless set to null.
			get
			{
				if(m_messages == null)
				{
					m_messages = new Dictionary<string, byte[]>();
				}
				return m_messages;
			}
			set { m_messages = value; }
		}

		public void Write(string id, bool value)
		{
			MemoryStream ms = new MemoryStream(1);
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write(value);

			writer.Flush();
			writer.Close();

			Write(id, ms.ToArray());
		}
		public void Write(string id, int value)
        {
			MemoryStream ms = new MemoryStream(4);
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write(value);

			writer.Flush();
			writer.Close();

			Write(id, ms.ToArray());
        }
		public void Write(string id, float value)
        {
			MemoryStream ms = new MemoryStream(4);
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write(value);

			writer.Flush();
			writer.Close();

			Write(id, ms.ToArray());
        }
		public void Write(string id, string value)
        {
			// Only an initial capacity covering the string and its length prefix; the stream grows
			// if needed.
			MemoryStream ms = new MemoryStream(value.Length + (value.Length / 255 + 1));
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write(value);

			writer.Flush();
			writer.Close();

			Write(id, ms.ToArray());
        }

		public void Write(string id, byte[] data)
        {
			messages[id] = data;
        }

		public byte[] Read(string id)
		{
			// Returns null for a missing id, which the typed readers turn into their default.
			return Exists(id) ? messages[id] : null;
		}

		public int ReadInt32(string id, int defaultValue)
        {
			int result = defaultValue;
			byte[] data = Read(id);

			if (data != null)
			{
				MemoryStream ms = new MemoryStream(data);
				BinaryReader reader = new BinaryReader(ms);

				result = reader.ReadInt32();

				reader.Close();
			}

			return result;
        }
		public string ReadString(string id, string defaultValue)
        {
			string result = defaultValue;
			byte[] data = Read(id);

			if (data != null)
			{
				MemoryStream ms = new MemoryStream(data);
				BinaryReader reader = new BinaryReader(ms);

				result = reader.ReadString();

				reader.Close();
			}

			return result;
        }
		public float ReadFloat(string id, float defaultValue)
        {
			float result = defaultValue;
			byte[] data = Read(id);

			if(data != null)
			{
				MemoryStream ms = new MemoryStream(data);
				BinaryReader reader = new BinaryReader(ms);

				result = reader.ReadSingle();

				reader.Close();
			}

			return result;
        }
		public bool ReadBool(string id, bool defaultValue)
        {
			bool result = defaultValue;
			byte[] data = Read(id);

			if (data != null)
			{
				MemoryStream ms = new MemoryStream(data);
				BinaryReader reader = new BinaryReader(ms);

				result = reader.ReadBoolean();

				reader.Close();
			}

			return result;
        }

		public bool Delete(string id)
		{
			return messages.Remove(id);
		}

		public bool Exists(string id)
		{
			return messages.ContainsKey(id);
		}

		public void Clear()
		{
			messages.Clear();
		}

		public byte[] Serialize()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);

			// For example, one int entry under "hp" gives 2 (count) + 3 (prefixed key) + 2
			// (length) + 4 (value) = 11 bytes.
			writer.Write((ushort)messages.Count);

			foreach(var item in messages)
			{
				writer.Write(item.Key);
				writer.Write((ushort)item.Value.Length);
				writer.Write(item.Value);
			}

			writer.Flush();
			writer.Close();

			byte[] data = stream.ToArray();
			return data;
		}

		public void Deserialize(Stream stream)
		{
			// Existing entries are kept and same-named keys are overwritten; the reader is not
			// closed, so the caller's stream stays open.
			BinaryReader reader = new BinaryReader(stream);

			ushort totalKeys = reader.ReadUInt16();

			for (short i = 0; i < totalKeys; i++)
			{
				string key = reader.ReadString();
				ushort len = reader.ReadUInt16();
				byte[] data = reader.ReadBytes(len);

				Write(key, data);
			}
		}
	}
}
