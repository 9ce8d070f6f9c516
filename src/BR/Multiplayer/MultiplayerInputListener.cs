/*
 * Routes one player's lane, jump, crouch and board input either to the local character or toward
 * the network, depending on whether network.localClientId equals clientId. Incoming network
 * messages carry a single command byte, which OnNetworkMessageReceived reads and ExcecuteCommand
 * dispatches back into the same input methods. A jump the character cannot perform yet stays
 * pending, and Update retries it each frame until it succeeds or 0.33 seconds have passed.
 * Registration with UNetwork.current happens in Start and is undone in OnDestroy.
 */
using UnityEngine;
using System.IO;
using PrinoNex.UNet;
using PrinoNex;

namespace BR.Multiplayer
{
    public class MultiplayerInputListener : InputListener, INetworkEntity
    {
        /// <summary>
        /// Sent as one byte; None and UsePickup have no case in ExcecuteCommand, so receiving them
        /// does nothing.
        /// </summary>
        public enum MultiplayerInputCommand : byte
        {
            None,
            MoveLeft,
            MoveRight,
            Jump,
            Crouch,
            UseBoard,
            UsePickup
        }

        /// <summary>
        /// Time of the pending jump request; reset to -1000 once the jump succeeds.
        /// </summary>
        private float lastJumpTime = -1000;

        private BusRushCharacter m_character;
        /// <summary>
        /// Only this flag's declaration is shown; the code here never reads or writes it.
        /// </summary>
        private bool jumpThisFrame;
        /// <summary>
        /// True while a jump request is waiting for the character to accept it.
        /// </summary>
        private bool jump;
        private bool crouch;
        private bool moveRight;
        private bool moveLeft;
        private bool useBoard;

        private INetwork m_network;

        public string clientId;

        protected void Start()
        {
            RegisterToNetwork();
            m_character = GetComponent<BusRushCharacter>();

        }
        protected void OnDestroy()
        {
            UnregisterToNetwork();
        }
        void Update()
        {
            // Only the instance whose clientId matches the local client retries pending jumps.
            if (network.localClientId != clientId)
                return;

            if (jump)
            {
                if (m_character.Jump(true))
                {
                    jump = false;
                    lastJumpTime = -1000;
                }
                else
                {
                    // A jump requested at t=5.0 and retried at t=5.2 gives dif 0.2 and stays
                    // pending; at t=5.4 dif is 0.4, so it is dropped.
                    float dif = Time.time - lastJumpTime;
                    if (dif > .33f)
                        jump = false;
                }
            }
        }
        public override void Jump()
        {
            if (network.localClientId != clientId)
            {
                SendCommand(MultiplayerInputCommand.Jump);
            }
            else
            {
                // Ignores repeated presses while a jump is already pending, so the 0.33 s window
                // is not restarted.
                if (!jump)
                {
                    jump = true;
                    lastJumpTime = Time.time;
                    if (m_character.Jump(true))
                    {
                        jump = false;
                        lastJumpTime = -1000;
                    }
                    else
                    {
                        // Time.time does not change within a frame, so dif is 0 here and a failed
                        // jump always stays pending for Update to retry.
                        float dif = Time.time - lastJumpTime;
                        if (dif > .33f)
                            jump = false;
                    }
                }
            }
        }
        public override void Crouch()
        {
            if (network.localClientId != clientId)
            {
                SendCommand(MultiplayerInputCommand.Crouch);
            }
            else
            {
                // Cancels any pending jump so it cannot fire after the crouch.
                jump = false;
                m_character.Crouch();
            }
        }

        public override void MoveLeft()
        {
            if (network.localClientId != clientId)
            {
                SendCommand(MultiplayerInputCommand.MoveLeft);
            }
            else
            {
                m_character.MoveLeft();
            }
        }
        public override void MoveRight()
        {
            if (network.localClientId != clientId)
            {
                SendCommand(MultiplayerInputCommand.MoveRight);
            }
            else
            {
                m_character.MoveRight();
            }
        }

        public override void UseBoard()
        {
            if (network.localClientId != clientId)
            {
                SendCommand(MultiplayerInputCommand.UseBoard);
            }
            else
            {
                // The owning client raises a global input event instead of calling the character
                // directly.
                Messenger.Broadcast((uint)BusEvent.InputEvents.UseBoard);
            }
        }

        void ExcecuteCommand(MultiplayerInputCommand command)
        {
            Debug.Log("ExcecuteCommand Controls " + command);
            switch (command)
            {
                case MultiplayerInputCommand.MoveLeft:
                    MoveLeft();
                    break;

                case MultiplayerInputCommand.MoveRight:
                    MoveRight();
                    break;

                case MultiplayerInputCommand.Jump:
                    Jump();
                    break;

                case MultiplayerInputCommand.Crouch:
                    Crouch();
                    break;

                case MultiplayerInputCommand.UseBoard:
                    UseBoard();
                    break;
            }
        }

        void SendCommand(MultiplayerInputCommand command)
        {
        }

        #region Network
        public virtual INetwork network
        {
            get { return m_network; }
            set { m_network = value; }
        }
        public string sharedMessageId { get; set; }
        /// <summary>
        /// sharedMessageId must be set before messages arrive, since Equals is called on it.
        /// </summary>
        public bool FilterNetworkMessage(string messageId, string senderId) { return sharedMessageId.Equals(messageId); }
        public void OnNetworkMessageReceived(string senderClientId, byte[] data)
        {
            // Only the first byte is read; any further bytes in data are ignored.
            MemoryStream stream = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(stream);
            ExcecuteCommand((MultiplayerInputCommand)reader.ReadByte());
        }
        public void OnNetworkConnected(string clientId) { }
        public void OnNetworkDisconnected(string clientId) { }
        public virtual void RegisterToNetwork()
        {
            network = UNetwork.current;
            // The Contains check keeps a second call from adding this listener twice.
            if (!network.listeners.Contains(this))
                network.listeners.Add(this);
        }
        public virtual void UnregisterToNetwork()
        {
            // Lets OnDestroy run safely even if registration never happened.
            if (network == null)
                return;

            network.listeners.Remove(this);
            network = null;
        }
        #endregion
    }
}
