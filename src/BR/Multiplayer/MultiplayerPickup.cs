/*
 * Base class for networked pickups: it registers with the network in Start, unregisters in
 * OnDestroy, and routes every received message to ProcessMultiplayerPickupMessage. Each message
 * starts with one code byte. Codes 0 to 3 belong to this class, and subclasses call the base first
 * and read their own codes only when it returns false. The host drives state: it broadcasts
 * position updates, and when m_syncDestroy is set it sends a Destroy message as its copy is
 * destroyed, which makes every client destroy theirs. Subclasses override ActivatePickup to create
 * the in-game instance and the OnTrigger hooks to react to contacts.
 */
using System.IO;
using UnityEngine;
using PrinoNex.UNet;

namespace BR.Multiplayer
{
	public class MultiplayerPickup : NetworkEntityComponent
	{
		/// <summary>
		/// Codes 0 to 3 as the first byte of every base message.
		/// </summary>
		private enum MultiplayerPickupMessage { InitializeTimeStamp = 0, SetPosition, SetPositionAndVelocity, Destroy }
		protected string m_ownerId;

		[SerializeField]
		private bool m_syncDestroy = true;
		[SerializeField]
		protected MultiplayerConsumableType m_type;
        [SerializeField]
        protected PickupEffect m_onHitCharacterEffect;
        [SerializeField]
        protected PickupEffect m_onHitObstacleEffect;
        [SerializeField]
        protected PickupEffect m_onHitOtherEffect;

		private float m_localStartTime;
		/// <summary>
		/// Session start times on the host and on this peer, used to move host timestamps onto the
		/// local clock.
		/// </summary>
		private float m_remoteStartTime;

		/// <summary>
		/// Newest host timestamp accepted so far; older position packets are dropped.
		/// </summary>
		private float m_lastRemoteTimeStamp;

		protected Rigidbody m_rigidbody;

		public string ownerId { get { return m_ownerId; } set { m_ownerId = value; } }
		public MultiplayerConsumableType type { get { return m_type; } set { m_type = value; } }
        public PickupEffect onHitCharacterEffect { get { return m_onHitCharacterEffect; } set { m_onHitCharacterEffect = value; } }
        public PickupEffect onHitObstacleEffect { get { return m_onHitObstacleEffect; } set { m_onHitObstacleEffect = value; } }
        public PickupEffect onHitOtherEffect { get { return m_onHitOtherEffect; } set { m_onHitOtherEffect = value; } }

        protected virtual void Awake()
        {
            m_lastRemoteTimeStamp = 0;
            m_localStartTime = Time.unscaledTime;
            m_rigidbody = this.GetComponent<Rigidbody>();
        }

        protected virtual void Start ()
		{
			RegisterToNetwork();
		}

        public virtual MultiplayerPickup ActivatePickup(PickupHandler handler, string pickupId)
		{
			return null;
		}

		/// <summary>
		/// Only the host broadcasts Destroy; a client destroyed by that message is not the host, so
		/// nothing is sent back.
		/// </summary>
		public virtual void OnDestroy()
		{
			if(m_syncDestroy)
			{
				if (network != null && network.isHost)
				{
					byte[] data = new byte[2];

					MemoryStream ms = new MemoryStream(data);
					BinaryWriter writer = new BinaryWriter(ms);

					writer.Write((byte)MultiplayerPickupMessage.Destroy);

					writer.Close();

					network.Send(sharedMessageId, data, true, clientIdTarget: "broadcast");
				}
			}
			UnregisterToNetwork();
		}

		protected virtual void OnTriggerEnter (Collider other) {}

        protected virtual void SendPosition(bool local = false)
		{
            if (network.isHost)
            {
                // Layout: code (1), time (4), local flag (1) and three floats (12), 18 bytes in a
                // 23-byte buffer; the whole buffer goes out unreliably.
                byte[] data = new byte[23];

                MemoryStream ms = new MemoryStream(data);
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write((byte)MultiplayerPickupMessage.SetPosition);

                writer.Write(Time.unscaledTime);
                // The flag tells receivers whether the floats are local or world coordinates.
                writer.Write(local);

                if (local)
                {
                    writer.Write(this.transform.localPosition.x);
                    writer.Write(this.transform.localPosition.y);
                    writer.Write(this.transform.localPosition.z);
                }
                else
                {
                    writer.Write(this.transform.position.x);
                    writer.Write(this.transform.position.y);
                    writer.Write(this.transform.position.z);
                }

                writer.Close();

                network.Send(sharedMessageId, data, false, clientIdTarget: "broadcast");
            }
		}

		protected virtual void SendInitialization()
		{
			// Code plus one float is 5 bytes, and ToArray sends only the bytes written.
			MemoryStream ms = new MemoryStream(9);
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write((byte)MultiplayerPickupMessage.InitializeTimeStamp);

			writer.Write(m_localStartTime);

			this.network.Send(sharedMessageId, ms.ToArray(), true, clientIdTarget: "broadcast");
			Debug.LogErrorFormat("ROCKET SENT INIT {0}", m_localStartTime.ToString("N2"));
		}

		protected virtual void SendPositionAndVelocity ()
		{
			if (m_rigidbody == null)
			{
				Debug.LogError ("RIGIDBODY IS NULL, CANNOT SEND POSITION AND VELOCITY");
				return;
			}

			// Code (1), time (4), position (12) and velocity (12) fill 29 of the 31 bytes.
			byte[] data = new byte[31];

			MemoryStream ms = new MemoryStream(data);
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write((byte)MultiplayerPickupMessage.SetPositionAndVelocity);

			writer.Write(Time.unscaledTime);

			writer.Write (this.transform.position.x);
			writer.Write (this.transform.position.y);
			writer.Write (this.transform.position.z);

			writer.Write (m_rigidbody.velocity.x);
			writer.Write (m_rigidbody.velocity.y);
			writer.Write (m_rigidbody.velocity.z);

			writer.Close();

			this.network.Send(sharedMessageId, data, false, clientIdTarget: "broadcast");
		}

		protected virtual bool ProcessMultiplayerPickupMessage(byte[] data)
		{
			MemoryStream ms = new MemoryStream(data);
			BinaryReader reader = new BinaryReader(ms);

			MultiplayerPickupMessage msg = (MultiplayerPickupMessage)reader.ReadByte();

			switch(msg)
			{
				case MultiplayerPickupMessage.InitializeTimeStamp:
				{
					// The payload is not read; both start times come from the session.
					m_remoteStartTime = MultiplayerSessionManager.currentSession.networkGameInfo.serverGameStartTimestamp;
					m_localStartTime = MultiplayerSessionManager.currentSession.GetPlayerInfo(network.localClientId).gameStartTimestamp;

					Debug.LogErrorFormat("{0} BAZOOKA REMOTE START TIME {1}", clientId, m_remoteStartTime.ToString("N2"));

					return true;
				}
				case MultiplayerPickupMessage.SetPosition:
				{
					if (!network.isHost)
					{
						float timeStamp = reader.ReadSingle();
						// Equal timestamps are accepted; the local flag and floats are read only
						// when the packet is not stale.
						if (timeStamp >= m_lastRemoteTimeStamp)
						{
							m_lastRemoteTimeStamp = timeStamp;
							if (reader.ReadBoolean())
							{
								this.transform.localPosition = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
							}
							else
							{
								this.transform.position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
							}
						}
					}
					return true;
				}
				case MultiplayerPickupMessage.SetPositionAndVelocity:
				{
					float timeStamp = reader.ReadSingle();

					Vector3 pos = new Vector3 (reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
					Vector3 vel = new Vector3 (reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

					m_remoteStartTime = MultiplayerSessionManager.currentSession.networkGameInfo.serverGameStartTimestamp;
					m_localStartTime = MultiplayerSessionManager.currentSession.GetPlayerInfo(network.localClientId).gameStartTimestamp;

					if (timeStamp >= m_lastRemoteTimeStamp)
					{
						m_lastRemoteTimeStamp = timeStamp;

						// Extrapolates along the velocity. For example, with a local start of 100,
						// a host start of 40 and a timestamp of 50, remoteTime is 110; at a local
						// time of 110.2 the position moves 0.2 s ahead, which is 2 units at a
						// velocity of 10.
						float initializationDelta = (m_localStartTime - m_remoteStartTime);
						float remoteTime = timeStamp + initializationDelta;
						float predictedDeltaTime = Time.unscaledTime - remoteTime;

						this.transform.position = pos + (vel * predictedDeltaTime);
						m_rigidbody.velocity = vel;
					}

					return true;
				}
				case MultiplayerPickupMessage.Destroy:
				{
					Destroy(gameObject);
					return true;
				}
			}

			// Only unknown codes reach here, and false lets subclasses handle them.
			reader.Close();

			return false;
		}

		public override void OnNetworkMessageReceived (string senderClientId, byte[] data)
		{
			// The sender id and the returned flag are not used.
			ProcessMultiplayerPickupMessage(data);
		}

        protected virtual void OnTriggerPlayer(Collider other)
        {
        }

        protected virtual void OnTriggerObstacle(Collider other)
        {
        }

        protected virtual void OnTriggerOther(Collider other)
        {
        }
	}
}
