/*
 * Keeps a networked invincibility component for a fixed duration, then removes it on every peer.
 * Each peer counts down in Update, but only the host destroys its own copy. That destruction sends
 * a one-byte Destroy message, and peers that receive it destroy their copy too. ResetDuration
 * restarts the countdown.
 */
using System.IO;
using UnityEngine;

namespace BR.Multiplayer
{
    public class InvincibilityHandler : PrinoNex.UNet.NetworkEntityComponent
    {
        float m_timer;

        private BusRushCharacter m_character;

        [SerializeField]
        private float m_obstacleDestroyRadius = 10.0f;

        [SerializeField]
        private float m_duration = 10.0f;

        private void Start()
        {
            // The id is built from clientId, so the handlers for one client share a message
            // channel that is separate from other clients'.
            sharedMessageId = "invincibility_handler" + clientId;
        }

        void Awake()
        {
            m_character = GetComponent<BusRushCharacter>();
            m_timer = m_duration;
        }

        void Update()
        {

            // On a non-host peer the timer runs out with no effect, and the component waits for
            // the host's message.
            if (m_timer > 0.0f)
                m_timer -= Time.deltaTime;
            else
                RemoveInvincibility();


        }

        void OnDestroy()
        {
            if (network.isHost)
            {

                // The buffer holds two bytes, but only the first one, the message type, is
                // written; the second stays zero.
                byte[] data = new byte[2];

                MemoryStream memoryStream = new MemoryStream(data);
                BinaryWriter stream = new BinaryWriter(memoryStream);

                stream.Write((byte)MultiplayerInvincibilityMessage.Destroy);

                stream.Close();

                network.Send(sharedMessageId, data, true, "broadcast");
            }
            // Runs on every peer, however the component came to be destroyed.
            UnregisterToNetwork();
        }

        public void ResetDuration()
        {
            m_timer = m_duration;
        }

        public virtual void RemoveInvincibility()
        {
            if (network.isHost)
                Destroy(this);
        }

        enum MultiplayerInvincibilityMessage
        {
            Destroy
        }

        public override void OnNetworkMessageReceived(string senderClientId, byte[] data)
        {
            MemoryStream memoryStream = new MemoryStream(data);
            BinaryReader stream = new BinaryReader(memoryStream);
            // The first byte selects the message; values outside the enum match no case and are
            // ignored.
            MultiplayerInvincibilityMessage message = (MultiplayerInvincibilityMessage)stream.ReadByte();

            switch (message)
            {
                case MultiplayerInvincibilityMessage.Destroy:
                    {
                        // Destroys only this component, as the host does.
                        Destroy(this);
                        break;
                    }
            }

            stream.Close();
        }
    }
}
