/*
 * Keeps an obstacle's destruction in step across peers. Whichever peer destroys its copy first
 * broadcasts a Destroy message, and every receiver destroys its own copy, with clients also
 * playing a crash effect. m_destroyedByNetwork stops a copy destroyed by that message from
 * broadcasting again, so a destruction is not echoed back and forth.
 */
using UnityEngine;
using System.IO;
using PrinoNex.UNet;

namespace BR.Multiplayer
{
	public class NetworkObstacleSynchronizer : NetworkEntityComponent
	{
		private bool m_destroyedByNetwork;

		private enum NetworkObstacleMessage { Destroy }

		private void Reset()
		{
			if(string.IsNullOrEmpty(sharedMessageId))
			{
				// Editor default: the object name plus its hash code, used only when no id is set.
				sharedMessageId = this.name + this.GetHashCode ();
			}
		}

		private void Start()
		{
			RegisterToNetwork();
		}
		private void OnDestroy()
		{
			if(!m_destroyedByNetwork)
			{
				byte[] data = new byte[2];

				MemoryStream ms = new MemoryStream(data);
				BinaryWriter writer = new BinaryWriter(ms);

				writer.Write((byte)NetworkObstacleMessage.Destroy);

				writer.Close();

				if(network != null)
				{
					this.network.Send(sharedMessageId, data, true, clientIdTarget: "broadcast");
				}
			}

			UnregisterToNetwork();
		}

		public override void OnNetworkMessageReceived (string senderClientId, byte[] data)
		{
			MemoryStream ms = new MemoryStream(data);
			BinaryReader reader = new BinaryReader(ms);

			NetworkObstacleMessage msg = (NetworkObstacleMessage)reader.ReadByte();

			switch(msg)
			{
				case NetworkObstacleMessage.Destroy:
				{
					if (!network.isHost)
					{
						CrashEffect.instance.Play(this.gameObject.GetAllColliderBounds());
					}

					m_destroyedByNetwork = true;
					Destroy(this.gameObject);
				}
				break;
			}
		}
	}
}
