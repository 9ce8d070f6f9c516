/*
 * Gives a character an invincibility bubble held as a child object, which
 * Banana.ActivateOnCharacter finds and ends instead of stunning. The host counts m_timer down in
 * Update; when it reaches zero, the host broadcasts TimeOver and destroys the bubble. Clients
 * receiving TimeOver run DestroyBubble, which also spawns the explosion effect. Picking up a
 * bubble while one exists only resets the timer on the existing one.
 */
using UnityEngine;

namespace BR.Multiplayer
{
	public class Bubble : MultiplayerPickup
	{
		[SerializeField]
		private GameObject m_bubbleExplosion;

		[SerializeField]
		private float m_invinbilityDuration = 10f;
		[SerializeField]
		private float[] m_effectDurationModifiers = new float[]{ 1f, 0.75f, 0.5f };

		private GameObject m_bubbleInstance;
		/// <summary>
		/// Seconds left; only the host counts it down, so setting it to 0 ends the bubble on the
		/// host's next Update.
		/// </summary>
		private float m_timer;

		/// <summary>
		/// Starts at 101 to stay clear of the base codes 0 to 3 carried in the same first byte.
		/// </summary>
		private enum BubblePickupMessage { TimeOver = 101 }

		private NetworkPlayerInfo player;

		private void Start()
		{
			base.Start();
		}

		private void Update()
		{
			if(network.isHost)
			{
				if(m_timer > 0f)
				{
					m_timer -= Time.deltaTime;
				}
				else
				{
					// The host's own copy is destroyed directly, without DestroyBubble, so it
					// plays no explosion unless the message comes back to it.
					SendBubbleTimeOver();
					Destroy(this.gameObject);
				}
			}
		}

		public void SetDuration(float value)
		{
			m_timer = value;
		}
		public void AddDuration(float value)
		{
			m_timer += value;
		}

		public virtual void SendBubbleTimeOver()
		{
			if(network.isHost || network.localClientId == clientId)
			{
				// Only the code byte is written; the second byte stays zero.
				byte[] data = new byte[2];

				System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
				System.IO.BinaryWriter writer = new System.IO.BinaryWriter(ms);

				writer.Write((byte)BubblePickupMessage.TimeOver);

				writer.Close();

				this.network.Send(this.sharedMessageId, data, true, clientIdTarget: "broadcast");
			}
		}

		public void DestroyBubble()
		{
			// Clients show the explosion, and so does a host for which uNetwork.isHostLocal is
			// true; the effect is placed at the character's origin and removed after 2 s.
			if (!network.isHost || uNetwork.isHostLocal)
			{
				GameObject explosionEffect = Instantiate(m_bubbleExplosion);
				Destroy(explosionEffect, 2f);

				explosionEffect.transform.parent = this.transform.parent;
				explosionEffect.transform.localPosition = Vector3.zero;
			}

			Destroy(this.gameObject);
		}

		protected override bool ProcessMultiplayerPickupMessage(byte[] data)
		{
			bool processed = base.ProcessMultiplayerPickupMessage(data);

			if(processed)
			{
				return true;
			}

			System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
			System.IO.BinaryReader reader = new System.IO.BinaryReader(ms);

			BubblePickupMessage msg = (BubblePickupMessage)reader.ReadByte();

			switch(msg)
			{
				case BubblePickupMessage.TimeOver:
				{
					DestroyBubble();

					processed = true;
				}
				break;
			}

			reader.Close();

			return processed;
		}

		public override MultiplayerPickup ActivatePickup(PickupHandler handler, string pickupId)
		{
			Bubble result = null;

			// Returns null when the handler has no BusRushCharacter above it.
			BusRushCharacter character = handler.gameObject.GetComponentInParent<BusRushCharacter>();

			if(character != null)
			{
				Bubble existingBubble = character.gameObject.GetComponentInChildren<Bubble>();
				int index = MultiplayerGameRules.current.characterToPlayerInfo[character].playerPosition;

				if (existingBubble != null)
				{
					// Replaces the remaining time rather than adding to it.
					existingBubble.SetDuration(m_invinbilityDuration * m_effectDurationModifiers[index]);
					result = existingBubble;
				}
				else
				{
					Bubble studInstance = Instantiate(this);
					studInstance.sharedMessageId = pickupId;
					
					studInstance.ownerId = handler.clientId;
					studInstance.clientId = handler.clientId;

					studInstance.transform.parent = character.transform;
					studInstance.transform.ResetTransformation();

					studInstance.SetDuration(m_invinbilityDuration * m_effectDurationModifiers[index]);

					result = studInstance;
				}
			}

			return result;
		}
	}
}
