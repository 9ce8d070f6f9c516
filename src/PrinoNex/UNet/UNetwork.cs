/*
 * Wraps Unity's low-level NetworkTransport as a star network in which one host relays messages
 * between clients. Each packet carries sender id, receiver id and message id strings, followed by
 * a length-prefixed payload. OnDataReceived sends control messages to internal handlers keyed by
 * message id and all other messages to registered INetworkEntity listeners, and the host forwards
 * non-control traffic on to its destination. The host gives each connecting client a string id,
 * announces it to that client and its peers, and then broadcasts the full client list, which
 * clients reconcile against their own. Update drains transport events every frame and, on clients,
 * samples round-trip time. Init must run first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace PrinoNex.UNet
{
    public class UNetwork : MonoBehaviour, INetwork
    {
        //Singleton instance.
        static UNetwork m_current = null;
        /// <summary>
        /// Finds the first UNetwork in the scene on first use and caches it. If none exists it
        /// returns null and searches again on the next access.
        /// </summary>
        public static UNetwork current
        {
            get
            {
                if (m_current == null)
                {
                    m_current = GameObject.FindObjectOfType<UNetwork>();
                }
                return m_current;
            }
        }

        /// <summary>
        /// OpenSocket clears and rebuilds this topology's channel list each time it opens a socket.
        /// </summary>
        [SerializeField]
        HostTopology m_topology;

        int m_port = -1;
        public int port { get { return m_port; } }
        /// <summary>
        /// Only Connect sets this. It stays -1 on a host that never connects out, and isConnected
        /// depends on it alone.
        /// </summary>
        int m_connectionId = -1;
        public bool isConnected { get { return m_connectionId != -1; } }

        /// <summary>
        /// Maps transport connection ids to client ids. On the host it covers every client. On a
        /// client it holds only its own id, stored by ReceiveClientId.
        /// </summary>
        Dictionary<int, string> m_connectedClientIdMap = 
            new Dictionary<int, string>();
        int m_clientSocketId = -1;

        List<INetworkEntity> m_listeners = new List<INetworkEntity>();
        public List<INetworkEntity> listeners { 
            get { return m_listeners; }
            set { m_listeners = value; } 
        }
        List<string> m_connectedClientIds = new List<string>();
        public List<string> connectedClients { get { return m_connectedClientIds; } }
        /// <summary>
        /// Assumes this client's own id is the first list entry, which ReceiveClientId adds. A
        /// host-local session reports a fixed name, and every other case gives an empty string.
        /// </summary>
        public string localClientId { get {
                return isConnected ?
                        m_connectedClientIds[0] : (m_isHostLocal ?
                            "playerLocal" : string.Empty); } }

        /// <summary>
        /// Control message ids mapped to their handlers. RegisterCallbacks fills it, and
        /// OnDataReceived checks it to tell control messages from game messages.
        /// </summary>
        Dictionary<string, Action<byte[], int>> m_callbacks =
            new Dictionary<string, Action<byte[], int>>();

        /// <summary>
        /// Set in OpenSocket. SendRawData picks a channel from the reliable flag, and the host
        /// reuses the incoming channel's reliability when it forwards.
        /// </summary>
        byte m_reliableChannelId;
        byte m_unrealiableChannelId;

        [SerializeField]
        bool m_uiDebug = false;

        [SerializeField]
        bool m_isHost = false;
        public bool isHost {
            get { return m_isHost; }
            set { m_isHost = value; }
        }
        [SerializeField]
        bool m_isHostLocal = false;
        public bool isHostLocal
        {
            get { return m_isHostLocal; }
            set { m_isHostLocal = value; }
        }

        float m_time;
        public float time { get { return m_time; } }

        bool m_initialized;
        public bool initialized { get { return m_initialized; } }

        /// <summary>
        /// One 4096-byte buffer is reused for every receive in Iterate, so received data is only
        /// valid until the next event is read.
        /// </summary>
        byte[] m_buffer;

        [SerializeField]
        float m_checkPingTime = 1.0f;
        float m_currentCheckPingTime = 0.0f;

        Vector2 m_scrollView = Vector2.zero;

        long m_pingSum = 0;
        long m_pingSamples = 0;
        /// <summary>
        /// Integer mean of the samples taken since the last Connect. Example: 250 ms summed over 3
        /// samples gives 83. A host always reports 0.
        /// </summary>
        public long averageRTT
        {
            get {
                return !isHost && isConnected && m_pingSamples > 0 ?
                    m_pingSum / m_pingSamples : 0;
            }
        }

        void Awake()
        {
            m_buffer = new byte[4096];
        }

        void OnDestroy()
        {
            ShutdownNetworkSafe();
        }

        void OnApplicationQuit()
        {
            ShutdownNetworkSafe();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Pausing drops a remote connection, while a host-local session keeps running.
            if(pauseStatus && !isHostLocal)
            {
                Disconnect();
            }
        }

        void OnGUI()
        {
            if (m_uiDebug)
            {
                GUILayout.BeginArea(
                    new Rect(2, 2, 200, 200),
                    "net_stats", GUI.skin.window);
                m_scrollView = GUILayout.BeginScrollView(
                    m_scrollView, GUILayout.Width(200), GUILayout.Height(200));
                GUILayout.Label(string.Format("connected_clients={0}",
                    string.Join(",", m_connectedClientIds.ToArray())));

                List<string> connectionsToReadable = new List<string>();
                foreach(KeyValuePair<int, string> connectionClient in
                    m_connectedClientIdMap)
                {
                    connectionsToReadable.Add(
                        string.Format("[{0},{1}]", 
                            connectionClient.Key, 
                            connectionClient.Value));
                }
                GUILayout.Label(string.Format("linked_connections={0}",
                    string.Join(",", connectionsToReadable.ToArray())));
                 
                if(!isHost)
                {
                    GUILayout.Label(string.Format("AVG RTT = {0}", averageRTT));
                }

                GUILayout.Label(string.Format("port={0}", m_port.ToString()));
                GUILayout.EndScrollView();
                GUILayout.EndArea();
            }
        }

        public void Init()
        {
            Debug.Log("Network Init");
            // Transport setup must happen before any socket is added. m_initialized then gates
            // Iterate, SendRawData and both shutdown paths.
            NetworkTransport.Init();
            m_initialized = true;
        }

        public void Connect(string address, int port)
        {
            // A socket that is already open is reused. One opened here by a client binds to any
            // free port, because OpenSocket passes the port only when isHost is set.
            if (m_clientSocketId == -1)
            {
                m_clientSocketId = OpenSocket(port);
            }

            // Here the port records the remote port being dialed, which the debug overlay shows.
            m_port = port;

            // The RTT statistics restart with each connection, so averageRTT reflects only the
            // current one.
            m_pingSum = 0;
            m_pingSamples = 0;

            byte error;
            m_connectionId = NetworkTransport.Connect(
                m_clientSocketId, address, port, 0, out error);

            NetworkError err = (NetworkError)error;
            // On failure, Disconnect handles the teardown.
            if (err != NetworkError.Ok)
            {
                Debug.Log("Error: " + err);
                Disconnect();
            }
            else
            {
                Debug.Log("Connection OK");
            }
        }
        
        public int OpenSocket(int port)
        {
            Debug.Log("Opening Socket");

            // Clearing first means the two channels always get indices 0 and 1, rather than piling
            // up on the shared config each time a socket opens.
            m_topology.DefaultConfig.Channels.Clear();

            m_reliableChannelId = m_topology.DefaultConfig.AddChannel(QosType.Reliable);
            m_unrealiableChannelId = m_topology.DefaultConfig.AddChannel(QosType.Unreliable);

            // A host binds to the requested port, while a client lets the transport choose one.
            // Both go through the simulator variant of AddHost.
            m_clientSocketId = m_isHost ?
                NetworkTransport.AddHostWithSimulator(m_topology, 40, 120, port) :
                NetworkTransport.AddHostWithSimulator(m_topology, 40, 120);

            m_port = port;

            // Handlers are registered with every socket, so clients can react to control messages
            // as soon as packets arrive.
            RegisterCallbacks();

            return m_clientSocketId;
        }

        /// <summary>
        /// These keys must match the message ids passed by the Send helpers below, or the incoming
        /// messages would reach listeners instead of these handlers.
        /// </summary>
        void RegisterCallbacks()
        {
            //"SendClientId"
            m_callbacks["U2VuZENsaWVudElk"] =
                ReceiveClientId;

            //"ConnectedClientList"
            m_callbacks["Q29ubmVjdGVkQ2xpZW50TGlzdA=="] =
                ReceiveConnectedClientList;

            //"PeerClientConnection"
            m_callbacks["UGVlckNsaWVudENvbm5lY3Rpb24="] =
                ReceivePeerClientConnection;

            //"SendPeerClientDisconnection"
            m_callbacks["U2VuZFBlZXJDbGllbnREaXNjb25uZWN0aW9u"] =
                ReceivePeerClientDisconnection;
        }

        public void Disconnect()
        {
            // This acts only on an outgoing connection. Local disconnect handling and the
            // transport shutdown run only if the transport accepts the disconnect, but listeners
            // are cleared either way.
            if(m_connectionId != -1 && m_clientSocketId != -1)
            {
                byte error;

                NetworkTransport.Disconnect(
                    m_clientSocketId,
                    m_connectionId,
                    out error);

                if ((NetworkError)error == NetworkError.Ok)
                {
                    OnNetworkDisconnected(
                        m_clientSocketId,
                        m_connectionId);

                    ShutdownNetworkSafe();
                }

                m_listeners.Clear();
            }
        }

        public void ForceDisconnect()
        {
            // Resets socket state and shuts down the transport only when initialized. The client
            // lists and listeners are always cleared, and no listener is notified.
            if (m_initialized)
            {
                m_port = -1;
                m_connectionId = -1;
                m_clientSocketId = -1;
                m_reliableChannelId = 0;
                m_unrealiableChannelId = 0;

                NetworkTransport.Shutdown();
                m_initialized = false;
            }

            m_connectedClientIdMap.Clear();
            m_connectedClientIds.Clear();
            m_listeners.Clear();
        }

        void Update()
        {
            // A host pumps events every frame, while a client does so only while it has a
            // connection.
            if(isHost || isConnected)
            {
                Iterate();

                if(!isHost)
                {
                    m_currentCheckPingTime += Time.deltaTime;
                    // Example: with a check time of 1.0 at 60 fps, a sample is taken about every
                    // 60 frames. Resetting to 0 drops any overshoot.
                    if(m_currentCheckPingTime >= m_checkPingTime)
                    {
                        m_currentCheckPingTime = 0;
                        CheckPing();
                    }
                }
            }
        }

        void CheckPing()
        {
            byte error;

            long roundTripTime = NetworkTransport.GetCurrentRTT(
                m_clientSocketId,
                m_connectionId,
                out error);

            // Only error-free readings are added, so failed queries don't pull the average toward
            // zero.
            if(error == 0)
            {
                m_pingSum += roundTripTime;
                m_pingSamples ++;
            }
        }

        void Iterate()
        {
            if (m_clientSocketId != -1 && m_initialized)
            {
                NetworkEventType networkEvent;
                // Drains every queued event in one frame until Nothing comes back. It also stops
                // as soon as a handler drops the connection or shuts the transport down, so it
                // doesn't keep reading from a socket that was just torn down.
                do
                {
                    byte error;

                    int recvConnectionId, 
                        recvSocket, 
                        receivedSize;
                    
                    networkEvent = NetworkTransport.ReceiveFromHost(
                        m_clientSocketId,
                        out recvConnectionId,
                        out recvSocket,
                        m_buffer,
                        m_buffer.Length,
                        out receivedSize,
                        out error);

                    if(networkEvent == NetworkEventType.ConnectEvent)
                    {
                        OnClientConnected(
                            m_clientSocketId, 
                            recvConnectionId);
                    }
                    else if(networkEvent == NetworkEventType.DataEvent)
                    {
                        OnDataReceived(
                            m_clientSocketId,
                            recvConnectionId,
                            recvSocket,
                            m_buffer,
                            receivedSize);
                    }
                    else if(networkEvent == NetworkEventType.DisconnectEvent)
                    {
                        OnNetworkDisconnected(
                            m_clientSocketId,
                            recvConnectionId);
                    }
                }
                while (networkEvent != NetworkEventType.Nothing && 
                    (isHost || m_connectionId != -1) && 
                    m_clientSocketId != -1 && 
                    m_initialized);
            }
        }

        bool SetClient(int connectionId, string id)
        {
            Debug.LogFormat("Setting client id for {0} : {1} ", connectionId.ToString(), id);
            // The connection mapping is written even for a duplicate id. The return value is true
            // only if the id was newly added to the list.
            m_connectedClientIdMap[connectionId] = id;

            bool newClient = !m_connectedClientIds.Contains(id);
            if (newClient)
            {
                m_connectedClientIds.Add(id);
            }
            else
            {
                Debug.LogError("Tried to add duplicate ConnectionClientId!!");
            }

            return newClient;
        }

        string GenerateNewClientId()
        {
            Debug.Log("Generating new client id...");

            string newClientId = string.Empty;
            for (int i = 0; i < 1; ++i)
            {
                // Picks one character from the 62-character alphabet at (current millisecond +
                // random 0..61) mod 62. Example: millisecond 130 with random 5 gives 135 mod 62 =
                // 11, which is 'L'.
                newClientId += "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"
                    [(System.DateTime.Now.Millisecond +
                    UnityEngine.Random.Range(0, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".Length)) %
                    "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".Length];
            }
            Debug.Log("New client id: " + newClientId);
            return newClientId;
        }

        void OnClientConnected(int socket, int connectionId)
        {
            Debug.Log("UNet.OnClientConnected");
            if (isHost)
            {
                string clientId = string.Empty;
                // A new id is drawn until it is unused, so SetClient's duplicate branch is not
                // reached from here.
                do
                {
                    clientId = GenerateNewClientId();
                }
                while (m_connectedClientIds.Contains(clientId));

                bool newClient = SetClient(connectionId, clientId);

                // The new client learns its own id first, then existing clients hear about it
                // individually, and finally everyone gets the full list.
                if (newClient)
                {
                    SendClientId(clientId, connectionId);
                    SendPeerClientConnection(clientId);
                    SendConnectedClientList();
                }
            }
        }

        void OnNetworkDisconnected(int socket, int connectionId)
        {
            Debug.Log("UNet.OnClientDisconnected");
            // An unmapped connection resolves to "unknown". The removals then change nothing, but
            // listeners are still notified with that id.
            string disconnectedId = 
                GetClient(connectionId);

            m_connectedClientIds.Remove(disconnectedId);
            m_connectedClientIdMap.Remove(connectionId);

            // When it is this client's own connection that dropped, all connection state is reset.
            // When the host loses a client, it instead broadcasts the updated list so the other
            // clients drop the departed id.
            if (m_connectionId == connectionId)
            {
                m_connectionId = -1;
                m_clientSocketId = -1;

                m_connectedClientIdMap.Clear();
                m_connectedClientIds.Clear();
            }
            else if(isHost)
            {
                SendConnectedClientList();
            }

            // Listeners are copied to an array so a callback can add or remove listeners without
            // breaking the enumeration.
            INetworkEntity[] entities = m_listeners.ToArray();
            foreach (INetworkEntity entity in entities)
            {
                if (entity != null)
                {
                    entity.OnNetworkDisconnected(
                        disconnectedId);
                }
            }
        }

        void ShutdownNetworkSafe()
        {
            if (m_initialized)
            {
                NetworkTransport.Shutdown();
                m_initialized = false;
            }
        }

        void OnDataReceived(int socket, int connectionId, int channelId, byte[] buffer, int bufferSize)
        {
            // The layout mirrors PrepareMessage: three length-prefixed BinaryWriter strings, a
            // UInt16 payload length, and then the payload bytes.
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                BinaryReader br = new BinaryReader(ms);

                string senderId = br.ReadString();
                string receiverId = br.ReadString();
                string messageId = br.ReadString();

                ushort dataSize = br.ReadUInt16();

                byte[] strippedData = br.ReadBytes(dataSize);

                if (isHost)
                {
                    // The host replaces the claimed sender with the id it mapped to this
                    // connection, so relayed messages carry the actual sender.
                    senderId = GetClient(connectionId);
                }

                bool isControlMessage = m_callbacks.ContainsKey(messageId);

                // Control messages act only on clients. The host neither runs their handlers nor
                // passes them to listeners or forwards them.
                if (isControlMessage)
                {
                    if (!isHost)
                    {
                        m_callbacks[messageId].Invoke(strippedData, connectionId);
                    }
                }
                else
                {
                    INetworkEntity[] entities = m_listeners.ToArray();
                    foreach (INetworkEntity entity in entities)
                    {
                        // Each listener decides, from the message id and sender, whether it wants
                        // the payload.
                        if (entity != null &&
                            entity.FilterNetworkMessage(messageId, senderId))
                        {
                            entity.OnNetworkMessageReceived(senderId, strippedData);
                        }
                    }
                }

                // The host relays every non-control message not addressed to "host", including
                // broadcasts, on a channel of the same reliability it arrived on.
                if (isHost &&
                    !isControlMessage &&
                    receiverId != "host")
                {
                    Send(
                        messageId,
                        strippedData,
                        channelId == m_reliableChannelId ? true : false,
                        receiverId,
                        senderId);
                }
            }
        }

        byte[] PrepareMessage(string messageId, string senderId, string receiverId, byte[] data)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(senderId);
                bw.Write(receiverId);
                bw.Write(messageId);

                // The payload length is written as UInt16 to match ReadUInt16 on the receiving
                // side.
                bw.Write((UInt16)data.Length);
                bw.Write(data);

                bw.Flush();
                bw.Close();

                // ToArray still returns the written bytes after the writer has closed the stream.
                return ms.ToArray();
            }
        }

        string GetClient(int connectionId)
        {
            // Unmapped connections resolve to "unknown" instead of throwing.
            return m_connectedClientIdMap.ContainsKey(connectionId) ?
                m_connectedClientIdMap[connectionId] : "unknown";
        }
        
        public void Send(string messageId, byte[] data, bool reliable, string clientIdTarget = "broadcast")
        {
            // By default a message is broadcast, with this client's own id as the sender.
            Send(messageId,
                data,
                reliable,
                clientIdTarget,
                localClientId);
        }

        public void Send(string messageId, byte[] data, bool reliable, string destination, string senderClientId)
        {
            // Messages are dropped quietly until this instance is a host or has a connection.
            if (!isHost && !isConnected)
            {
                return;
            }

            byte[] bufferToSend = PrepareMessage(
                messageId,
                senderClientId,
                destination,
                data);

            if (isHost)
            {
                if (destination == "broadcast")
                {
                    foreach (string receiverClientId in m_connectedClientIds)
                    {
                        // Broadcasts skip the original sender, so a relayed broadcast never echoes
                        // back to the client that sent it.
                        if (receiverClientId != senderClientId)
                        {
                            SendRawData(
                                bufferToSend,
                                reliable,
                                m_clientSocketId,
                                GetClientConnectionId(receiverClientId));
                        }
                    }
                }
                else
                {
                    SendRawData(
                        bufferToSend,
                        reliable,
                        m_clientSocketId,
                        GetClientConnectionId(destination));
                }
            }
            else
            {
                // A client always sends on its own connection to the host. The destination travels
                // only in the header, and the host uses it for relaying.
                SendRawData(
                    bufferToSend,
                    reliable,
                    m_clientSocketId,
                    GetClientConnectionId(localClientId));
            }
        }

        /// <summary>
        /// Returns the number of bytes handed to the transport without error, and 0 when nothing
        /// was sent. Despite its name, the last parameter is a connection id.
        /// </summary>
        int SendRawData(byte[] data, bool reliable, int socket, int receiverClientId)
        {
            int bandWidthUsed = 0;

            if (m_initialized && data.Length > 0)
            {
                byte error;

                NetworkTransport.Send(
                    socket,
                    receiverClientId,
                    reliable ?
                        m_reliableChannelId : m_unrealiableChannelId,
                    data,
                    data.Length,
                    out error);

                if (error == 0)
                {
                    bandWidthUsed += data.Length;
                }
            }

            return bandWidthUsed;
        }

        int GetClientConnectionId(string clientId)
        {
            // A linear search that returns the first connection mapped to the id, or -1 if there
            // is none.
            int connectionId = -1;
            foreach (KeyValuePair<int, string> entry in m_connectedClientIdMap)
            {
                if (entry.Value.Equals(clientId))
                {
                    connectionId = entry.Key;
                    break;
                }
            }
            return connectionId;
        }

        void SendClientId(string clientId, int receiverConnectionId)
        {
            Debug.LogFormat("Sending client id for {0} : {1} ", receiverConnectionId.ToString(), clientId);
            // The capacity is only an initial size, and the stream grows as needed.
            using (MemoryStream ms = new MemoryStream(clientId.Length))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(clientId);
                bw.Close();

                Debug.LogFormat("Result: {0}", ms.ToArray());

                // Addressed by the new id, which SetClient has already mapped to the receiving
                // connection.
                Send(
                    "U2VuZENsaWVudElk", /*"SendClientId"*/
                    ms.ToArray(), 
                    true,
                    clientId);
            }
        }
        
        void ReceiveClientId(byte[] data, int senderClientId)
        {
            Debug.Log("URealtimeNetwork.OnClientIdReceived");

            BinaryReader reader = new BinaryReader(new MemoryStream(data));

            string newClientId = reader.ReadString();

            reader.Close();

            // Storing its own id under its own connection is what makes localClientId and
            // client-side Send resolve to the host connection.
            SetClient(
                m_connectionId,
                newClientId);

            INetworkEntity[] entities = m_listeners.ToArray();
            foreach (INetworkEntity entity in entities)
            {
                if (entity != null)
                {
                    entity.OnNetworkConnected(newClientId);
                }
            }
        }

        void SendPeerClientConnection(string clientId)
        {
            using (MemoryStream ms = new MemoryStream(16))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(clientId);
                bw.Flush();
                bw.Close();

                // Each existing client gets its own copy, and the new client is skipped because it
                // gets the full list next.
                foreach(string connectedClientId in m_connectedClientIdMap.Values)
                {
                    if (!connectedClientId.Equals(clientId))
                    {
                        Send(
                            "UGVlckNsaWVudENvbm5lY3Rpb24=", //"PeerClientConnection"
                            ms.ToArray(), 
                            true,
                            connectedClientId);
                    }
                }
            }
        }

        void ReceivePeerClientConnection(byte[] data, int senderConnectionId)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data));

            string peerId = reader.ReadString();

            // A known peer is ignored, so repeated announcements notify listeners only once.
            if (!m_connectedClientIds.Contains(peerId))
            {
                m_connectedClientIds.Add(peerId);

                INetworkEntity[] entities = m_listeners.ToArray();
                foreach (INetworkEntity entity in entities)
                {
                    if (entity != null)
                    {
                        entity.OnNetworkConnected(peerId);
                    }
                }
            }

            reader.Close();
        }

        void SendPeerClientDisconnection(string clientId)
        {
            using (MemoryStream ms = new MemoryStream(16))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(clientId);
                bw.Flush();
                bw.Close();

                // Goes to every client through the default broadcast target.
                Send(
                    "U2VuZFBlZXJDbGllbnREaXNjb25uZWN0aW9u", //"SendPeerClientDisconnection"
                    ms.ToArray(),
                    true);
            }
        }

        void ReceivePeerClientDisconnection(byte[] data, int senderConnectionId)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data));

            string peerId = reader.ReadString();

            if (m_connectedClientIds.Contains(peerId))
            {
                m_connectedClientIds.Remove(peerId);

                INetworkEntity[] entities = m_listeners.ToArray();
                foreach (INetworkEntity entity in entities)
                {
                    if (entity != null)
                    {
                        entity.OnNetworkDisconnected(peerId);
                    }
                }
            }

            reader.Close();
        }

        void SendConnectedClientList()
        {
            // The capacity is only an estimate. The payload is an Int32 count followed by one
            // length-prefixed string per id.
            using (MemoryStream ms = new MemoryStream(
                m_connectedClientIds.Count * sizeof(long) + 16))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(m_connectedClientIds.Count);
                
                foreach (string id in m_connectedClientIds)
                {
                    bw.Write(id);
                }

                bw.Flush();
                bw.Close();

                Send(
                    "Q29ubmVjdGVkQ2xpZW50TGlzdA==", //"ConnectedClientList"
                    ms.ToArray(),
                    true);
            }
        }

        void ReceiveConnectedClientList(byte[] data, int senderConnectionId)
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.Log("ClientHostUNET.ReceiveConnectedClientList");
            }

            BinaryReader reader = new BinaryReader(
                new MemoryStream(data));
            
            int clientCount = reader.ReadInt32();
            List<string> clients = new List<string>(clientCount);
            for (int i = 0; i < clientCount; ++i)
            {
                string clientId = reader.ReadString();

                clients.Add(clientId);

                // Ids the host lists but this client lacks are added and announced immediately.
                if (!m_connectedClientIds.Contains(clientId))
                {
                    m_connectedClientIds.Add(clientId);

                    INetworkEntity[] entities = m_listeners.ToArray();
                    foreach (INetworkEntity entity in entities)
                    {
                        if (entity != null)
                        {
                            entity.OnNetworkConnected(clientId);
                        }
                    }
                }
            }

            // This is computed after the additions, so any local id missing from the host's list
            // is dropped and announced as disconnected. This client's own id stays because the
            // host lists it.
            List<string> disconnected = m_connectedClientIds.FindAll(
                (string c) => { return !clients.Contains(c); });

            m_connectedClientIds.RemoveAll(
                (string s) => { return disconnected.Contains(s); });

            foreach(string id in disconnected)
            {
                INetworkEntity[] entities = m_listeners.ToArray();
                foreach (INetworkEntity entity in entities)
                {
                    if (entity != null)
                    {
                        entity.OnNetworkDisconnected(id);
                    }
                }
            }

            reader.Close();
        }
    }
}
