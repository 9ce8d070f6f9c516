// Stand-in for UNet's low-level transport (UnityEngine.Networking.NetworkTransport and its config types; Unity engine):
// a small working in-process transport. Hosts opened in this process are addressed by port; Connect to an address of
// this machine links two hosts (ConnectEvent on both sides), Send puts the bytes in the peer's queue (DataEvent),
// Disconnect tells the peer (DisconnectEvent). No sockets: nothing is lost, reordered or delayed; the simulator's
// latency is not applied. Connecting to a port where no host listens ends with a DisconnectEvent (error Timeout).
// State is cleared by Shutdown and by Engine.Reset.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace UnityEngine.Networking
{
    public enum QosType { Unreliable, Reliable }

    public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing }

    public enum NetworkError { Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong }

    [Serializable]
    public class ChannelQOS
    {
        [SerializeField] QosType m_Type;
        public ChannelQOS(QosType value) { m_Type = value; }
        ChannelQOS() { }
        public QosType QOS => m_Type;
    }

    [Serializable]
    public class ConnectionConfig
    {
        [SerializeField] List<ChannelQOS> m_Channels = new List<ChannelQOS>();

        public List<ChannelQOS> Channels => m_Channels;

        /// <summary>Adds a channel; its id is its index.</summary>
        public byte AddChannel(QosType value)
        {
            if (m_Channels.Count > 255) throw new ArgumentOutOfRangeException(nameof(value), "channels number should be less than 256");
            m_Channels.Add(new ChannelQOS(value));
            return (byte)(m_Channels.Count - 1);
        }
    }

    [Serializable]
    public class HostTopology
    {
        [SerializeField] ConnectionConfig m_DefConfig = new ConnectionConfig();
        [SerializeField] int m_MaxDefConnections;

        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            if (defaultConfig == null) throw new NullReferenceException("config is not defined");
            if (maxDefaultConnections <= 0) throw new ArgumentOutOfRangeException(nameof(maxDefaultConnections), "maxDefaultConnections should be > 0");
            m_DefConfig = defaultConfig;
            m_MaxDefConnections = maxDefaultConnections;
        }

        /// <summary>What the inspector gives a fresh serialized field: an empty config; MaxDefaultConnections 0 puts no cap on connections here.</summary>
        HostTopology() { }

        public ConnectionConfig DefaultConfig => m_DefConfig;
        public int MaxDefaultConnections => m_MaxDefConnections;
    }

    public static class NetworkTransport
    {
        struct Event
        {
            public NetworkEventType type;
            public int connectionId;
            public int channelId;
            public byte[] data;
            public NetworkError error;
        }

        sealed class Link
        {
            public Host peerHost;
            public int peerConnectionId;
        }

        sealed class Host
        {
            public int id, port, channelCount, maxConnections;
            public int nextConnectionId = 1;
            public readonly Dictionary<int, Link> links = new Dictionary<int, Link>();
            public readonly Queue<Event> events = new Queue<Event>();
            public bool Full => maxConnections > 0 && links.Count >= maxConnections;
        }

        const int FirstEphemeralPort = 49152;
        static readonly Dictionary<int, Host> s_hosts = new Dictionary<int, Host>();
        static int s_nextHostId;
        static bool s_initialized;

        static NetworkTransport()
        {
            Engine.Resetting += Clear;
        }

        static void Clear()
        {
            s_hosts.Clear();
            s_nextHostId = 0;
            s_initialized = false;
        }

        public static void Init() { s_initialized = true; }

        /// <summary>Closes every host of this process.</summary>
        public static void Shutdown() => Clear();

        public static int AddHost(HostTopology topology, int port = 0) => OpenHost(topology, port);

        /// <summary>As AddHost; the latency simulation (minTimeout..maxTimeout ms) is not applied in-process.</summary>
        public static int AddHostWithSimulator(HostTopology topology, int minTimeout, int maxTimeout, int port = 0) => OpenHost(topology, port);

        static int OpenHost(HostTopology topology, int port)
        {
            if (topology == null) throw new NullReferenceException("topology is not defined");
            if (!s_initialized)
            {
                Debug.LogError("NetworkTransport is not initialised: call NetworkTransport.Init() first");
                return -1;
            }
            if (port < 0 || port > 65535)
            {
                Debug.LogError("Cannot open socket on port " + port);
                return -1;
            }
            if (port == 0)
            {
                // Port 0 takes the first port from 49152 upward that no host of this process
                // holds; Unity lets the operating system pick the port.
                port = FirstEphemeralPort;
                while (FindByPort(port) != null) port++;
            }
            else if (FindByPort(port) != null)
            {
                Debug.LogError("Cannot open socket on ip {*} and port {" + port + "}; the port is already taken");
                return -1;
            }
            var host = new Host
            {
                id = s_nextHostId++,
                port = port,
                channelCount = topology.DefaultConfig != null ? topology.DefaultConfig.Channels.Count : 0,
                maxConnections = topology.MaxDefaultConnections,
            };
            s_hosts[host.id] = host;
            return host.id;
        }

        /// <summary>Closes one host; its peers get a DisconnectEvent.</summary>
        public static bool RemoveHost(int hostId)
        {
            if (!s_hosts.TryGetValue(hostId, out var host)) return false;
            foreach (var link in host.links.Values) DropPeer(link);
            s_hosts.Remove(hostId);
            return true;
        }

        public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
        {
            if (!s_hosts.TryGetValue(hostId, out var host)) { error = (byte)NetworkError.WrongHost; return 0; }
            if (host.Full) { error = (byte)NetworkError.NoResources; return 0; }

            int connectionId = host.nextConnectionId++;
            error = (byte)NetworkError.Ok;

            // An address that is not this machine is never contacted: the attempt ends at once
            // with a Timeout DisconnectEvent, whereas Unity sends the connect request over the
            // network.
            Host target = IsThisMachine(address) ? FindByPort(port) : null;
            if (target == null || target == host)
            {
                host.events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, connectionId = connectionId, error = NetworkError.Timeout });
                return connectionId;
            }
            if (target.Full)
            {
                host.events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, connectionId = connectionId, error = NetworkError.NoResources });
                return connectionId;
            }

            int peerConnectionId = target.nextConnectionId++;
            host.links[connectionId] = new Link { peerHost = target, peerConnectionId = peerConnectionId };
            target.links[peerConnectionId] = new Link { peerHost = host, peerConnectionId = connectionId };
            target.events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, connectionId = peerConnectionId });
            host.events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, connectionId = connectionId });
            return connectionId;
        }

        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            if (!s_hosts.TryGetValue(hostId, out var host)) { error = (byte)NetworkError.WrongHost; return false; }
            if (!host.links.TryGetValue(connectionId, out var link)) { error = (byte)NetworkError.WrongConnection; return false; }
            host.links.Remove(connectionId);
            DropPeer(link);
            error = (byte)NetworkError.Ok;
            return true;
        }

        static void DropPeer(Link link)
        {
            var peer = link.peerHost;
            if (peer == null || !s_hosts.ContainsKey(peer.id) || !peer.links.Remove(link.peerConnectionId)) return;
            peer.events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, connectionId = link.peerConnectionId });
        }

        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            if (!s_hosts.TryGetValue(hostId, out var host)) { error = (byte)NetworkError.WrongHost; return false; }
            if (!host.links.TryGetValue(connectionId, out var link)) { error = (byte)NetworkError.WrongConnection; return false; }
            if (channelId < 0 || channelId >= host.channelCount) { error = (byte)NetworkError.WrongChannel; return false; }
            // There is no upper bound on size beyond the buffer length; Unity refuses with
            // MessageToLong a message larger than the channel's packet size.
            if (buffer == null || size <= 0 || size > buffer.Length) { error = (byte)NetworkError.BadMessage; return false; }

            var data = new byte[size];
            Buffer.BlockCopy(buffer, 0, data, 0, size);
            link.peerHost.events.Enqueue(new Event
            {
                type = NetworkEventType.DataEvent,
                connectionId = link.peerConnectionId,
                channelId = channelId,
                data = data,
            });
            error = (byte)NetworkError.Ok;
            return true;
        }

        /// <summary>Takes the host's next event, or Nothing. A message longer than bufferSize is dropped: error MessageToLong, receivedSize its length.</summary>
        public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            connectionId = 0;
            channelId = 0;
            receivedSize = 0;
            if (!s_hosts.TryGetValue(hostId, out var host)) { error = (byte)NetworkError.WrongHost; return NetworkEventType.Nothing; }
            if (host.events.Count == 0) { error = (byte)NetworkError.Ok; return NetworkEventType.Nothing; }

            var e = host.events.Dequeue();
            connectionId = e.connectionId;
            channelId = e.channelId;
            error = (byte)e.error;
            if (e.type == NetworkEventType.DataEvent)
            {
                receivedSize = e.data.Length;
                if (buffer == null || e.data.Length > Math.Min(bufferSize, buffer.Length)) error = (byte)NetworkError.MessageToLong;
                else Buffer.BlockCopy(e.data, 0, buffer, 0, e.data.Length);
            }
            return e.type;
        }

        /// <summary>Round-trip time in ms: 0 in-process.</summary>
        public static int GetCurrentRTT(int hostId, int connectionId, out byte error)
        {
            if (!s_hosts.TryGetValue(hostId, out var host)) { error = (byte)NetworkError.WrongHost; return 0; }
            if (!host.links.ContainsKey(connectionId)) { error = (byte)NetworkError.WrongConnection; return 0; }
            error = (byte)NetworkError.Ok;
            return 0;
        }

        static Host FindByPort(int port)
        {
            foreach (var h in s_hosts.Values) if (h.port == port) return h;
            return null;
        }

        /// <summary>Loopback, "localhost", this machine's name or one of its interface addresses.</summary>
        static bool IsThisMachine(string address)
        {
            if (string.IsNullOrEmpty(address)) return false;
            if (string.Equals(address, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(address, Environment.MachineName, StringComparison.OrdinalIgnoreCase)) return true;
            if (!IPAddress.TryParse(address, out var ip)) return false;
            if (IPAddress.IsLoopback(ip) || ip.Equals(IPAddress.Any) || ip.Equals(IPAddress.IPv6Any)) return true;
            try
            {
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                    foreach (var a in nic.GetIPProperties().UnicastAddresses)
                        if (a.Address.Equals(ip)) return true;
            }
            catch (NetworkInformationException) { }
            return false;
        }
    }
}
