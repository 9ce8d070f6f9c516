/*
 * Places players at a fixed set of spawn points when the GameStart event fires. Only the host
 * assigns points: each connected client without one gets the first unused point and is spawned
 * locally, and then the host broadcasts the whole table of points. Other clients read that table
 * and spawn a character for every point marked spawned, so both sides end up with the same
 * assignments.
 */
using System.IO;
using UnityEngine;
using PrinoNex.UNet;

namespace BR.Multiplayer
{
	public class NetworkPlayerSpawner : NetworkEntityComponent
	{
		[SerializeField]
		private InternalPlayerSpawner[] m_spawnPoints;

		[SerializeField]
		private bool m_spawnOnStart = true;

		private void Start()
		{
			RegisterToNetwork();
			// Removal in OnDestroy works with a new delegate because delegates compare by target
			// and method.
			Messenger.AddListener((uint)MultiplayerEvents.GameRulesEvents.GameStart, new Callback(Spawn));
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener((uint)MultiplayerEvents.GameRulesEvents.GameStart, new Callback(Spawn));
			UnregisterToNetwork();
		}

		public void Spawn()
		{
			if(network.isHost)
			{
				foreach (var client in network.connectedClients) 
				{
					var spawn = FindFreeSpawner(client);
					if(spawn != null)
						Spawn(client, spawn);
				}

				Send(m_spawnPoints);
			}
		}

		public override void OnNetworkMessageReceived(string senderClientId, byte[] data)
		{
			if(!network.isHost)
			{
				var ms = new MemoryStream(data);
				var reader = new BinaryReader(ms);
				int count = reader.ReadInt32();

				// The message holds an Int32 count, then for each point a byte index, the client
				// id string and the spawned flag. The loop also stops when the data runs out, and
				// any index past the local array is skipped.
				for (int i = 0; i < count && ms.Position < ms.Length; i++) 
				{
					var index = reader.ReadByte();
					var clientId = reader.ReadString();
					var spawned = reader.ReadBoolean();

					if(index >= m_spawnPoints.Length)
						continue;

					var spawn = m_spawnPoints[index];

					if(spawned)
						Spawn(clientId, spawn);
				}

				reader.Close();
			}
		}
			
		private void Send(InternalPlayerSpawner[] spawns)
		{
			var ms = new MemoryStream();
			var writer = new BinaryWriter(ms);
			writer.Write(spawns.Length);

			byte index = 0;
			foreach (var spawn in spawns) 
			{
				writer.Write(index++);
				writer.Write(spawn.clientId);
				writer.Write(spawn.spawned);
			}

			writer.Flush();
			writer.Close();
			network.Send(sharedMessageId, ms.ToArray(), false, "broadcast");
		}

		public override void OnNetworkConnected(string clientId)
		{
		}

		/// <summary>
		/// Returns null when the client already holds any point, so a repeated GameStart does not
		/// give one client two points. Otherwise it returns the first unused point.
		/// </summary>
		private InternalPlayerSpawner FindFreeSpawner(string clientId)
		{
			var spawned = System.Array.Exists(m_spawnPoints, (spwn) =>
				{
					return spwn.clientId.Equals(clientId);
				});
			
			if(!spawned)
			{
				foreach (var spawn in m_spawnPoints) 
				{
					if(!spawn.spawned)
						return spawn;
				}
			}

			return null;
		}

		private void Spawn(string clientId, InternalPlayerSpawner spawner)
		{
			// Skipping points that are already used makes a repeated table broadcast harmless on
			// clients.
			if(!spawner.spawned)
			{
				var instance = Instantiate(FindObjectOfType<PrefabManager>().GetCharacter(CharacterType.Roy).gameObject, spawner.root.position, spawner.root.rotation).GetComponent<BusRushCharacter>();
				instance.currentLane = spawner.lane;
				instance.name = "Character " + clientId;
			
				spawner.clientId = clientId;
				spawner.spawned = true;

				if(clientId.Equals(network.localClientId))
				{
					Messenger.Broadcast((uint)BusEvent.GameStateEvents.CharacterInstanceChanged, instance);
				}
				else
				{
					Messenger.Broadcast((uint)MultiplayerEvents.GameRulesEvents.RemoteCharacterSpawned, instance, clientId);
				}
			}
		}

		[System.Serializable]
		private class InternalPlayerSpawner
		{
			public Transform root;
			public float lane;

			private bool m_spawned;
			private string m_clientId = string.Empty;

			public bool spawned
			{
				get { return m_spawned; }
				set { m_spawned = value; }
			}

			public string clientId
			{
				get { return m_clientId; }
				set { m_clientId = value; }
			}
		}
	}
}
