/*
 * Holds a player's three equipped pickups and decides which one they get and when it fires across
 * the network. On PickupGrabbed, the side in charge of the player rolls a slot weighted by
 * position-based chances. That side is the local client, a host that also plays, or the host for a
 * bot. On PickupUsed it sends an ActivatePickup message and activates locally; receivers activate
 * the same slot with the same sync id. Both paths increment m_syncTimeStamp, keeping ids in step.
 * Start must run before any event is handled, since it fills the pickup and chance tables.
 */
using PrinoNex;
using PrinoNex.UNet;
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BR.Multiplayer
{
    public class PickupHandler : NetworkEntityComponent
    {

        protected BusRushCharacter m_character;
        protected NetworkPlayerInfo m_networkPlayerInfo;

        private PowerupGrabEffect m_grabEffect;

        /// <summary>
        /// Rows are player positions 0 to 2, columns are equipped slots 0 to 2, matching
        /// m_equippedPickups.
        /// </summary>
        private PickupChanceConfig[][] m_pickupChances;
        private MultiplayerPickup[] m_equippedPickups;

        /// <summary>
        /// -1 means nothing is held; any value outside 0 to 2 makes actualPickup null.
        /// </summary>
        private sbyte m_actualPickupIndex = -1;

        /// <summary>
        /// Counter appended to pickup sync ids, incremented on every activation, sent or received.
        /// Successive pickups of one client therefore get distinct ids such as "pickup" + clientId
        /// + "0", then "1".
        /// </summary>
        private int m_syncTimeStamp;

        private MultiplayerGameRules m_gameRules;

        protected NetworkPlayerInfo networkPlayerInfo
        {
            get
            {
                if (m_networkPlayerInfo == null)
                {
                    // Cached on first use; needs m_gameRules, which Start sets.
                    m_networkPlayerInfo = m_gameRules.characterToPlayerInfo[m_character];
                }
                return m_networkPlayerInfo;
            }
        }

        public MultiplayerPickup actualPickup
        {
            get
            {
                if (m_actualPickupIndex < 0 || m_actualPickupIndex > 2) return null;
                return m_equippedPickups[m_actualPickupIndex];
            }
        }

        private enum PickupHandlerMessage
        {
            ActivatePickup
        }

        // Use this for initialization
        void Awake()
        {
            m_character = GetComponent<BusRushCharacter>();
            m_pickupChances = new PickupChanceConfig[3][];

            for (int i = 0; i < 3; i++)
            {
                m_pickupChances[i] = new PickupChanceConfig[3];
            }

            m_grabEffect = m_character.GetComponentInChildren<PowerupGrabEffect>();
            if (m_grabEffect == null)
            {
                m_grabEffect = (Instantiate(Resources.Load("Effects/PickupGrabEffect"), m_character.transform, false) as GameObject).GetComponent<PowerupGrabEffect>();
            }
        }

        void Start()
        {
            m_syncTimeStamp = 0;
            // Every peer builds the same id from the client id, so handlers for one player on
            // different peers exchange messages on one channel.
            sharedMessageId = "pickupHandler" + clientId;
            RegisterToNetwork();
            var playerInfo = MultiplayerSessionManager.currentSession.GetPlayerInfo(clientId);

            m_gameRules = MultiplayerGameRules.current;

            m_equippedPickups = new MultiplayerPickup[3];
            for (int i = 0; i < 3; i++)
            {
                // Each equipped type must be in the prefab list and have an entry in all three
                // chance tables; First throws when no entry matches.
                m_equippedPickups[i] = m_gameRules.prefabList.m_serializedMultiplayerPickups.Find(x => x.type == playerInfo.equippedPickups[i]);
                m_pickupChances[0][i] = m_gameRules.firstPlacePickupChances.First(x => x.pickupType == m_equippedPickups[i].type);
                m_pickupChances[1][i] = m_gameRules.secondPlacePickupChances.First(x => x.pickupType == m_equippedPickups[i].type);
                m_pickupChances[2][i] = m_gameRules.thirdPlacePickupChances.First(x => x.pickupType == m_equippedPickups[i].type);
            }

            Messenger.AddListener<string>(MultiplayerEvents.PickupEvents.PickupGrabbed, OnPickupGrabbed);
            Messenger.AddListener<string>(MultiplayerEvents.PickupEvents.PickupUsed, OnPickupUsed);
        }

        private void OnDestroy()
        {
            UnregisterToNetwork();
            Messenger.RemoveListener<string>(MultiplayerEvents.PickupEvents.PickupGrabbed, OnPickupGrabbed);
            Messenger.RemoveListener<string>(MultiplayerEvents.PickupEvents.PickupUsed, OnPickupUsed);
        }

        private void OnPickupGrabbed(string clientId)
        {
            // Only the peer in charge of this player rolls the pickup: a host that also plays, a
            // client for its own player, or the host for a bot.
            if (uNetwork.isHostLocal || (!network.isHost && this.clientId == network.localClientId) || (network.isHost && networkPlayerInfo.isBot))
            {
                if (clientId == this.clientId)
                {
                    m_actualPickupIndex = GetPickupIndex();
                    if (!networkPlayerInfo.isBot)
                    {
                        // Bots get no PickupEquipped broadcast.
                        Messenger.Broadcast(MultiplayerEvents.PickupEvents.PickupEquipped, actualPickup.type);
                    }
                    m_grabEffect.Play();
                }
            }
        }

        private sbyte GetPickupIndex()
        {
            //Default pickup index will be random if no other case matches
            sbyte pickupIndex = (sbyte)UnityEngine.Random.Range(0, m_equippedPickups.Length);
            int playerPosition = this.networkPlayerInfo.playerPosition;

            // Weighted roll over the three slots for the player's position. Example: chances 50,
            // 30, 20 sum to 100; a roll of 65 passes 50, falls under 80 and picks slot 1.
            float totalChance = 0;
            for (int i = 0; i < 3; i++)
            {
                totalChance += m_pickupChances[playerPosition][i].chance;
            }

            float value = UnityEngine.Random.value * totalChance;
            totalChance = 0;

            for (sbyte i = 0; i < 3; i++)
            {
                totalChance += m_pickupChances[playerPosition][i].chance;
                // i == 2 makes the last slot catch any roll the sums miss. With a total of zero,
                // value is 0, no sum exceeds it, and slot 2 is picked.
                if (value < totalChance || i == 2)
                {
                    pickupIndex = i;
                    break;
                }
            }

            return pickupIndex;
        }

        private void SendPickupActivation(sbyte pickupIndex, string pickupSyncId)
        {
            // Fixed buffer: one byte for the type, one for the index, then the string with its
            // length prefix. An ASCII id under 128 characters needs 3 + length bytes, leaving one
            // trailing zero byte; a longer encoding does not fit the non-expandable stream.
            byte[] syncData = new byte[3 + pickupSyncId.Length + 1];// ReturnByte + bytes to pickupSyncId

            MemoryStream ms = new MemoryStream(syncData);
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((byte)PickupHandler.PickupHandlerMessage.ActivatePickup);
            bw.Write(pickupIndex);
            bw.Write(pickupSyncId);
            bw.Close();

            network.Send(sharedMessageId, syncData, true, "broadcast");
        }

        public override void OnNetworkMessageReceived(string senderClientId, byte[] data)
        {
            MemoryStream memoryStream = new MemoryStream(data);
            BinaryReader binaryReader = new BinaryReader(memoryStream);

            var messageType = (PickupHandler.PickupHandlerMessage)binaryReader.ReadByte();

            switch (messageType)
            {
                case PickupHandlerMessage.ActivatePickup:
                    // The received index is set only long enough to resolve actualPickup, then
                    // cleared so this peer holds nothing afterwards.
                    m_actualPickupIndex = binaryReader.ReadSByte();
                    string pickupSyncId = binaryReader.ReadString();
                    MultiplayerPickup receivedPickup = actualPickup;
                    if (receivedPickup != null)
                    {
                        receivedPickup.ActivatePickup(this, pickupSyncId);
                        // Counting here keeps this peer's m_syncTimeStamp equal to the sender's.
                        m_syncTimeStamp++;
                    }
                    m_actualPickupIndex = -1;
                    break;
            }
        }

        private void OnPickupUsed(string id)
        {
            // Unlike OnPickupGrabbed, any non-host passes this check; the id comparison below
            // limits it to this handler's own player.
            if (uNetwork.isHostLocal ||
                (!network.isHost) ||
                ((network.isHost) && (networkPlayerInfo.isBot)))
            {
                if (id == clientId)
                {
                    if (actualPickup != null)
                    {
                        string pickupSyncId = "pickup" + clientId + m_syncTimeStamp.ToString();
                        // The message goes out before local activation, and both carry the same
                        // sync id, so every peer names the spawned pickup the same.
                        SendPickupActivation(m_actualPickupIndex, pickupSyncId);
                        actualPickup.ActivatePickup(this, pickupSyncId);

                        m_syncTimeStamp++;
                    }
                    // Cleared even when nothing was held, so each use consumes the slot.
                    m_actualPickupIndex = -1;
                }
            }
        }
    }

}
