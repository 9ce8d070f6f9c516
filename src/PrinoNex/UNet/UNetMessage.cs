/*
 * A value type that bundles a sender id, target client ids, a message id and payload bytes. The
 * list and array are stored as the same references that were passed in.
 */
using System.Collections.Generic;

namespace PrinoNex.UNet
{
    public struct UNetMessage
    {
        public string senderClientId;
        public List<string> destinationClientIds;

        public string id;
        public byte[] data;

        public UNetMessage(string senderClientId, string id, byte[] data, List<string> destinationClients)
        {
            this.senderClientId = senderClientId;
            this.id = id;
            this.data = data;
            destinationClientIds = destinationClients;
        }
    }
}
