using System.Collections.Generic;

namespace PrinoNex
{
    public interface INetwork
    {
        bool isConnected { get; }

        /// <summary>
        /// Writable, so the host role can be set from outside the implementation.
        /// </summary>
        bool isHost { get; set; }

        List<string> connectedClients { get; }

        List<INetworkEntity> listeners { get; set;}

        string localClientId { get; }


        /// <summary>
        /// Initializes the Network. Must be called once at initialization.
        /// </summary>
        void Init();

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="messageId">Message identifier.</param>
        /// <param name="data">Data.</param>
        /// <param name="reliable">True if the message must reach the receiver with no errors</param>
        /// <param name="clientIdTarget">Destination, 'broadcast' for message to all clients, 'server' for sending mensages to server(host)</param>
        void Send(string messageId, byte[] data, bool reliable, string clientIdTarget = "broadcast");

        void Disconnect();

        void Connect(string address, int port);
    }

}
