/*
 * Runs the multiplayer race on top of GameRules and exchanges its own network messages, all tagged
 * with one fixed message id. Every message starts with a one-byte MultiplayerGameRulesMessageType
 * that OnNetworkMessageReceived uses to dispatch: a map-load command loads the map and spawns
 * characters, a game-state message is re-raised locally through Messenger, and a speed-multiplier
 * message is applied with clock correction. On the host, LateUpdate ranks the playing racers every
 * frame by distance and broadcasts any position change. Characters are found through three lookup
 * dictionaries that subclasses fill through the virtual spawn and connection hooks. Stop and
 * OnDestroy detach this object from the network, Messenger and session events.
 */
using PrinoNex;
using PrinoNex.UNet;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BR.Multiplayer
{
    public class MultiplayerGameRules : GameRules, INetworkEntity
    {
        /// <summary>
        /// Carried as the second byte of a Command message, right after the type byte.
        /// </summary>
        public enum MultiplayerGameRulesCommand : byte
        {
            LoadGameMap
        }

        /// <summary>
        /// Always the first byte of every message this class sends or reads; values follow
        /// declaration order, so Command is 0, GameState 1 and ApplySpeedMultiplier 2.
        /// </summary>
        public enum MultiplayerGameRulesMessageType : byte
        {
            Command,
            GameState,
            ApplySpeedMultiplier
        }

        #region public members

        /// <summary>
        /// Returns the active GameRules only when it is this multiplayer subclass, and null in
        /// every other case, including when no rules are active.
        /// </summary>
        public static new MultiplayerGameRules current
        {
            get
            {
                if (GameRules.current != null && GameRules.current is MultiplayerGameRules)
                {
                    return ((MultiplayerGameRules)GameRules.current);
                }
                return null;
            }
        }

        #endregion

        #region private members

        UNetwork m_network;
        /// <summary>
        /// Caches UNetwork.current on first access; if that is still null, the lookup runs again on
        /// the next access.
        /// </summary>
        public UNetwork network
        {
            get
            {
                if (m_network == null)
                {
                    m_network = UNetwork.current;
                }
                return m_network;
            }
        }


        private bool m_isPartyOffline = false;

        public bool m_IsPartyOffline { get => m_isPartyOffline; set => m_isPartyOffline = value; }

        private string m_ServerCountry = "";

        public string ServerCountry { get => m_ServerCountry; set => m_ServerCountry = value; }

        protected MultiplayerSession m_session;
        protected MultiplayerSession session { get => m_session; set => m_session = value; }

        [SerializeField] protected string[] m_mapSceneNames;
        protected string[] _mapSceneNames { get => m_mapSceneNames; set => m_mapSceneNames = value; }

        [SerializeField] protected float m_startGameTimer = 2.0f;
        protected float _startGameTimer { get => m_startGameTimer; }

        [SerializeField] protected AnimationCurve m_characterSpeedCurve;
        protected AnimationCurve _characterSpeedCurve { get => m_characterSpeedCurve; }

        /// <summary>
        /// Nothing here fills this map, but LateUpdate indexes it directly, so every Playing player
        /// must have an entry or the lookup throws KeyNotFoundException.
        /// </summary>
        Dictionary<NetworkPlayerInfo, BusRushCharacter> m_playerInfoToCharacter;
        public Dictionary<NetworkPlayerInfo, BusRushCharacter> playerInfoToCharacter { get => m_playerInfoToCharacter; set => m_playerInfoToCharacter = value; }


        Dictionary<BusRushCharacter, NetworkPlayerInfo> m_characterToPlayerInfo;
        public Dictionary<BusRushCharacter, NetworkPlayerInfo> characterToPlayerInfo { get => m_characterToPlayerInfo; set => m_characterToPlayerInfo = value; }


        /// <summary>
        /// Keyed by network client id; the local character getter and ApplySpeedMultiplier both
        /// resolve characters through it.
        /// </summary>
        Dictionary<string, BusRushCharacter> m_idToCharacter;
        public Dictionary<string, BusRushCharacter> idToCharacter { get => m_idToCharacter; set => m_idToCharacter = value; }

        BusRushCharacter m_character;
        /// <summary>
        /// Resolves the local character lazily by looking up localClientId, and caches it once
        /// found; until the id map has entries it keeps returning null and retries.
        /// </summary>
        public override BusRushCharacter character
        {
            get
            {
                if (m_character == null && m_idToCharacter != null && m_idToCharacter.Count > 0 && network != null)
                {
                    m_idToCharacter.TryGetValue(network.localClientId, out m_character);
                }
                return m_character;
            }
        }


        /// <summary>
        /// Pickup odds for each race place, exposed read-only through the properties below.
        /// </summary>
        [Header("Pickup Get Chance Configuration")]
        [SerializeField] PickupChanceConfig[] m_firstPlace;
        [SerializeField] PickupChanceConfig[] m_secondPlace;
        [SerializeField] PickupChanceConfig[] m_thirdPlace;
        [SerializeField] public float[] m_crashPenaltyDurationMultiplier;
        public PickupChanceConfig[] firstPlacePickupChances { get => m_firstPlace; }
        public PickupChanceConfig[] secondPlacePickupChances { get => m_secondPlace; }
        public PickupChanceConfig[] thirdPlacePickupChances { get => m_thirdPlace; }


        [SerializeField] RubberbandingSpeedMultiplier m_characterRubberbanding;
        protected RubberbandingSpeedMultiplier _characterRubberbanding { get => m_characterRubberbanding; }

        [Header("Crash Configuration")]
        [SerializeField] public float m_crashPenalty = 0.5f; //default behavior from server host
        [SerializeField] public float m_crashPenaltyDuration = 1.0f; //default behavior from server host
        [SerializeField] MultiplayerCharacterCollisionHandler m_characterCollisionHandler;
        protected MultiplayerCharacterCollisionHandler _characterCollisionHandler { get => m_characterCollisionHandler; }

        [SerializeField] BusCharacterIA m_busCharacterIA;
        protected BusCharacterIA _busCharacterIA
        {
            get => m_busCharacterIA;
        }

        #endregion

        #region protected members

        /// <summary>
        /// Runs the base Initialize before counting this multiplayer start.
        /// </summary>
        protected virtual void Start()
        {
            Initialize();

            Configuration.multiplayerStartedCount++;
        }

        #endregion

        #region protected and private members

        protected int _numberConnections;
        /// <summary>
        /// Set by ConsumePickups once the equipped consumables have been spent.
        /// </summary>
        protected bool _pickupsConsumed;

        //--------------------------------------------------------

        Coroutine gameoverCoroutine = null;
        /// <summary>
        /// Number of racers already finished; LateUpdate uses it as the starting rank for everyone
        /// still playing, and only ranks while m_gameGoing is true.
        /// </summary>
        int m_finishedCharactersCount;
        bool m_gameGoing;

        #endregion

        //--------------------------------------------------------

        #region commands


        protected void SendCommand(MultiplayerGameRulesCommand command)
        {
            // Exactly two bytes: the message type, then the command.
            byte[] data = new byte[2];

            MemoryStream ms = new MemoryStream(data);
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write((byte)MultiplayerGameRulesMessageType.Command);
            writer.Write((byte)command);
            writer.Close();

            // Tagged with sharedMessageId so FilterNetworkMessage on every receiving peer accepts
            // it.
            network.Send(this.sharedMessageId, data, true, "broadcast");
        }

        protected void SendGameState(uint gameStateEventId, string receiverId = "broadcast")
        {
            // The type byte and a 4-byte uint fill the first five bytes; the sixth stays zero and
            // the reader never reads it.
            byte[] data = new byte[6];

            MemoryStream ms = new MemoryStream(data);
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write((byte)MultiplayerGameRulesMessageType.GameState);
            writer.Write(gameStateEventId);
            writer.Close();

            // receiverId defaults to broadcast, but one client id can be passed to send to a
            // single peer.
            network.Send(this.sharedMessageId, data, true, receiverId);
        }
        #endregion

        //--------------------------------------------------------

        #region rules interface
        //--------------------------------------------------------

        public override void Stop()
        {
            // Base shutdown runs first, then this object leaves the network listeners so no
            // further messages reach OnNetworkMessageReceived.
            base.Stop();

            if (this.network != null)
            {
                this.network.listeners.Remove(this);
            }

            // Stop also runs from OnDestroy, so these removals can happen twice for the same
            // handlers.
            Messenger.RemoveListener<Collision>((uint)BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
            Messenger.RemoveListener<Collision>((uint)BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
            Messenger.RemoveListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
            Messenger.RemoveListener<float>((uint)BusEvent.CharacterEvents.DistanceUpdated, OnDistanceUpdated);
            Messenger.RemoveListener<BusRushCharacter>((uint)MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, OnFinishLineCrossed);
        }

        //--------------------------------------------------------

        void LateUpdate()
        {
            // Ranking is host-only and needs a running game, a session and the character map.
            if (!m_network.isHost || !m_gameGoing || m_session == null || m_playerInfoToCharacter == null)
            {
                return;
            }

            byte count = 0;
            foreach (NetworkPlayerInfo playerInfo in this.m_session.playerList)
            {
                if (playerInfo.status == NetworkPlayerStatus.Playing)
                {
                    // Rank counts from zero: it starts at the finished count and adds one for each
                    // other playing racer strictly ahead by currentDistance. With 1 finished and 2
                    // racers ahead, count is 3; racers at equal distance do not count, so they
                    // share a rank.
                    count = (byte)m_finishedCharactersCount;
                    foreach (NetworkPlayerInfo player in this.m_session.playerList)
                    {
                        if (player.id != playerInfo.id && player.status == NetworkPlayerStatus.Playing && m_playerInfoToCharacter[player].currentDistance > m_playerInfoToCharacter[playerInfo].currentDistance)
                        {
                            count++;
                        }
                    }

                    // Sending only on change keeps the broadcast from repeating every frame.
                    if (playerInfo.playerPosition != count)
                    {
                        playerInfo.playerPosition = count;
                        // Only the PlayerPosition flag is sent, to all peers.
                        m_session.SendPlayerInfo(playerInfo, false, NetworkPlayerDataFlags.PlayerPosition, "broadcast");
                    }
                }
            }
        }

        //--------------------------------------------------------

        protected override void OnDestroy()
        {
            // Base teardown, then Stop, then the session event handlers are detached if a session
            // was set.
            base.OnDestroy();
            this.Stop();
            if (m_session != null)
            {
                m_session.OnPlayerDisconnectedEvent -= this.OnPlayerDisconnectedEvent;
                m_session.OnPlayerConnectedEvent -= this.OnPlayerConnectedEvent;
            }
        }

        /// <summary>
        /// Spends one unit of each equipped multiplayer consumable, then records that this
        /// happened.
        /// </summary>
        protected void ConsumePickups()
        {
            MultiplayerConsumableType[] consumables = BR.Store.BusInventory.Instance.equippedMultiplayerConsumables;
            for (int i = 0; i < consumables.Length; i++)
            {
                BR.Store.BusInventory.Instance.GetMultiplayerConsumableProduct(consumables[i]).Consume(1);
            }
            _pickupsConsumed = true;
        }

        /// <summary>
        /// Drops the request when the client id is null or has no live character. A timestamped
        /// request from a non-host sender is also dropped when the session has no info for that
        /// sender.
        /// </summary>
        public virtual void ApplySpeedMultiplier(string clientId, string sharedId, float startMultiplier, float moveTowards, float time, bool selfDisable = false, string senderId = "host", float timeStamp = -1.0f)
        {
            BusRushCharacter targetCharacter;
            if (clientId == null || m_idToCharacter == null || !m_idToCharacter.TryGetValue(clientId, out targetCharacter) || targetCharacter == null)
            {
                return;
            }

            NetworkPlayerInfo senderInfo = null;
            if (timeStamp > 0.0f && senderId != "host")
            {
                senderInfo = MultiplayerSessionManager.currentSession.GetPlayerInfo(senderId);
                if (senderInfo == null)
                {
                    return;
                }
            }

            // The key is sharedId followed by clientId, for example "boost" and "p2" give
            // "boostp2"; when a component with that key is found it is reinitialized, and a new
            // one is added only when none is found.
            MultiplayerSpeedMultiplier speedMultiplier = MultiplayerSpeedMultiplier.FindSpeedMultiplier(targetCharacter.gameObject, sharedId + clientId);

            if (speedMultiplier == null)
            {
                speedMultiplier = targetCharacter.gameObject.AddComponent<MultiplayerSpeedMultiplier>();
            }

            //sync the different time of each character
            if (timeStamp > 0.0f)
            {
                //calculate the timming between the who is in the middle of the effect and the player
                float serverTimeStamp = 0.0f;
                //get the server start timestamp
                if (senderId == "host")
                {
                    serverTimeStamp = MultiplayerSessionManager.currentSession.networkGameInfo.serverGameStartTimestamp;
                }
                else
                {
                    //Get the player time that he started
                    serverTimeStamp = senderInfo.gameStartTimestamp;
                }

                float myPlayerGameStartTimeStamp = 0.0f;
                if (!network.isHost)
                {
                    myPlayerGameStartTimeStamp = MultiplayerSessionManager.currentSession.GetPlayerInfo(network.localClientId).gameStartTimestamp;
                }
                else
                {
                    myPlayerGameStartTimeStamp = MultiplayerSessionManager.currentSession.networkGameInfo.serverGameStartTimestamp;
                }

                // Moves the sender's timestamp onto the local timeline by the gap between the two
                // game-start times. Example: sender start 10, local start 12, timeStamp 15 gives
                // sentTime 17; at unscaledTime 17.5 the effect starts 0.5 seconds in.
                float sentTime = timeStamp + (myPlayerGameStartTimeStamp - serverTimeStamp);
                float elapsedTime = Time.unscaledTime - sentTime;

                speedMultiplier.Initialize(startMultiplier, moveTowards, time, clientId, sharedId + clientId, selfDisable, elapsedTime);
            }
            else
            {
                // Without a timestamp the effect starts from its beginning, with zero elapsed
                // time.
                speedMultiplier.Initialize(startMultiplier, moveTowards, time, clientId, sharedId + clientId, selfDisable, 0.0f);
            }
        }
        #endregion

        #region game events
        /// <summary>
        /// Empty hook that subclasses override to react to front collisions.
        /// </summary>
        protected virtual void OnCharacterFrontCollision(Collision col)
        {
            
        }

        protected virtual void OnCharacterSideCollision(Collision col)
        {
            
        }

        //--------------------------------------------------------

        public void OnCharacterGrounded(GameObject floor)
        {
            ObstacleController obstacleObj = floor.GetComponentInParent<ObstacleController>();
        }

        //--------------------------------------------------------

        protected void OnDistanceUpdated(float distance)
        {
            // Stores the latest distance in distanceValue.
            this.distanceValue = distance;
        }

        #endregion

        #region network

        //--------------------------------------------------------

        public string sharedMessageId
        {
            get
            {
                // Constant id that every peer uses for these messages.
                return "MultiplayerGameRules";
            }
        }

        //--------------------------------------------------------

        public bool FilterNetworkMessage(string messageId, string senderId)
        {
            // Accepts a message only by its id; the sender is not checked.
            return sharedMessageId.Equals(messageId);
        }

        /// <summary>
        /// Empty here; subclasses create the character for one player and are expected to fill the
        /// lookup maps.
        /// </summary>
        protected virtual void SpawnCharacter(NetworkPlayerInfo playerInfo)
        {
           
        }

        //--------------------------------------------------------

        protected IEnumerator LoadMapSceneRoutine(System.Action callback = null)
        {
            Debug.Log("Loading Map");
            // Loaded additively, so scenes that are already open stay loaded; the map name comes
            // from the session's game info.
            AsyncOperation loadOp = SceneManager.LoadSceneAsync(m_session.networkGameInfo.mapName, LoadSceneMode.Additive);
            // Waits one frame at a time until the load finishes, then runs the callback.
            while (!loadOp.isDone)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        protected void SpawnCharacters()
        {
            // Spawns for every entry in playerList, whatever its status.
            foreach (NetworkPlayerInfo playerInfo in this.m_session.playerList)
            {
                SpawnCharacter(playerInfo);
            }
        }

        private void OnCommandReceived(MultiplayerGameRulesCommand command)
        {
            switch (command)
            {
                case MultiplayerGameRulesCommand.LoadGameMap:
                    // Characters are spawned only after the map scene has finished loading.
                    this.StartCoroutine(this.LoadMapSceneRoutine(() =>
                    {
                        SpawnCharacters();

                        // Only clients report LoadedGameMap; the host does not send its own
                        // status.
                        if (!network.isHost)
                        {
                            m_session.localPlayerInfo.status = NetworkPlayerStatus.LoadedGameMap;
                            // Only the Status flag is sent.
                            m_session.SendPlayerInfo(m_session.localPlayerInfo, true, NetworkPlayerDataFlags.Status);
                        }
                    }
                    ));
                    break;
            }
        }

        //--------------------------------------------------------

        public void OnNetworkMessageReceived(string senderClientId, byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(ms);

            // The first byte chooses how the rest is read; unknown types fall through the switch
            // and are ignored, and a payload that is too short makes BinaryReader throw.
            MultiplayerGameRulesMessageType messageType = (MultiplayerGameRulesMessageType)reader.ReadByte();

            switch (messageType)
            {
                case MultiplayerGameRulesMessageType.Command:
                    OnCommandReceived((MultiplayerGameRulesCommand)reader.ReadByte());
                    break;

                case MultiplayerGameRulesMessageType.GameState:
                    // The uint read here is raised as a local Messenger event id.
                    Messenger.Broadcast(reader.ReadUInt32());
                    break;

                case MultiplayerGameRulesMessageType.ApplySpeedMultiplier:
                    // Fields must be read in the same order the sender wrote them; strings use
                    // BinaryReader's length-prefixed format.
                    string clientId = reader.ReadString();
                    string sharedId = reader.ReadString();
                    float startMultiplier = reader.ReadSingle();
                    float moveTowards = reader.ReadSingle();
                    float time = reader.ReadSingle();
                    bool selfDisable = reader.ReadBoolean();
                    string senderId = reader.ReadString();
                    float timeStamp = reader.ReadSingle();
                    ApplySpeedMultiplier(clientId, sharedId, startMultiplier, moveTowards, time, selfDisable, senderId, timeStamp);
                    break;
            }
        }
        #endregion

        #region local events

        /// <summary>
        /// Empty hook for subclasses, run when a character reaches the finish line.
        /// </summary>
        protected virtual void OnFinishLineCrossed(BusRushCharacter character)
        {

        }

        /// <summary>
        /// Empty hook for subclasses to end the race early.
        /// </summary>
        protected virtual void OnFinishForce()
        {
            
        }

        #endregion

        /// <summary>
        /// Empty hook for subclasses, run when a network client connects.
        /// </summary>
        public virtual void OnNetworkConnected(string clientId)
        {
            
        }

        public virtual void OnNetworkDisconnected(string clientId)
        {
            
        }

        /// <summary>
        /// Empty hook for session join events; the handler is detached in OnDestroy.
        /// </summary>
        protected virtual void OnPlayerConnectedEvent(NetworkPlayerInfo networkPlayerInfo)
        {
           
        }

        /// <summary>
        /// Empty hook for session leave events; the handler is detached in OnDestroy.
        /// </summary>
        protected virtual void OnPlayerDisconnectedEvent(NetworkPlayerInfo networkPlayerInfo)
        {
            
        }

    }
}
