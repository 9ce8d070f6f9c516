/*
 * Network listener: filters messages by id and sender, takes payload bytes, and hears client
 * connects and disconnects.
 */
namespace PrinoNex
{
    public interface INetworkEntity
    {
        string sharedMessageId { get; }

        bool FilterNetworkMessage(string messageId, string senderId);

        void OnNetworkMessageReceived(string senderClientId, byte[] data);

        void OnNetworkConnected(string clientId);

        void OnNetworkDisconnected(string clientId);
    }
}
