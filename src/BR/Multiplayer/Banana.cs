/*
 * Drops a banana at the handler's position, snapped to the floor below it, and stuns the first
 * character other than its owner to walk into it. Only the host detects the hit. It broadcasts an
 * ActivateOnCharacter message carrying the victim's id and applies the effect itself, and each
 * client applies the same effect when ProcessMultiplayerPickupMessage receives that message. A
 * character carrying a Bubble loses the bubble instead of being stunned. The banana destroys
 * itself after m_duration seconds, or shortly after being triggered, and m_used keeps the host
 * from triggering it twice.
 */
using System.Collections;
using UnityEngine;

namespace BR.Multiplayer
{
	public class Banana : MultiplayerPickup
	{
		[SerializeField]
		private float m_duration = 15;
		[SerializeField]
		private float m_stunDuration = 1f;
		[SerializeField]
		private float[] m_effectDurationModifiers = new float[] { 1f, 0.75f, 0.5f };
		[SerializeField]
		private Animation m_animation;
		[SerializeField]
		private float m_timeToDestroyBanana = 0.9f;
		[SerializeField]
		private AudioSource m_audioBanana;

		private bool m_used = false;

		/// <summary>
		/// Starts at 101 so it never matches the base codes 0 to 3, which share the same first byte
		/// and are checked first.
		/// </summary>
		private enum BananaPickupMessage { ActivateOnCharacter = 101 }

		private void Reset()
		{
			m_type = MultiplayerConsumableType.Mine;
		}

		private IEnumerator Start()
		{
			base.Start();

			// Waits one frame, then schedules DestroyObject, so an untouched banana disappears
			// after m_duration seconds (15 by default).
			yield return null;

			this.WaitAndCall(DestroyObject, m_duration);
		}

		void DestroyObject()
        {
			Destroy(this.gameObject);
        }

		public override MultiplayerPickup ActivatePickup(PickupHandler handler, string pickupId)
		{
			// Clones this prefab. The clone takes the pickup id as its shared message id so peers
			// route its messages to it, and takes the dropper as owner so the dropper cannot trip
			// on it.
			Banana instance = Instantiate(this);
			instance.sharedMessageId = pickupId;
			instance.transform.position = handler.transform.position;
			instance.ownerId = handler.clientId;
			instance.clientId = handler.clientId;

			RaycastHit rayResult;
			// Casts down from 1 unit above the drop point, against the Floor and Obstacle layers
			// only and ignoring triggers. On a hit, x and z are kept, y becomes the hit height and
			// the banana is tilted to the surface normal; on a miss it stays at the handler's
			// position.
			if(Physics.Raycast(instance.transform.position + Vector3.up * 1f, Vector3.down, out rayResult, Mathf.Infinity, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Obstacle"), QueryTriggerInteraction.Ignore))
			{
				instance.transform.position = new Vector3(instance.transform.position.x, rayResult.point.y, instance.transform.position.z);
				instance.transform.up = rayResult.normal;
			}

			return instance;
		}

		/// <summary>
		/// Runs on the host from OnTriggerEnter and on each client from the ActivateOnCharacter
		/// message, so the stun is applied on every peer.
		/// </summary>
		private void ActivateOnCharacter(BusRushCharacter character)
        {
			MultiplayerGameRules rules = MultiplayerGameRules.current;

			if (!network.isHost)
			{
				PlaySound(m_audioBanana);
			}

			Bubble bubble = character.GetComponentInChildren<Bubble>();

			if (bubble == null)
			{
				m_animation.transform.parent.parent = null;
				m_animation.CrossFade("AnimStepBanana", 0.1f);

				// Stun length is m_stunDuration times the modifier for the victim's position, and
				// the same value is used for both the speed multiplier and the armature stun so
				// they end together.
				NetworkPlayerInfo info = rules.characterToPlayerInfo[character];
				int index = info.playerPosition;

				// A speed multiplier of 0 under the key "smStun" plus the player id holds the
				// character in place for the stun.
				rules.ApplySpeedMultiplier(info.id, "smStun" + info.id, 0f, 0, m_stunDuration * m_effectDurationModifiers[index], true);
				character.armature.Stun(true);
				// Scheduled on the character rather than the banana, which is destroyed
				// m_timeToDestroyBanana seconds later.
				character.WaitAndCall(() => { character.armature.Stun(false); }, m_stunDuration * m_effectDurationModifiers[index]);

				Messenger.Broadcast<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.Stunned, character);
			}
			else
			{
				//-- End banana invencibility
				bubble.SetDuration(0f);
			}

			// Delayed so the step animation can play before the object goes.
			Destroy(this.gameObject, m_timeToDestroyBanana);
		}

		protected override void OnTriggerPlayer(Collider other)
		{
			base.OnTriggerPlayer(other);

			// Expects a MultiplayerBusRushCharacterSynchronizer above the collider; the owner gets
			// no effect.
			string characterClientId = other.GetComponentInParent<MultiplayerBusRushCharacterSynchronizer>().clientId;
			if (characterClientId != ownerId)
			{
				// Detaches the animation's holder so it can finish playing where it is.
				m_animation.transform.parent.parent = null;
				m_animation.CrossFade("AnimStepBanana", 0.1f);

				Destroy(m_animation.transform.parent.gameObject, m_timeToDestroyBanana);
				PlaySound(m_audioBanana);
			}
		}

		protected override void OnTriggerEnter (Collider other)
		{
			// Only the host decides hits, and only once per banana.
			if(m_used || !network.isHost)
			{
				return;
			}

			// Only solid Player colliders count; trigger colliders on the player are ignored.
			if(other.CompareTag("Player") && other.isTrigger == false)
			{
				GameObject obj = other.gameObject;
				MultiplayerGameRules rules = MultiplayerGameRules.current;

				BusRushCharacter character = obj.GetComponentInParent<BusRushCharacter>();

				if (rules != null &&
				    character != null &&
				    rules.characterToPlayerInfo[character].id != ownerId)
				{
					// The message goes out before the host applies the effect locally; clients
					// rebuild the same call from the id.
					SendCharacterActivation(rules.characterToPlayerInfo[character].id);
					ActivateOnCharacter(character);

					m_used = true;
				}
			}
		}

		protected virtual void SendCharacterActivation(string characterId)
		{
			if (network.isHost)
			{
				// Layout is the code byte 101, then the character id as a length-prefixed string,
				// inside a fixed 19-byte buffer; the whole buffer is sent reliably to everyone,
				// with unused bytes left zero.
				byte[] data = new byte[19];

				System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
				System.IO.BinaryWriter writer = new System.IO.BinaryWriter(ms);

				writer.Write((byte)BananaPickupMessage.ActivateOnCharacter);
				writer.Write(characterId);

				writer.Close();

				this.network.Send(this.sharedMessageId, data, true, clientIdTarget: "broadcast");
			}
		}

		protected override bool ProcessMultiplayerPickupMessage(byte[] data)
		{
			// The base handler is tried first; only when it reports the code unhandled is the
			// first byte read again as a banana code.
			bool processed = base.ProcessMultiplayerPickupMessage(data);

			if(processed)
			{
				return true;
			}

			System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
			System.IO.BinaryReader reader = new System.IO.BinaryReader(ms);

			BananaPickupMessage msg = (BananaPickupMessage)reader.ReadByte();

			switch(msg)
			{
				case BananaPickupMessage.ActivateOnCharacter:
				{
					// The host has already applied the effect in OnTriggerEnter, so only clients
					// read the id and apply it.
					if(!network.isHost)
					{
						string characterId = reader.ReadString();
						BusRushCharacter character = MultiplayerGameRules.current.idToCharacter[characterId];
						ActivateOnCharacter(character);
					}

					processed = true;
				}
				break;
			}

			reader.Close();

			return processed;
		}

		/// <summary>
		/// Detaching the source lets the sound outlive the banana; it is removed 2 s later.
		/// </summary>
		public void PlaySound(AudioSource audioSource)
        {
            audioSource.enabled = true;
            audioSource.transform.parent = null;
            audioSource.Play();

            Destroy(audioSource.gameObject, 2f);
        }

	}
}
