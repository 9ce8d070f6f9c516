/*
 * Keeps one multiplayer match's roster and game info in sync between a host and its clients, using
 * one message channel on a UNetwork. The session registers itself as a network listener. Every
 * payload starts with a MultiplayerSessionMessage byte; OnNetworkMessageReceived dispatches on it,
 * and the Send helpers write the same byte followed by fields and a serialized NetworkPlayerInfo
 * or NetworkGameInfo. The host accepts or refuses joins, assigns player indices and rebroadcasts
 * player updates; clients apply what the host sends. Coroutine helpers poll the shared m_players
 * and m_networkGameInfo state until players or the game reach a wanted status.
 */
#pragma warning disable 0067
#pragma warning disable CS0414
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using PrinoNex;
using PrinoNex.UNet;
using System.Collections;

using BR.Store;

namespace BR.Multiplayer
{
    public class MultiplayerSession : INetworkEntity
    {
        /// <summary>
        /// The byte values are the wire format. Host and clients must map them identically, so
        /// renumbering a member makes old and new builds misread each other's messages.
        /// </summary>
        enum MultiplayerSessionMessage : byte
        {
            GameSessionInfo = 0,
            ConnectionRequested = 1,
            ConnectionAccepted = 2,
            RequestUpdatePlayerSessionInfo = 3,
            UpdatePlayerSessionInfo = 4,
            ConnectionRefused = 5,
            ClientDisconnected = 6
        }

        UNetwork m_network;
        /// <summary>
        /// Keyed by network client id (NetworkPlayerInfo.id). Each peer holds its own copy, which
        /// changes through ConnectionAccepted (add), UpdatePlayerSessionInfo (add or in-place
        /// update) and ClientDisconnected (remove).
        /// </summary>
        Dictionary<string, NetworkPlayerInfo> m_players;
        /// <summary>
        /// Filled lazily by localPlayerInfo once the local id appears in m_players; null until
        /// then.
        /// </summary>
        NetworkPlayerInfo m_localPlayerInfo;
        NetworkGameInfo m_networkGameInfo;
        /// <summary>
        /// Empty for host sessions; clients pass it in so it can be copied into their connection
        /// request.
        /// </summary>
        string m_localClientSessionId;

        Action<bool, string> m_onSessionConnected;
        Action<NetworkPlayerInfo> m_onPlayerConnectedEvent;
        Action<NetworkPlayerInfo> m_onPlayerDisconnectedEvent;
        Action<NetworkPlayerInfo> m_onPlayerSessionInfoUpdatedEvent;

        /// <summary>
        /// The host sets this to true once a third player is added, and clears it on a disconnect
        /// while the game has not started.
        /// </summary>
        private bool m_refuseIncomingConnections;
        private bool m_matchWasFull;

        /// <summary>
        /// Registers with the network first, so no message is missed while the session is alive.
        /// Then it hooks the connection callback.
        /// </summary>
        public MultiplayerSession(UNetwork network, Action<bool, string> onSessionConnected, string clientSessionId = "")
        {
            m_networkGameInfo = new NetworkGameInfo();
            m_players = new Dictionary<string, NetworkPlayerInfo>();

            m_localClientSessionId = clientSessionId;

            m_network = network;
            m_network.listeners.Add(this);
            // m_onSessionConnected starts null, so this leaves just the caller's delegate. It must
            // happen before the host check below, or the immediate host callback would reach no
            // one.
            OnSessionConnected += onSessionConnected;

            UnityEngine.Debug.Log("Created MultiplayerSession");

            // A host goes through no request/accept handshake, so it reports success at once with
            // "None" as the message. A client is reported later, from OnPlayerConnected or a
            // ConnectionRefused message.
            if (m_network.isHost)
            {
                if (this.OnSessionConnected != null)
                {
                    this.OnSessionConnected(true, "None");
                }
            }
        }

        public int playerCount
        {
            get
            {
                return m_players.Count;
            }
        }

        /// <summary>
        /// Builds a new list on every call, so callers may loop over it while OnPlayerConnected or
        /// OnPlayerDisconnected changes the dictionary.
        /// </summary>
        public List<NetworkPlayerInfo> playerList
        {
            get
            {
                return m_players.Values.ToList();
            }
        }

        public NetworkPlayerInfo localPlayerInfo
        {
            get
            {
                // The result is cached only once found, so a null result is retried on the next
                // call.
                if (m_localPlayerInfo == null)
                {
                    if (m_network != null)
                    {
                        // A host that is not local (isHost && !isHostLocal) has no player of its
                        // own, so for it this always stays null.
                        if (m_network.isHost == false || (m_network.isHost && m_network.isHostLocal))
                        {
                            m_localPlayerInfo = GetPlayerInfo(m_network.localClientId);
                        }
                    }
                }
                return m_localPlayerInfo;
            }
        }

        public NetworkGameInfo networkGameInfo
        {
            get
            {
                return m_networkGameInfo;
            }
        }

        public string localClientSessionId
        {
            get
            {
                return m_localClientSessionId;
            }
        }

        public Action<bool, string> OnSessionConnected
        {
            get
            {
                return m_onSessionConnected;
            }

            set
            {
                m_onSessionConnected = value;
            }
        }

        public Action<NetworkPlayerInfo> OnPlayerConnectedEvent
        {
            get
            {
                return m_onPlayerConnectedEvent;
            }

            set
            {
                m_onPlayerConnectedEvent = value;
            }
        }

        public Action<NetworkPlayerInfo> OnPlayerDisconnectedEvent
        {
            get
            {
                return m_onPlayerDisconnectedEvent;
            }

            set
            {
                m_onPlayerDisconnectedEvent = value;
            }
        }

        public Action<NetworkPlayerInfo> OnPlayerSessionInfoUpdatedEvent
        {
            get
            {
                return m_onPlayerSessionInfoUpdatedEvent;
            }

            set
            {
                m_onPlayerSessionInfoUpdatedEvent = value;
            }
        }

        /// <summary>
        /// Empties the roster and detaches from the network's listener list, if both still exist
        /// when the object is collected.
        /// </summary>
        ~MultiplayerSession()
        {
            if (m_players != null)
            {
                m_players.Clear();
            }
            if (m_network != null)
            {
                if (m_network.listeners != null)
                {
                    m_network.listeners.Remove(this);
                }
            }
        }

        /// <summary>
        /// Channel key for Send and FilterNetworkMessage. Every peer must use the same string to
        /// hear these messages.
        /// </summary>
        public string sharedMessageId
        {
            get
            {
                return "MultiplayerSession";
            }
        }

        public bool refuseIncomingConnections
        {
            get
            {
                return m_refuseIncomingConnections;
            }

            set
            {
                m_refuseIncomingConnections = value;
            }
        }

        /// <summary>
        /// Only the host sends game info; on a client the call does nothing. Clients apply it in
        /// the GameSessionInfo case.
        /// </summary>
        public void SendGameInfo(bool reliable = true, string receiver = "broadcast")
        {
            if (m_network.isHost)
            {
                MemoryStream memoryStream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(memoryStream);
                writer.Write((byte)MultiplayerSessionMessage.GameSessionInfo);
                // The byte array is written raw, with no length prefix, so the receiver reads it
                // as everything left in the stream. It must stay the last field.
                writer.Write(m_networkGameInfo.Serialize());
                writer.Close();

                m_network.Send(sharedMessageId, memoryStream.ToArray(), reliable, receiver);
            }
        }

        /// <summary>
        /// Returns null for an unknown id, not throwing, so callers test for null.
        /// </summary>
        public NetworkPlayerInfo GetPlayerInfo(string id)
        {
            NetworkPlayerInfo playerSessionInfo = null;
            m_players.TryGetValue(id,out playerSessionInfo);
            return playerSessionInfo;
        }

        /// <summary>
        /// Layout: message byte, player id (length-prefixed string), reliable flag, flags as uint,
        /// then the player bytes for those flags to end of stream. The host sends the authoritative
        /// UpdatePlayerSessionInfo; a client sends RequestUpdatePlayerSessionInfo, which the host
        /// checks and rebroadcasts.
        /// </summary>
        public void SendPlayerInfo(NetworkPlayerInfo psi, bool reliable = true, NetworkPlayerDataFlags flags = NetworkPlayerDataFlags.All103, string receiver = "broadcast")
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);
            if (m_network.isHost)
            {
                writer.Write((byte)MultiplayerSessionMessage.UpdatePlayerSessionInfo);
            }
            else
            {
                writer.Write((byte)MultiplayerSessionMessage.RequestUpdatePlayerSessionInfo);
            }

            writer.Write(psi.id);
            // The reliable flag travels with the message, so the host's rebroadcast uses the same
            // delivery mode the client asked for.
            writer.Write(reliable);
            writer.Write((uint) flags);
            writer.Write(psi.Serialize(flags));
            writer.Close();

            m_network.Send(sharedMessageId, memoryStream.ToArray(), reliable, receiver);


            
        }
        /// <summary>
        /// The id must already be in m_players. The indexer throws KeyNotFoundException otherwise,
        /// both in the log line and on every poll, including if the player leaves while waiting.
        /// There is no timeout.
        /// </summary>
        public IEnumerator WaitForPlayerStatus(string id, NetworkPlayerStatus status, bool exactStatus = true, float pollingDelay = 0.5f)
        {
            UnityEngine.Debug.LogFormat("Waiting for {0} to be {1}...", m_players[id].playerName, status.ToString());
            var pollingDelay_wait = new UnityEngine.WaitForSeconds(pollingDelay);
            if (exactStatus)
            {
                while (m_players[id].status != status)
                {
                    yield return pollingDelay_wait;
                }
            }
            else
            {
                // Non-exact waiting relies on NetworkPlayerStatus values rising with progress: any
                // status at or past the target ends the loop.
                while (m_players[id].status < status)
                {
                    yield return pollingDelay_wait;
                }
            }
            UnityEngine.Debug.LogFormat("WaitStatus {0} finished.", status.ToString());
        }
        /// <summary>
        /// Polls until every player reaches the status. Each player still short of it when timeOut
        /// runs out is sent a ConnectionRefused, and then the coroutine ends anyway.
        /// </summary>
        public IEnumerator WaitForAllPlayerStatus(NetworkPlayerStatus status, float timeOut, bool exactStatus = false, float pollingDelay = 0.5f)
        {
            UnityEngine.Debug.LogFormat("Waiting for all players to be {0}...", status.ToString());
            var pollingDelay_wait = new UnityEngine.WaitForSeconds(pollingDelay);
            var elapsed = 0f;
            while (!CheckAllPlayerStatus(status, exactStatus))
            {
                yield return pollingDelay_wait;

                // Time is counted as polls times pollingDelay, not measured. For example, timeOut
                // 5 with a 0.5 delay gives up after the tenth poll, and frame hitches make the
                // real wait longer.
                elapsed += pollingDelay;
                if (elapsed >= timeOut)
                {
                    foreach (NetworkPlayerInfo psi in m_players.Values)
                    {
                        // The same test as CheckAllPlayerStatus, applied to each player so that
                        // only the laggards are refused.
                        if(!(exactStatus ? psi.status == status : psi.status >= status)){
                            SendConnectionRefused(psi.id, "Wait time exceeded");
                        }
                    }
                    break;
                }
            }
            UnityEngine.Debug.LogFormat("WaitStatus {0} finished.", status.ToString());
        }
        /// <summary>
        /// With no players this returns true, so waits built on it end at once on an empty roster.
        /// </summary>
        public bool CheckAllPlayerStatus(NetworkPlayerStatus status, bool exactStatus = true)
        {
            bool allPlayerStatus = true;
            foreach (NetworkPlayerInfo playerSessionInfo in m_players.Values)
            {
                allPlayerStatus = allPlayerStatus && (exactStatus ? playerSessionInfo.status == status : playerSessionInfo.status >= status);
            }
            return allPlayerStatus;
        }
        /// <summary>
        /// Polls the host-driven game state, which clients receive in GameSessionInfo messages.
        /// Unlike the player waits, there is no timeout and no finishing log.
        /// </summary>
        public IEnumerator WaitForGameState(NetworkGameState state, bool exactStatus = true, float pollingDelay = 0.5f)
        {
            UnityEngine.Debug.LogFormat("Waiting for game state to be {0}...", state.ToString());
            var pollingDelay_wait = new UnityEngine.WaitForSeconds(pollingDelay);
            if (exactStatus)
            {
                while (networkGameInfo.state != state)
                {
                    yield return pollingDelay_wait;
                }
            }
            else
            {
                while (networkGameInfo.state < state)
                {
                    yield return pollingDelay_wait;
                }
            }
        }

        #region INetworkEntity

        /// <summary>
        /// Accepts a message by id alone; the sender is not checked here.
        /// </summary>
        public bool FilterNetworkMessage(string messageId, string senderId)
        {
            return sharedMessageId.Equals(messageId);
        }

        /// <summary>
        /// Reads the leading message byte and dispatches. Host-only cases return early on a client,
        /// and client-only cases do the reverse, so a peer ignores messages meant for the other
        /// role.
        /// </summary>
        public void OnNetworkMessageReceived(string senderClientId, byte[] data)
        {
            NetworkPlayerInfo psi = GetPlayerInfo(senderClientId);
            if (psi != null)
            {
                // Any message from a known player, of any type, refreshes its last-heard time
                // before the payload is parsed.
                psi.lastHeardFromTime = UnityEngine.Time.unscaledTime;
            }

            MemoryStream stream = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(stream);
            switch ((MultiplayerSessionMessage)reader.ReadByte())
            {
                case MultiplayerSessionMessage.ConnectionRequested:
                    if (m_network.isHost)
                    {
                        // The rest of the stream is the requesting player's info, serialized with
                        // NetworkPlayerDataFlags.All103 by SendConnectionRequest.
                        OnConnectionRequest(new NetworkPlayerInfo(reader.ReadBytes((int)reader.BaseStream.Length - (int) reader.BaseStream.Position)));
                    }
                    break;
                case MultiplayerSessionMessage.ConnectionAccepted:
                    // No role check: each peer adds the accepted player to its own roster. If the
                    // id is the local one, this is also what reports a client's session as
                    // connected.
                    OnPlayerConnected(new NetworkPlayerInfo(reader.ReadBytes((int)reader.BaseStream.Length - (int) reader.BaseStream.Position)));
                    break;
                case MultiplayerSessionMessage.ConnectionRefused:
                    // Carries the refusal reason written by SendConnectionRefused, and passes it
                    // to the caller with a false result.
                    OnSessionConnected(false, reader.ReadString());
                    break;
                case MultiplayerSessionMessage.RequestUpdatePlayerSessionInfo:
                    if (!m_network.isHost)
                    {
                        return;
                    }
                    
                    // update from player
                    string playerSessionId = reader.ReadString();
                    bool reliable = reader.ReadBoolean();
                    NetworkPlayerDataFlags flags = (NetworkPlayerDataFlags) reader.ReadUInt32();
                    // Clients may not change their index or position through this path. The host
                    // strips those flags so neither field is applied here or echoed in the
                    // rebroadcast.
                    if (flags.HasFlag(NetworkPlayerDataFlags.PlayerIndex))
                    {
                        flags &= ~NetworkPlayerDataFlags.PlayerIndex;
                    }
                    if (flags.HasFlag(NetworkPlayerDataFlags.PlayerPosition))
                    {
                        flags &= ~NetworkPlayerDataFlags.PlayerPosition;
                    }

                    // A client may update only its own entry, and only if the host already knows
                    // it. Other requests are dropped without a reply.
                    if (playerSessionId == senderClientId && m_players.ContainsKey(playerSessionId))
                    {
                        m_players[playerSessionId].Deserialize(flags,reader.ReadBytes((int)reader.BaseStream.Length - (int)reader.BaseStream.Position),false);
                        // The host rebroadcasts the accepted fields with the reduced flags so
                        // every client applies the same change.
                        SendPlayerInfo(m_players[playerSessionId], reliable, flags);
                    }

                    break;
                case MultiplayerSessionMessage.UpdatePlayerSessionInfo:
                    // The host is the source of these messages, so it ignores any that reach it.
                    if (m_network.isHost)
                    {
                        return;
                    }

                    string playerSessionId2 = reader.ReadString();
                    bool reliable2 = reader.ReadBoolean();
                    NetworkPlayerDataFlags flags2 = (NetworkPlayerDataFlags) reader.ReadUInt32();

                    // An unknown id can arrive before or without its ConnectionAccepted. The
                    // player is then created from this update, but only when the payload carries
                    // every identity and loadout field.
                    bool addPlayer = !m_players.ContainsKey(playerSessionId2);
                    if (addPlayer)
                    {
                        if (flags2.HasFlag(NetworkPlayerDataFlags.ID) &&
                            flags2.HasFlag(NetworkPlayerDataFlags.ClientSessionId) &&
                            flags2.HasFlag(NetworkPlayerDataFlags.PlayerName) &&
                            flags2.HasFlag(NetworkPlayerDataFlags.CharacterType) &&
                            flags2.HasFlag(NetworkPlayerDataFlags.BoardType) &&
                            flags2.HasFlag(NetworkPlayerDataFlags.EquippedPickups))
                        {
                            // This constructor parses the remaining bytes as a whole player
                            // record. Both events fire, so listeners see it as a connect and as an
                            // info update.
                            m_players[playerSessionId2] = new NetworkPlayerInfo(
                                reader.ReadBytes((int) reader.BaseStream.Length - (int) reader.BaseStream.Position));
                            UnityEngine.Debug.Log("Player Added and Delayed Connect: " + playerSessionId2);

                            if (this.OnPlayerConnectedEvent != null)
                            {
                                this.OnPlayerConnectedEvent(m_players[playerSessionId2]);
                            }

                            if (this.OnPlayerSessionInfoUpdatedEvent != null)
                            {
                                this.OnPlayerSessionInfoUpdatedEvent(m_players[playerSessionId2]);
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.Log("Player Cannot be Added without Full Data!!: " + playerSessionId2);
                        }
                    }
                    else
                    {
                        // A known player is updated in place with just the flagged fields, so
                        // references such as the cached m_localPlayerInfo see the change.
                        m_players[playerSessionId2].Deserialize(flags2,
                            reader.ReadBytes((int) reader.BaseStream.Length - (int) reader.BaseStream.Position),false);
                        UnityEngine.Debug.Log("Player Info Update: " + playerSessionId2);
                        if (this.OnPlayerSessionInfoUpdatedEvent != null)
                        {
                            this.OnPlayerSessionInfoUpdatedEvent(m_players[playerSessionId2]);
                        }
                    }

                    break;
                case MultiplayerSessionMessage.GameSessionInfo:
                    if (!m_network.isHost)
                    {
                        // The host owns the game info, so only clients overwrite theirs with the
                        // rest of the stream.
                        m_networkGameInfo.Deserialize(reader.ReadBytes((int)reader.BaseStream.Length - (int)reader.BaseStream.Position));
                    }
                    break;
                case MultiplayerSessionMessage.ClientDisconnected:
                    if (!m_network.isHost)
                    {
                        // A client learns of another peer's departure from the host's broadcast.
                        // OnPlayerDisconnected ignores ids that are not in the roster.
                        OnPlayerDisconnected(reader.ReadString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Sent reliably to one client. The reason is a length-prefixed string, read back with
        /// ReadString in the ConnectionRefused case.
        /// </summary>
        void SendConnectionRefused(string id, string refuseMessage)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);
            writer.Write((byte)MultiplayerSessionMessage.ConnectionRefused);
            writer.Write(refuseMessage);
            writer.Close();

            m_network.Send(sharedMessageId, memoryStream.ToArray(), true, id);
        }

        /// <summary>
        /// Builds the local player's full record from the store selections and profile settings.
        /// The customization string is read per character from FilePlayerPrefs, falling back to
        /// that character's template.
        /// </summary>
        void SendConnectionRequest(string clientSessionId)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);
            writer.Write((byte)MultiplayerSessionMessage.ConnectionRequested);

            NetworkPlayerInfo playerInfo = new NetworkPlayerInfo(
                m_network.localClientId, 
                Configuration.nicknameUser, 
                0, 
				BR.Store.BusInventory.Instance.selectedBoard, 
				BR.Store.BusInventory.Instance.selectedCharacter,
                BR.Store.BusInventory.Instance.equippedMultiplayerConsumables,
                FilePlayerPrefs.GetString(BR.Store.BusInventory.Instance.selectedCharacter + "Customization", GameRules.current.prefabList.GetCharacter(BR.Store.BusInventory.Instance.selectedCharacter).customization.customizationTemplate));

            playerInfo.country = AlbeTix.BxAds.instance.GetCountry("default");

			playerInfo.clientSessionId = clientSessionId;
            playerInfo.gameVersion = Globals.MULTIPLAYER_LOCAL_VERSION;

            // All103 is the flag set the host's ConnectionRequested case expects when it parses
            // the rest of the stream as a whole record.
            writer.Write(playerInfo.Serialize(NetworkPlayerDataFlags.All103));
            writer.Close();

            m_network.Send(sharedMessageId, memoryStream.ToArray(), true, m_network.localClientId);
        }

        /// <summary>
        /// Broadcasts the accepted player, then adds it to this peer's own roster right away rather
        /// than waiting for the message to come back.
        /// </summary>
        void SendConnectionAccepted(NetworkPlayerInfo acceptedClientInfo)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);
            writer.Write((byte)MultiplayerSessionMessage.ConnectionAccepted);
            writer.Write(acceptedClientInfo.Serialize(NetworkPlayerDataFlags.All103));
            writer.Close();

            m_network.Send(sharedMessageId, memoryStream.ToArray(), true, "broadcast");

            OnPlayerConnected(acceptedClientInfo);
        }
        
        /// <summary>
        /// Broadcasts the departure, then removes the player locally. OnPlayerDisconnected skips
        /// unknown ids, so a repeated notice does nothing.
        /// </summary>
        void SendClientDisconnected(string client)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);
            writer.Write((byte)MultiplayerSessionMessage.ClientDisconnected);
            writer.Write(client);
            writer.Close();

            //must do even from player to inform host ..for proper deconnections

            m_network.Send(sharedMessageId, memoryStream.ToArray(), true, "broadcast");
  
            OnPlayerDisconnected(client);
        }

        bool ValidatePlayerSession(NetworkPlayerInfo playerRequestInfo, out string error)
        {
            bool validPlayerSession = false;
            error = "Unspecified Error";

            return validPlayerSession;
        }

        /// <summary>
        /// Host-only. The accept branch marks the player Connected, gives it the lowest free index,
        /// sends it every other known player with full data, then broadcasts the acceptance. The
        /// other branch refuses with the current error text.
        /// </summary>
        private void OnConnectionRequest(NetworkPlayerInfo requestInfo)
        {
            if (!m_network.isHost)
            {
                return;
            }

            bool validPlayerSession = false;
            string error = "Not Set";
            if (validPlayerSession)
            {
                requestInfo.status = NetworkPlayerStatus.Connected;

                // build this new player info
                byte index = 0;
                List<byte> playerIndexInUse = new List<byte>();
                foreach (var player in playerList)
                {
                    playerIndexInUse.Add(player.playerIndex);
                }
                // assign - use first available player index
                const int MaxPlayerCount = 3;
                // Takes the lowest index among 0 to 2 not yet in use. With indices {0, 2} taken it
                // picks 1; if all three are taken, index stays 0.
                for (byte i = 0; i < MaxPlayerCount; i++)
                {
                    if (!playerIndexInUse.Contains(i))
                    {
                        index = i;
                        break;
                    }
                }
                requestInfo.playerIndex = index;

                // check for any new players coming in, send this new player all existing player information
                foreach (var player in playerList)
                {
                    if (player.id != requestInfo.id)
                    {
                        SendPlayerInfo(player, true, NetworkPlayerDataFlags.All103, requestInfo.id);
                    }
                }

                // send back to all players
                SendConnectionAccepted(requestInfo);

                // The acceptance is logged through the server-side logger as well as sent.
                Singleton<GameLiftServerInit>.Instance.WriteLog(string.Format("Player Accepted: {0}, SessionId: {1}", requestInfo.playerName, requestInfo.clientSessionId));
            }
            else
            {
                SendConnectionRefused(requestInfo.id, error);

                Singleton<GameLiftServerInit>.Instance.WriteLog(string.Format("Player Refused: {0}, SessionId: {1}, Error: {2}", requestInfo.playerName, requestInfo.clientSessionId, error));
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the id is already present, so each id must be
        /// accepted only once per session.
        /// </summary>
        private void OnPlayerConnected(NetworkPlayerInfo newPlayerInfo)
        {
            m_players.Add(newPlayerInfo.id, newPlayerInfo);
            
            // The count includes the new player, so the third arrival switches refusing on.
            if (m_network.isHost && m_players.Count > 2)
            {
                refuseIncomingConnections = true;
            }

            // Fires the connection callback only when this peer's own player is the one added.
            if (newPlayerInfo.id == m_network.localClientId && OnSessionConnected != null)
            {
                OnSessionConnected(true, "None");
            }

            if (this.OnPlayerConnectedEvent != null)
            {
                this.OnPlayerConnectedEvent(newPlayerInfo);
            }           
        }

        /// <summary>
        /// Does nothing for ids that are not in the roster, so events fire once per player.
        /// </summary>
        private void OnPlayerDisconnected(string clientId)
        {
            NetworkPlayerInfo playerInfo = GetPlayerInfo(clientId);
            if (playerInfo != null)
            {
                m_players.Remove(clientId);

                if (this.OnPlayerDisconnectedEvent != null)
                {
                    this.OnPlayerDisconnectedEvent(playerInfo);
                }

                // Reopens to joins only while below three players and before the game has reached
                // StartingGame; after that the flag stays set.
                if (m_network.isHost && m_players.Count < 3 && networkGameInfo.state < NetworkGameState.StartingGame)
                {
                    refuseIncomingConnections = false;
                }
            }
        }

        /// <summary>
        /// A peer asks to join only when its own connection comes up; connections of other clients
        /// do not trigger a request.
        /// </summary>
        public void OnNetworkConnected(string clientId)
        {
            if (clientId == m_network.localClientId)
            {
                SendConnectionRequest(localClientSessionId);
            }
        }

        public bool matchWasFull
        {
            get
            {
                return m_matchWasFull;
            }
        }

        /// <summary>
        /// Called for any client id, including the local one; each disconnect triggers a broadcast
        /// and local removal.
        /// </summary>
        public void OnNetworkDisconnected(string clientId)
        {
            UnityEngine.Debug.LogFormat("OnNetworkDisconnected {0}", clientId);
            SendClientDisconnected(clientId);
        }

        /// <summary>
        /// Builds a random bot player and admits it through the same SendConnectionAccepted path as
        /// a real join, so peers see it as an ordinary accepted player.
        /// </summary>
        public void CreateIA()
        {
            // random character selection
            CharacterType[] characterType = new CharacterType[4]{CharacterType.Roy, CharacterType.Katie, CharacterType.Darryl, CharacterType.Zoey};
            int chartype = UnityEngine.Random.Range(0,characterType.Length);
            string[] codeGirls = new string[]{"005","006","009","010","011","015","017","021"};
            string[] codeBoys = new string[]{"007","008","012","013","014","016","018"};
            string template = "H{0}C{1}L{2}B{3}";
            string costume;

            //avoid totally random selections
            if((UnityEngine.Random.value) >= 0.7f){

                // About 30% of the time (Random.value at or above 0.7) each of the four slots gets
                // its own code. The parity of chartype picks whether all codes come from codeGirls
                // (even) or codeBoys (odd).
                costume = chartype%2 == 0 ? String.Format(template,
                codeGirls[UnityEngine.Random.Range(0,codeGirls.Length)],
                codeGirls[UnityEngine.Random.Range(0,codeGirls.Length)],
                codeGirls[UnityEngine.Random.Range(0,codeGirls.Length)],
                codeGirls[UnityEngine.Random.Range(0,codeGirls.Length)])
                : String.Format(template,
                codeBoys[UnityEngine.Random.Range(0,codeBoys.Length)],
                codeBoys[UnityEngine.Random.Range(0,codeBoys.Length)],
                codeBoys[UnityEngine.Random.Range(0,codeBoys.Length)],
                codeBoys[UnityEngine.Random.Range(0,codeBoys.Length)]);
            }else{
                // Otherwise one code fills all four slots; for example, "005" yields
                // "H005C005L005B005".
                string solo = chartype%2 == 0 
                ? codeGirls[UnityEngine.Random.Range(0,codeGirls.Length)]
                : codeBoys[UnityEngine.Random.Range(0,codeBoys.Length)];
                
                costume = String.Format(template,solo,solo,solo,solo);
            }

            CharacterType character = characterType[chartype];

            /*random card name from original bots naming set*/ 
            string[] botNames = new string[]{"Tiko","Brummo","Quasar","Pelko","Zorbix","Roy","Katie","Darryl","Zoey","Nuvo","ElBarto","Ranzo","Homero","Kelpo","Vimble","Tornado99","Waffle","Pixels","Accidental Genius","Acid Gosling","Admiral Tot","AgentHercules","Airport Hobo","Alley Frog","Alpha","AlphaReturns","Angel","AngelsCreed","Bearded Angler","Beetle King","Betty Cricket","Bit Sentinel","Bitmap","BlacKitten","Blister","Blistered Outlaw","Blitz","BloodEater","Bonzai","BoomBeachLuvr","BoomBlaster","Bootleg Taximan","Bowie","Bowler","Breadmaker","Broomspun","Buckshot","Bug Blitz","Bug Fire","Bugger","Cabbie","Candy Butcher","Capital F","Captain Peroxide","Celtic Charger","Cocktail","CollaterolDamage","CommandX","Commando","Congo Wire","Cool Iris","Cool Whip","Cosmo","Crash Override","Crash Test","Crazy Eights","Criss Cross","Cross Thread","Cujo","Cupid Dust","Daffy Girl","Dahlia Bumble","DaisyCraft","Dancing Madman","Dangle","DanimalDaze","Dark Horse","Darkside Orbit","Darling Peacock","Day Hawk","Desert Haze","Desperado","Devil Blade","Devil Chick","Dexter","Diamond Gamer","Digger","Disco Potato","Disco Thunder","DiscoMate","Don Stab","Doz Killer","Dredd","DriftDetector","DriftManiac","Drop Stone","Dropkick","Drugstore Cowboy","Ember Rope","Esquire","ExoticAlpha","EyeShooter","Fabulous","Fast Draw","FastLane","Father Abbot","FenderBoyXXX","Fennel Dove","Feral Mayhem","Fiend Oblivion","FifthHarmony","Fire Feline","Fire Fish","FireByMisFire","Fist Wizard","Flakes","Flame OUT","Flint","FlyGuardX","Flying Doodle","FrankenGrin","Freak","Frozen Explosion","Gadget","Gas Man","General Broomdog","General Finish","Ghostrider","Global meltdown","Glyph","Goatee Shield","Gov Skull","Grave Digger","Greek Rifle","Green Ghost","Green Scavenger","Guillotine","Gullyway","Guncap Slingbad","Gunhawk","HeroOfBlackday","High Kingdom Warrior","Highlander Monk","Hightower","Hog Butcher","Jelly Camber","Jester","JesterZilla","JigKraken","Jigsaw","Joker’s Grin","Judge","Junkyard Dog","K-9","K-Tin Man","Keystone","KiTParty","Kickstart","Kill Switch","Killah Goose","Kingfisher","KingofWolfstreet","Kitchen","Knight Light","Knuckles","Koi Diva","LFAKing","Lady Killer","Landfill Max","Lava Nibbler","Lazy Killer","LeSpank","LexusGTXXX","LifeRobber","Light Lion","LightInOut","LunaStar","Lunar Treat","Mad Irishman","Mad Jack","Mad Kid","Mad Rascal","Mad Robin","ManMaker","Manimal","Marbles","Marigold Loot","Married Man","MarshalKing","Marshmallow","MaxicanChoncho","MeetWit","Mental","Mercury Reborn","Metal Star","Midas","Midnight Rambler","Midnight Rider","MightyFellow","MindBuggle","Mindless Bobcat","Mint Ness","MonkeyKing","MonkeySmash","MonsterMania","Moon Solitaire","Mud Pie Man","Mule Skinner","Mum Mary","Murmur","Mustang","MysteryEnds","Mystic","Nacho","Natural Gold","New Cycle","New York Winder","Nickname Master","Night Magnet","Night Train","Nightmare King","NoiseFire","Nutmeg Riot","Old Man Winter","Old Orange Eyes","Old Regret","Omega Sub","Onion King","Osprey","Overrun","Papa Smurf","Paradise","Pearl Girl","Pepper Legs","Peppermint","Phoenix Tetra","PhoenixHeat","Pinball Wizard","Pink Hopper","PinkFloyd","PinkPanther","Pistol Hydro","Pixie Soldier","Pluto","Pogue","Polar Bee","Poppy Coffee","Poptart AK47","Prometheus","Psycho Thinker","Returns","RevengeOfOmega","Riff Raff","Roadblock","RoarSweetie","Rocky Highway","Roller Turtle","Romance Guppy","Rooster","Rude Sniper","Saint La-Z-Boy","Sandbox","Scare Stone","ScaryNinja","ScaryPumpkin","Scrapper","Scrapple","Screw","Screwtape","Seal Snake","Chocolate","Shadow Bishop","Shadow Chaser","Sherwood Gladiator","Shooter","ShowMeSunset","ShowMeUrguts","Sidewalk Enforcer","Sienna Princess","Silver Stone","Sir Shove","Skull Crusher","Sky Bully","Sky Herald","Slow Trot","SmartieQuest","SmashBuster","SmashDtrash","Snake Eyes","SnakeEye","SniperInstinct","SnoopWoot","Snow Cream","Snow Hound","Snow Pharaoh","SnowWhiteLuvr","Sofa King","Solo Kill","SpeedBreaker","Speedwell","SpellTansy","Station WMD","Street Squirrel","Subzero Taffy","Sugar Man","Suicide Jockey","Sultan of Speed","SunVolt","Swampmasher","Sweet Talker","Swerve","SwiftFox","SwiftSpeed","TWitMeet","Tacklebox","Take Away","Tan Stallion","TecTonic","Terror Master","Thanksgiving","The China Wall","The Dude","The Final Judgement","The Flying Mouse","The Happy Jock","The Howling Swede","The Shield Toronto","Third Moon","Thrasher","ThunderStroke","UCantBeatIt","Uncle Psycho","Vagabond Warrior","VenusLion","VenusQueen","Vicious Street","Voluntary","Vortex","Washer","Waylay Dave","Wheels","White Snare","Wholesome","Widow Curio","Willow Dragon","WindyGod","Winter Bite","Wolf Tribune","Wolverine","Woo Woo","Wooden Man","Yellow Menace","Zero Charisma","Zesty Dragon","Zod"};

            string[] botCountry = new string[]{"es","ar","cl","ph","pl","tr","br","co","fr","us","pk","pe","ru","mx","gr","in","default"};
            // Unity's integer Random.Range excludes its upper bound: ids run from bot0 to bot999
            // and board values from 0 to 12. A repeated bot id would make the Add in
            // OnPlayerConnected throw.
            NetworkPlayerInfo botPlayer = new NetworkPlayerInfo("bot"+UnityEngine.Random.Range(0,1000),botNames[UnityEngine.Random.Range(0,botNames.Length)],0,(BoardType)UnityEngine.Random.Range(0,13), character);
            botPlayer.country = botCountry[UnityEngine.Random.Range(0,botCountry.Length)];
            botPlayer.clientSessionId = "bot";
            botPlayer.gameVersion = Globals.MULTIPLAYER_LOCAL_VERSION;
            botPlayer.status = NetworkPlayerStatus.Initialized;

            MultiplayerConsumableType[] tmpPickups = new MultiplayerConsumableType[3];
            // Each of the three pickups is drawn from enum values 1 through 5.
            tmpPickups[0] = (MultiplayerConsumableType)(byte)UnityEngine.Random.Range(1,6);
            tmpPickups[1] = (MultiplayerConsumableType)(byte)UnityEngine.Random.Range(1,6);
            tmpPickups[2] = (MultiplayerConsumableType)(byte)UnityEngine.Random.Range(1,6);

             botPlayer.equippedPickups = tmpPickups;
             botPlayer.playerCustomizationSettings = costume;
            // check player indexes in use
            botPlayer.isBot = true;
            byte index = 0;
            List<byte> playerIndexInUse = new List<byte>();
            foreach (var player in playerList)
            {
                playerIndexInUse.Add(player.playerIndex);
            }
            // assign - use first available player index
            const int MaxPlayerCount = 3;
            // Same lowest-free-index rule as for joining players, checked against the current
            // roster.
            for (byte i = 0; i < MaxPlayerCount; i++)
            {
                if (!playerIndexInUse.Contains(i))
                {
                    index = i;
                    break;
                }
            }
            botPlayer.playerIndex = index;
            
            // send bots connection accepted.
            SendConnectionAccepted(botPlayer);
        }

        /// <summary>
        /// Adds the local player under the fixed id "playerLocal" with the current store and
        /// customization choices, through the same accept path as bots and remote players.
        /// </summary>
        public void CreatePlayerLocal()
        {

            NetworkPlayerInfo localPlayer = new NetworkPlayerInfo("playerLocal",
			                         Configuration.nicknameUser, 0,BR.Store.BusInventory.Instance.selectedBoard, BR.Store.BusInventory.Instance.selectedCharacter);
            localPlayer.clientSessionId = "playerLocal";
            localPlayer.gameVersion = Globals.MULTIPLAYER_LOCAL_VERSION;
            localPlayer.status = NetworkPlayerStatus.Initialized;
			localPlayer.equippedPickups = BR.Store.BusInventory.Instance.equippedMultiplayerConsumables;
			localPlayer.playerCustomizationSettings = GameRules.current.prefabList.GetCharacter(BusInventory.Instance.selectedCharacter).customization.currentPlayerCustomizationSettings;
            localPlayer.country = AlbeTix.BxAds.instance.GetCountry("default");
            
            // check player indexes in use
            byte index = 0;
            List<byte> playerIndexInUse = new List<byte>();
            foreach (var player in playerList)
            {
                playerIndexInUse.Add(player.playerIndex);
            }
            // assign - use first available player index
            const int MaxPlayerCount = 3;
            for (byte i = 0; i < MaxPlayerCount; i++)
            {
                if (!playerIndexInUse.Contains(i))
                {
                    index = i;
                    break;
                }
            }
            // The lowest free index among 0 to 2, falling back to 0 when all are in use.
            localPlayer.playerIndex = index;
            
            // send local player connection accepted.
            SendConnectionAccepted(localPlayer);
        }

        #endregion INetworkEntity
    }
}
