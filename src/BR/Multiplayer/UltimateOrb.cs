/*
 * Ultimate orb: a ground-level projectile that drifts sideways toward the path's lane 0 and stuns
 * every other player it passes through. ActivatePickup, called on the equipped prefab, spawns a
 * copy at the owner's x and z with y at 0, aims it along the path and sets its velocity. Only the
 * host resolves hits, each collider once, sending the target's id before applying the stun.
 * Clients apply the same stun when the message arrives. Unlike a rocket, the orb survives hits,
 * and every peer removes it after m_duration.
 */
using PrinoNex;
using PrinoNex.UNet;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;

namespace BR.Multiplayer
{
    public class UltimateOrb : MultiplayerPickup
    {
        /// <summary>
        /// Created on first access so callers always get a list.
        /// </summary>
        private List<Collider> hitColliders
        {
            get
            {
                if (m_hitColliders == null)
                {
                    m_hitColliders = new List<Collider>();
                }
                return m_hitColliders;
            }

            set
            {
                m_hitColliders = value;
            }
        }

        private enum UltimateOrbPickupMessage
        {
            ActivateOnCharacter = 101
        }

        [SerializeField]
        private float m_height = 2.5f;
        [SerializeField]
        private Vector3 m_adjustSpeed = new Vector2(2f, 15f);
        [SerializeField] private float m_speed;
        [SerializeField]
        private LightningBolt m_lightningBoltPrefab;

        [SerializeField]
        private float m_stunDuration = 1f;
        /// <summary>
        /// Indexed by player position 0 to 2 and multiplied into the stun duration.
        /// </summary>
        [SerializeField]
        private float[] m_effectDurationModifiers = new float[] { 1, 0.75f, 0.5f };
        [SerializeField]
        private float m_duration = 10f;
        private List<Collider> m_hitColliders;

        private float x;

        private IEnumerator Start()
        {
            base.Start();

            yield return null;

            // The lifetime timer runs on every peer, starting one frame after Start.
            this.WaitAndCall(DestroyObject, m_duration);
        }

        private void DestroyObject()
        {
            Destroy(this.gameObject);
        }

        private void Update()
        {
            // Path point on lane 0 at the orb's own distance along the path; only its x is used.
            // Example: an orb 1 unit off at speed 2 closes the gap in 0.5 seconds, and MoveTowards
            // stops at the target instead of overshooting.
            Vector3 bottomPoint = PathController.Instance.GetPositionLaneIndex(PathController.Instance.GetDistance(transform.position), 0);

            x = Mathf.MoveTowards(transform.position.x, bottomPoint.x, m_adjustSpeed.x * Time.deltaTime);
            transform.position = new Vector3(x, transform.position.y, transform.position.z);
        }

        protected override void OnTriggerEnter(Collider other)
        {
            if (!network.isHost)
            {
                return;
            }

            // Each collider is processed once, so each player is hit at most once per orb, and the
            // orb keeps going after a hit.
            if (hitColliders.Contains(other))
            {
                return;
            }

            hitColliders.Add(other);

            // Colliders of any tag are recorded above, but only non-trigger player colliders other
            // than the owner's are hit.
            if (other.CompareTag("Player") && !other.isTrigger)
            {
                GameObject character = other.gameObject;
                var gr = MultiplayerGameRules.current;
                var characterComponent = character.GetComponentInParent<BusRushCharacter>();
                if (gr != null && characterComponent != null && gr.characterToPlayerInfo[characterComponent].id != ownerId)
                {
                    SendCharacterActivation(gr.characterToPlayerInfo[characterComponent].id);
                    ActivateOnCharacter(characterComponent);
                }
            }
        }

        public override MultiplayerPickup ActivatePickup(PickupHandler handler, string pickupId)
        {
            UltimateOrb instance = Instantiate(this.gameObject).GetComponent<UltimateOrb>();
            var pickupOwner = handler.GetComponent<BusRushCharacter>();
            var pathDirection = PathController.Instance.GetDirection(pickupOwner.currentDistance);
            instance.transform.position = new Vector3(pickupOwner.transform.position.x, 0, pickupOwner.transform.position.z);
            instance.transform.forward = pathDirection;
            instance.GetComponent<Rigidbody>().velocity = instance.transform.forward * m_speed;
            instance.sharedMessageId = pickupId;
            instance.ownerId = handler.clientId;
            instance.clientId = handler.clientId;
            Messenger.Broadcast(MultiplayerEvents.GUIEvents.ShowTargetIndicator, instance.transform);
            return instance;
        }

        protected virtual void SendCharacterActivation(string characterId)
        {
            if (network.isHost)
            {
                // 19 bytes: a type byte, a one-byte length prefix and the id, so ids must be ASCII
                // and at most 17 characters. Shorter ids leave trailing zeros.
                byte[] data = new byte[2 + 17];
                MemoryStream ms = new MemoryStream(data);
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)UltimateOrbPickupMessage.ActivateOnCharacter);
                bw.Write(characterId);
                bw.Close();
                network.Send(sharedMessageId, data, true, "broadcast");
            }
        }

        private void ActivateOnCharacter(BusRushCharacter character)
        {
            MultiplayerGameRules gr = MultiplayerGameRules.current;
            if (!network.isHost || uNetwork.isHostLocal)
            {
                // The lightning bolt from orb to character is drawn only on peers that render the
                // game.
                m_lightningBoltPrefab.CreateInstance(transform, character.transform, 0.5f);
            }

            Bubble bubble = character.GetComponentInChildren<Bubble>();
            if (bubble == null)
            {
                NetworkPlayerInfo npi = gr.characterToPlayerInfo[character];
                int playerPosition = (int)npi.playerPosition;
                gr.ApplySpeedMultiplier(npi.id, "smStun" + npi.id, 0, 0, m_stunDuration * m_effectDurationModifiers[playerPosition], true, "host", -1);

                character.armature.Stun(true);
                character.WaitAndCall(() => character.armature.Stun(false), m_stunDuration * m_effectDurationModifiers[playerPosition]);
                // The floor effect appears only on clients and lasts the stun time capped at 3
                // seconds, e.g. 0.75 seconds for position index 1 with a 1 second stun.
                if (!network.isHost)
                {
                    GameObject effect = Instantiate<GameObject>(Resources.Load<GameObject>("Effects/FloorObrEffect"), character.transform.position, Quaternion.identity);
                    Destroy(effect, Mathf.Min(m_stunDuration * m_effectDurationModifiers[playerPosition], 3));
                }

                Messenger.Broadcast(MultiplayerEvents.CharacterEvents.Stunned, character);
            }
            else
            {
                if (network.isHost)
                {
                    // A bubble absorbs the hit; the host ends it by setting its duration to 0.
                    bubble.SetDuration(0);
                }
            }
        }

        protected override bool ProcessMultiplayerPickupMessage(byte[] data)
        {
            var b = base.ProcessMultiplayerPickupMessage(data);
            if (b)
            {
                return true;
            }

            MemoryStream ms = new MemoryStream(data);
            BinaryReader br = new BinaryReader(ms);
            UltimateOrbPickupMessage messageType = (UltimateOrbPickupMessage)br.ReadByte();
            switch (messageType)
            {
                case UltimateOrbPickupMessage.ActivateOnCharacter:
                    // Only clients apply the received hit; the host already applied it when it
                    // detected the collision.
                    if (!network.isHost)
                    {
                        string characterId = br.ReadString();
                        this.ActivateOnCharacter(MultiplayerGameRules.current.idToCharacter[characterId]);
                    }
                    return true;
            }
            br.Close();
            return b;
        }
    }

}
