/*
 * Rocket projectile fired forward along the path from its owner. ActivatePickup, called on the
 * equipped prefab, spawns a copy one unit above the owner, aims it along the path and gives it
 * velocity. The host alone drives the rocket. It sends position updates every half second, removes
 * the rocket after m_duration, and resolves collisions by stunning a non-owner player or
 * destroying an obstacle. Each outcome is broadcast with a message id from 101, and other peers
 * handle it in ProcessMultiplayerPickupMessage to play the same sound and effect.
 */
using PrinoNex;
using PrinoNex.UNet;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BR.Multiplayer
{
    public class Rocket : MultiplayerPickup
    {
        private enum RocketPickupMessage
        {
            ActivateOnCharacter = 101,
            ActivateOnObstacle = 102,
            ActivateOnOther = 103
        }

        [SerializeField]
        private float m_duration = 5f;
        [SerializeField]
        private float m_stunDuration = 1f;
        [SerializeField]
        private float[] m_effectDurationModifiers = new float[] { 1, 0.75f, 0.5f }; //For 1st, 2nd and 3rd position

        [SerializeField] private float m_speed;

        [SerializeField] private AudioSource m_audioSourceHitObtacles;
        [SerializeField] private AudioSource m_audioSourceHitPlayer;

        [SerializeField] private GameObject m_effectHitObstacles;
        [SerializeField] private GameObject m_effectHitPlayer;

        [SerializeField] private LayerMask m_floorLayers;

        private float m_elapsedTime;
        /// <summary>
        /// Seconds between position syncs, counted in unscaled time so the sync rate does not
        /// follow the time scale.
        /// </summary>
        private float m_syncTime = 0.5f;
        private float m_distanceFromFloor = 1f;

        private IEnumerator Start()
        {
            base.Start();

            m_elapsedTime = 0f;

            // The lifetime timer starts one frame after Start and only on the host; other peers
            // remove the rocket when the obstacle message arrives.
            yield return null;

            if (network.isHost)
            {
                this.WaitAndCall(DestroyObject, m_duration);
            }
        }

        private void Update()
        {
            if (network.isHost)
            {
                m_elapsedTime += Time.unscaledDeltaTime;

                if (m_elapsedTime >= m_syncTime)
                {
                    SendPositionAndVelocity();
                    m_elapsedTime = 0;
                }
            }
        }

        private void DestroyObject()
        {
            Destroy(this.gameObject);
            // Destroy takes effect at the end of the frame, so the position read here is still the
            // rocket's final one. Sending it makes clients play the obstacle hit at the point
            // where the rocket expired.
            SendObstacleActivation(this.transform.position);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override MultiplayerPickup ActivatePickup(PickupHandler handler, string pickupId)
        {
            Rocket hobj = Instantiate(this.gameObject).GetComponent<Rocket>();
            var pickupOwner = handler.GetComponent<BusRushCharacter>();
            // Lane 0 path point at the owner's distance, with x and y replaced by the owner's, so
            // the rocket starts one unit above the owner.
            var pathPosition = PathController.Instance.GetPosition(pickupOwner.currentDistance, lane: 0);
            pathPosition.x = pickupOwner.transform.position.x;
            pathPosition.y = pickupOwner.transform.position.y + 1;
            var pathDirection = PathController.Instance.GetDirection(pickupOwner.currentDistance);
            hobj.transform.position = pathPosition;
            hobj.transform.forward = pathDirection;
            // Velocity is set once here; the Rigidbody carries the rocket from this point.
            hobj.GetComponent<Rigidbody>().velocity = hobj.transform.forward * m_speed;
            hobj.sharedMessageId = pickupId;
            hobj.ownerId = handler.clientId;
            hobj.clientId = handler.clientId;

            Messenger.Broadcast(MultiplayerEvents.GUIEvents.ShowWarningIndicator, hobj.transform);
            return hobj;
        }

        private void ActivateOnCharacter(BusRushCharacter character)
        {
            MultiplayerGameRules gr = MultiplayerGameRules.current;

            // Sound and hit effect play only on peers that render the game: clients, and a host
            // that also plays.
            if (!network.isHost || uNetwork.isHostLocal)
            {
                PlaySound(m_audioSourceHitPlayer);
                InstantiateEffect(m_effectHitPlayer);
            }

            // A Bubble under the character absorbs the hit: there is no stun, and the host ends
            // the bubble by setting its duration to 0.
            Bubble bubble = character.GetComponentInChildren<Bubble>();
            if (bubble == null)
            {
                NetworkPlayerInfo npi = gr.characterToPlayerInfo[character];
                int playerPosition = (int)npi.playerPosition;
                // Example: a 1 second stun at position index 2 gives a zero speed multiplier for
                // 0.5 seconds, and the armature is unstunned after the same 0.5 seconds.
                gr.ApplySpeedMultiplier(npi.id, "smStun" + npi.id, 0, 0, m_stunDuration * m_effectDurationModifiers[playerPosition], true, "host", -1);

                character.armature.Stun(true);
                character.WaitAndCall(() => character.armature.Stun(false), m_stunDuration * m_effectDurationModifiers[playerPosition]);

                Messenger.Broadcast(MultiplayerEvents.CharacterEvents.Stunned, character);
            }
            else
            {
                if (network.isHost)
                {
                    bubble.SetDuration(0);
                }
            }

            // The rocket is consumed by every character hit, bubble or not.
            Destroy(gameObject);
        }

        protected override void OnTriggerEnter(Collider other)
        {
            if (!network.isHost)
            {
                return;
            }

            // Trigger colliders on players are skipped, and the owner cannot hit itself.
            if (other.CompareTag("Player") && !other.isTrigger)
            {
                GameObject character = other.gameObject;
                var gr = MultiplayerGameRules.current;
                var characterComponent = character.GetComponentInParent<BusRushCharacter>();
                if (gr != null && characterComponent != null && gr.characterToPlayerInfo[characterComponent].id != ownerId)
                {
                    // The host sends the target id first, then applies the hit itself.
                    SendCharacterActivation(gr.characterToPlayerInfo[characterComponent].id);
                    ActivateOnCharacter(characterComponent);
                }
            }
            else if (other.CompareTag("Obstacle"))
            {
                // Obstacle hits remove both the rocket and the obstacle's ObstacleController
                // object. The crash effect runs on the host only when it also plays.
                Destroy(gameObject);

                SendObstacleActivation(transform.position);

                ObstacleController oc = other.GetComponentInParent<ObstacleController>();

                if (oc != null)
                {
                    if (uNetwork.isHostLocal)
                    {
                        CrashEffect.instance.Play(oc.gameObject.GetAllColliderBounds());
                    }
                    Destroy(oc.gameObject);
                }
            }
        }

        protected virtual void SendObstacleActivation(Vector3 position)
        {
            if (network.isHost)
            {
                // 14 bytes: one type byte and three 4-byte floats use 13, and the last byte stays
                // zero.
                byte[] data = new byte[14];
                MemoryStream ms = new MemoryStream(data);
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)RocketPickupMessage.ActivateOnObstacle);

                bw.Write(position.x);
                bw.Write(position.y);
                bw.Write(position.z);
                bw.Close();
                network.Send(sharedMessageId, data, true, "broadcast");
            }
        }

        protected virtual void SendCharacterActivation(string characterId)
        {
            if (network.isHost)
            {
                // One type byte, one length-prefix byte and one byte per character, so the id must
                // be ASCII and under 128 characters to fit.
                byte[] data = new byte[2 + characterId.Length];
                MemoryStream ms = new MemoryStream(data);
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)RocketPickupMessage.ActivateOnCharacter);
                bw.Write(characterId);
                bw.Close();
                network.Send(sharedMessageId, data, true, "broadcast");
            }
        }

        protected override bool ProcessMultiplayerPickupMessage(byte[] data)
        {
            // The base handler sees every message first; only if it declines is the first byte
            // read as a RocketPickupMessage.
            var b = base.ProcessMultiplayerPickupMessage(data);
            if (b)
            {
                return true;
            }

            MemoryStream ms = new MemoryStream(data);
            BinaryReader br = new BinaryReader(ms);
            RocketPickupMessage messageType = (RocketPickupMessage)br.ReadByte();
            switch (messageType)
            {
                case RocketPickupMessage.ActivateOnCharacter:
                    // Known types return true even where they are skipped, such as on a host that
                    // is not also a player, so they count as handled.
                    if (!network.isHost || uNetwork.isHostLocal)
                    {
                        string characterId = br.ReadString();
                        this.ActivateOnCharacter(MultiplayerGameRules.current.idToCharacter[characterId]);
                    }
                    return true;
                case RocketPickupMessage.ActivateOnObstacle:
                    if (!network.isHost || uNetwork.isHostLocal)
                    {
                        // The rocket is moved to the host's final position first, so the sound and
                        // effect spawn there.
                        transform.position = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

                        PlaySound(m_audioSourceHitObtacles);
                        InstantiateEffect(m_effectHitObstacles);

                        Destroy(gameObject);
                    }
                    return true;
            }
            br.Close();
            // Unknown types reach here with b false.
            return b;
        }

        /// <summary>
        /// Each of these hooks plays the matching sound and spawns the matching effect at the
        /// rocket's position.
        /// </summary>
        protected override void OnTriggerPlayer(Collider other)
        {
            PlaySound(m_audioSourceHitPlayer);
            InstantiateEffect(m_effectHitPlayer);
        }

        protected override void OnTriggerObstacle(Collider other)
        {
            base.OnTriggerObstacle(other);

            PlaySound(m_audioSourceHitObtacles);
            InstantiateEffect(m_effectHitObstacles);
            InstantiateCrashEffect(other);
        }

        protected override void OnTriggerOther(Collider other)
        {
            base.OnTriggerOther(other);

            PlaySound(m_audioSourceHitObtacles);
            InstantiateEffect(m_effectHitObstacles);
        }

        public void PlaySound(AudioSource audioSource)
        {
            audioSource.enabled = true;
            // Unparenting keeps the sound playing after the rocket is destroyed. The AudioSource's
            // object is removed two seconds later, so each source plays only once.
            audioSource.transform.parent = null;
            audioSource.Play();
            Destroy(audioSource.gameObject, 2);
        }

        public void InstantiateEffect(GameObject effect)
        {
            if (effect != null)
            {
                // Spawned unparented at the rocket's position, so the effect outlives the rocket.
                Instantiate(effect, this.transform.position, Quaternion.identity);
            }
        }

        public void InstantiateCrashEffect(Collider collider)
        {
            CrashEffect.instance.Play(collider);
        }
    }
}
