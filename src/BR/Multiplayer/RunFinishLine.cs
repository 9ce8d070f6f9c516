/*
 * Tracks the order in which players cross the finish line. On the host, a player's first touch
 * appends them to podium and broadcasts the whole podium as a count byte followed by client ids.
 * The host also raises CharacterReachedFinishLine locally. Clients rebuild the same ordered list
 * by matching the received ids against the synchronizers in the scene.
 */
using System.Collections.Generic;
using PrinoNex.UNet;
using UnityEngine;
using System.IO;

namespace BR.Multiplayer 
{
    [RequireComponent(typeof(Collider))]
    public class RunFinishLine : NetworkEntityComponent
    {

        /// <summary>
        /// Entry order is finishing order; entries are only ever added, never removed.
        /// </summary>
        private List<MultiplayerBusRushCharacterSynchronizer> m_podium = new List<MultiplayerBusRushCharacterSynchronizer>();

        public List<MultiplayerBusRushCharacterSynchronizer> podium
        {
            get
            {
                return m_podium;
            }
        }

        // Use this for initialization
        void Start()
        {
            RegisterToNetwork();
        }

        private void OnDestroy()
        {
            UnregisterToNetwork();
        }

        void OnTriggerEnter(Collider other)
        {
            if (network.isHost && other.CompareTag("Player"))
            {
                var character = other.GetComponentInParent<MultiplayerBusRushCharacterSynchronizer>();

                // Repeated trigger contacts by a player already on the podium are ignored.
                if (!podium.Contains(character))
                {
                    podium.Add(character);
                    
                    SendNetworkPodiumState();
                    SendLocalPodiumState(other.GetComponentInParent<BusRushCharacter>());
                }
            }
        }

        private void SendLocalPodiumState(BusRushCharacter character)
        {
            Messenger.Broadcast(MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, character);
        }

        private void SendNetworkPodiumState()
        {
            var stream = new MemoryStream(32);
            var writer = new BinaryWriter(stream);

            // The count is one byte, so this message can describe at most 255 entries.
            writer.Write((byte)podium.Count);
            foreach (var character in podium)
            {
                writer.Write(character.clientId);
            }

            writer.Flush();
            writer.Close();

            // ToArray returns only the written bytes, not the 32-byte starting capacity.
            network.Send(sharedMessageId, stream.ToArray(), false, "broadcast");
        }

        public override void OnNetworkMessageReceived(string senderClientId, byte[] data)
        {
            if (!network.isHost)
            {
                var reader = new BinaryReader(new MemoryStream(data));

                byte podiumCount = reader.ReadByte();
                if (podiumCount > 0)
                {
                    // Each message carries the full podium, so a client that missed an earlier one
                    // catches up. The Contains check keeps re-sent entries from being added twice.
                    var all = GameObject.FindObjectsOfType<MultiplayerBusRushCharacterSynchronizer>();
                    for (byte i = 0; i < podiumCount; i++)
                    {
                        var id = reader.ReadString();

                        foreach (var character in all)
                        {
                            if (character.clientId.Equals(id))
                            {
                                if (!podium.Contains(character))
                                {
                                    podium.Add(character);
                                }
                            }
                        }
                    }
                }

                reader.Close();
            }
        }
    }
}
