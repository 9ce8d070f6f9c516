/*
 * Runs a networked race in which a host session is topped up with bots, and tracks each racer from
 * spawn to finish. Initialize registers listeners and starts a coroutine that waits for a session
 * and for three players. It then moves everyone through the Connected and ReadyToPlay statuses. On
 * the host, that coroutine also picks a map, loads it, spawns characters, waits for LoadedGameMap,
 * then broadcasts GameStart and, after a countdown, InGame. Three dictionaries linking player
 * info, character and player id are shared by spawning, collision, ranking, finishing and
 * disconnect handling, and must change together. LateUpdate ranks Playing racers by distance;
 * finish-line and forced-finish handlers assign final places and end the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrinoNex;
using BR;
using BR.Multiplayer;
using System.Linq;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace BR.Multiplayer
{
    /// <summary>
    /// Host-side code decides statuses, places and game state and broadcasts them; both host and
    /// clients react to collisions and finish-line events locally.
    /// </summary>
    public class MultiplayerGameRulesOffline : MultiplayerGameRules
    {
        /// <summary>
        /// Initialize only starts the initialization routine while this is null, so a repeated
        /// Initialize does not start a second one; OnNetworkDisconnected stops it through this
        /// handle.
        /// </summary>
        Coroutine m_gameServerInitializationCoroutine = null;

        //DEFAULT IA PARAMS//
        bool m_iaCreated = false;
        /// <summary>
        /// Non-null while WaitCreateCharacterIA runs, which keeps OnPlayerConnectedEvent from
        /// starting a second bot-creation routine; the routine resets it to null when it ends.
        /// </summary>
        Coroutine m_createCharacteIACoroutine = null;
        Coroutine finalizeServerRoutine = null;
        /// <summary>
        /// Yields null instead of throwing when the active GameRules is some other rules type, so
        /// callers must check for null.
        /// </summary>
        public static MultiplayerGameRulesOffline current
        {
            get
            {
                if (GameRules.current != null && GameRules.current is MultiplayerGameRulesOffline)
                    return (MultiplayerGameRulesOffline)GameRules.current;

                return null;
            }
        }

        /// <summary>
        /// The offline flag is set after base.Start has run.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            m_IsPartyOffline = true;
        }
        /// <summary>
        /// Stop undoes what this sets up: it removes the network listener and every Messenger
        /// subscription added here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            network.listeners.Add(this);

            // The three maps start empty on each Initialize; SpawnCharacter fills all three
            // together and OnPlayerDisconnectedEvent empties all three together.
            playerInfoToCharacter = new Dictionary<NetworkPlayerInfo, BusRushCharacter>();
            characterToPlayerInfo = new Dictionary<BusRushCharacter, NetworkPlayerInfo>();
            idToCharacter = new Dictionary<string, BusRushCharacter>();

            prefabList = FindObjectOfType<PrefabManager>();

            // Each AddListener here has a matching RemoveListener in Stop with the same event id
            // and handler; a new subscription needs its pair there too.
            Messenger.AddListener<Collision>((uint)BusEvent.CollisionEvents.Front, new Callback<Collision>(OnCharacterFrontCollision));
            Messenger.AddListener<Collision>((uint)BusEvent.CollisionEvents.Side, new Callback<Collision>(OnCharacterSideCollision));
            Messenger.AddListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, new Callback<GameObject>(OnCharacterGrounded));
            Messenger.AddListener<float>((uint)BusEvent.CharacterEvents.DistanceUpdated, new Callback<float>(OnDistanceUpdated));

            Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, new Callback<BusRushCharacter>(OnFinishLineCrossed));

            if (m_gameServerInitializationCoroutine == null)
                m_gameServerInitializationCoroutine = StartCoroutine(GameServerInitializationRoutine());
        }


        /// <summary>
        /// Runs on host and clients alike; the host-only blocks drive the game state, while a
        /// client only reports its own status and then logs the end.
        /// </summary>
        IEnumerator GameServerInitializationRoutine()
        {
            Debug.Log("// Espero por sesion activa");
            // Polls once per frame until a session exists; nothing else in this class uses the
            // session before then.
            while (MultiplayerSessionManager.currentSession == null)
                yield return null;

            session = MultiplayerSessionManager.currentSession;
            // Collisions between players are switched off in the shared game info before any
            // character exists.
            session.networkGameInfo.playerCollisionEnabled = false;

            session.OnPlayerDisconnectedEvent += OnPlayerDisconnectedEvent;
            session.OnPlayerConnectedEvent += OnPlayerConnectedEvent;

            Debug.Log("// Cuando arranca esto, ya estamos esperando conexiones.");
            Coroutine loadMapRoutine = null;
            if (network.isHost)
            {
                // The host first waits for at least one player. Then every peer waits for three.
                // For example, one human connection starts WaitCreateCharacterIA, whose two bots
                // bring the count to three.
                while (session.playerCount < 1)
                {
                    yield return null;
                }
            }
              while (session.playerCount < 3)
                yield return null;

            if (network.isHost)
            {
               
                // Once three players are present, the host marks the game as starting and refuses
                // further connections, so the player list is fixed from here on.
                session.networkGameInfo.state = NetworkGameState.StartingGame;
                session.refuseIncomingConnections = true;  
            }

            Debug.Log("// Esperamos a que los players esten Connected para estar seguros de que su PlayerInfo esta completa.");
            // Waits until all players report Connected, with 30 passed as the limit to
            // WaitForAllPlayerStatus, so their player info is complete before readiness is
            // exchanged.
            yield return session.WaitForAllPlayerStatus(NetworkPlayerStatus.Connected, 30);
            // Only clients announce ReadyToPlay here; the host does not change its own status at
            // this step.
            if (!network.isHost)
            {
                // Envio que estoy listo para cargar el game map.
                session.localPlayerInfo.status = NetworkPlayerStatus.ReadyToPlay;
                session.SendPlayerInfo(session.localPlayerInfo, true, NetworkPlayerDataFlags.Status, "broadcast");
            }

            Debug.Log("// Esperamos a que los players esten Ready para estar seguros de que estan listos para iniciar el game.");
             // The host goes on to pick a map only after every player has reported ReadyToPlay, or
             // after the wait's limit.
             yield return session.WaitForAllPlayerStatus(NetworkPlayerStatus.ReadyToPlay, 30);

           

            if (network.isHost)
            {
                // Frame rate is pinned to 60 on the host only.
                Application.targetFrameRate = 60;
                // Cargo el mapa
              
                session.networkGameInfo.mapName = _mapSceneNames[UnityEngine.Random.Range(0, _mapSceneNames.Length)];
             
                // The map name is chosen at random from _mapSceneNames before loading starts and
                // before game info is broadcast, so clients receive the same name. The LoadGameMap
                // command then starts their local load.
                loadMapRoutine = StartCoroutine(LoadMapSceneRoutine());
                session.SendGameInfo(true, "broadcast");

                //Envio que inicie la carga local
                SendCommand(MultiplayerGameRulesCommand.LoadGameMap);

                //Espero que este cargada la escena y que los pjs estén creados.
                yield return loadMapRoutine;
                // Spawning waits for the map load to finish so characters are placed in the loaded
                // scene.
                SpawnCharacters();

                // Espero a que todos me digan que terminaron de cargar el mapa.
                yield return session.WaitForAllPlayerStatus(NetworkPlayerStatus.LoadedGameMap, 30);


                // Envio el gamestate en ingame.
                session.networkGameInfo.state = NetworkGameState.InGame;
                // The InGame state is written to the shared game info and broadcast before the
                // GameStart event goes out.
                session.SendGameInfo(true, "broadcast");

                // Each game-state event is sent twice: over the network for the other peers, and
                // through Messenger for listeners on the host itself.
                SendGameState((uint)BusEvent.GameStateEvents.GameStart, "broadcast");
                Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameStart);
               

                // Blocks for the whole countdown, so InGame and the movement start come only after
                // _startGameTimer has elapsed.
                yield return GameStartCountdownRoutine();

                SendGameState((uint)BusEvent.GameStateEvents.InGame, "broadcast");
                Messenger.Broadcast((uint)BusEvent.GameStateEvents.InGame);


                Debug.Log("Should Start Movement Now... " + playerInfoToCharacter.Values.Count);

                // Starts movement for every spawned character, bots included, because only the
                // host reaches this point.
                foreach (BusRushCharacter playerCharacter in playerInfoToCharacter.Values)
                {
                    playerCharacter.StartMovement();
                }
            }
            Debug.Log("Initialization End");
        }

        /// <summary>
        /// Adds each frame's scaled Time.deltaTime until the total reaches _startGameTimer seconds.
        /// For example, a 3 second timer at 60 frames per second ends after about 180 frames.
        /// </summary>
        IEnumerator GameStartCountdownRoutine()
        {
            float elapsedTime = 0;
            float syncStep = 0;

            while (elapsedTime < _startGameTimer)
            {
                yield return null;
                elapsedTime += Time.deltaTime;
                syncStep += Time.deltaTime;
                
            }
        }

        /// <summary>
        /// Undoes Initialize; network is null-checked because Stop may run when no network was set
        /// up.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

            if (network != null)
            {
                network.listeners.Remove(this);
            }

            // A new Callback built from the same method on this instance compares equal to the one
            // added in Initialize, which is what lets these removals find the subscriptions.
            Messenger.RemoveListener<Collision>((uint)BusEvent.CollisionEvents.Front, new Callback<Collision>(OnCharacterFrontCollision));
            Messenger.RemoveListener<Collision>((uint)BusEvent.CollisionEvents.Side, new Callback<Collision>(OnCharacterSideCollision));
            Messenger.RemoveListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, new Callback<GameObject>(OnCharacterGrounded));
            Messenger.RemoveListener<float>((uint)BusEvent.CharacterEvents.DistanceUpdated, new Callback<float>(OnDistanceUpdated));

            Messenger.RemoveListener<BusRushCharacter>((uint)MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, new Callback<BusRushCharacter>(OnFinishLineCrossed));
        }

        /// <summary>
        /// Holds the delayed game-over UI call started by OnGameOver, so a player disconnect can
        /// cancel it.
        /// </summary>
        Coroutine gameoverCoroutine = null;

        /// <summary>
        /// Number of players who have been given a final place. Finishers get places 0, 1, 2 in
        /// order, and live ranking counts up from this value.
        /// </summary>
        int m_finishedCharactersCount = 0;
        /// <summary>
        /// True from OnIngame until every player has finished or a finish is forced; while false,
        /// LateUpdate does no ranking and finish handling does not end the game again.
        /// </summary>
        bool m_gameGoing = false;

        /// <summary>
        /// Host only. Each Playing racer's place is the number of finished racers plus the number
        /// of other Playing racers with a greater distance. For example, with one finished and
        /// three racing at 120, 100 and 80, their places are 1, 2 and 3. Equal distances give equal
        /// places. The work grows with the square of the player count.
        /// </summary>
        void LateUpdate()
        {
            if (network.isHost && m_gameGoing && session != null && playerInfoToCharacter != null)
            {
                byte position = 0;
                foreach (NetworkPlayerInfo networkPlayerInfo in session.playerList)
                {
                    if (networkPlayerInfo.status == NetworkPlayerStatus.Playing)
                    {
                        position = (byte)m_finishedCharactersCount;

                        foreach (NetworkPlayerInfo networkPlayerInfo2 in session.playerList)
                        {
                            if (networkPlayerInfo2.id != networkPlayerInfo.id && networkPlayerInfo2.status == NetworkPlayerStatus.Playing)
                            {
                                // Every player with Playing status must have a character in
                                // playerInfoToCharacter, or this indexer throws.
                                if (playerInfoToCharacter[networkPlayerInfo2].currentDistance > playerInfoToCharacter[networkPlayerInfo].currentDistance)
                                {
                                    position++;
                                }
                            }
                        }

                        // A place is sent only when it changes, so a stable race sends no position
                        // updates.
                        if (networkPlayerInfo.playerPosition != position)
                        {
                            networkPlayerInfo.playerPosition = position;
                            session.SendPlayerInfo(networkPlayerInfo, false, NetworkPlayerDataFlags.PlayerPosition, "broadcast");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Runs on each peer when GameStart is handled: it advances the mission counter, records
        /// the first in-game entry, shows the in-game UI and logs an analytics event when any bot
        /// is present.
        /// </summary>
        public override void OnGameStart()
        {
            base.OnGameStart();

            Configuration.playMultiplayerCount++;   //Trigger mission!


            // Stored as 1 under this key once any multiplayer game reaches its start.
            FilePlayerPrefs.SetInt("MultiplayerFirstIngameEntry", 1);

            global::UI.GUIManager.instance.ReplaceUI(ConstGUI.ingameMultiplayer);

            // Counts bots among spawned characters only; players without a character are not
            // counted.
            var botCount = 0;
            foreach (KeyValuePair<NetworkPlayerInfo, BusRushCharacter> keyValuePair in playerInfoToCharacter)
            {
                if (keyValuePair.Key.isBot)
                {
                    botCount++;
                }
            }

            if (botCount > 0)
            {
                if (playerInfoToCharacter.Count == 2)
                {
                    AnalyticsEventSender.Instance.LogEvent("multiplayer_initialized_with_IA");
                }

                AnalyticsEventSender.Instance.LogEvent("multiplayer_initialized_with_IA");
            }
            
            

        }

        /// <summary>
        /// Marks the race as running. On the host, it also stamps the server start time and each
        /// player's start time with Time.unscaledTime, sets every player to Playing and broadcasts
        /// both. ApplySpeedMultiplier later uses these timestamps to turn a sender's time into
        /// local time.
        /// </summary>
        public override void OnIngame()
        {
            base.OnIngame();

            m_gameGoing = true;

            if (network.isHost)
            {
              
                session.networkGameInfo.serverGameStartTimestamp = Time.unscaledTime;
                session.SendGameInfo(true, "broadcast");

                // Indexes playerList with session.playerCount as the bound, so the count and the
                // list must agree.
                for (int i = 0; i < session.playerCount; i++)
                {
                   

                    if (session.playerList[i] != null && session.playerList[i].isBot)
                    {
                        
                        session.playerList[i].gameStartTimestamp =Time.unscaledTime;
                        session.playerList[i].status = NetworkPlayerStatus.Playing;
                        session.SendPlayerInfo(session.playerList[i], true, NetworkPlayerDataFlags.Status | NetworkPlayerDataFlags.GameStartTimeStamp, "broadcast");
                    }
                    else
                    {
                        // ConsumePickups is only called while _pickupsConsumed is false.
                        if (!_pickupsConsumed)
                            ConsumePickups();

                        session.playerList[i].gameStartTimestamp = Time.unscaledTime;
                        session.playerList[i].status = NetworkPlayerStatus.Playing;
                        session.SendPlayerInfo(session.playerList[i], true, NetworkPlayerDataFlags.Status | NetworkPlayerDataFlags.GameStartTimeStamp, "broadcast");
                        foreach (BusRushCharacter playerCharacter in playerInfoToCharacter.Values)
                        {
                            // For each non-bot player, every character is set to the "Corre"
                            // animation state and told to start moving.
                            playerCharacter.armature.animator.Play("Corre");
                            playerCharacter.StartMovement();
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Restarts in-game music at 0.5. If only one character is left, the game-over UI opens at
        /// once and each remaining character is stopped: its collisions are turned off, its speed
        /// multipliers are disabled, and a stop multiplier is applied. Otherwise the UI opens after
        /// a delay of 4 through WaitAndCall.
        /// </summary>
        public override void OnGameOver()
        {
            base.OnGameOver();

            //Play Music
            SoundManager.Instance.ReplaceDefaultMusicDataBase(null);
            SoundManager.Instance.PlayInGame(0.5f);

            // Reads the count through MultiplayerGameRules.current, not through this instance's
            // own field.
            if(MultiplayerGameRules.current.playerInfoToCharacter.Count == 1){
                global::UI.GUIManager.instance.ReplaceUI(ConstGUI.gameoverMultiplayer, 1);

                foreach(KeyValuePair<BusRushCharacter, NetworkPlayerInfo> keyValuePair in characterToPlayerInfo)
                {
                    BusRushCharacter character = keyValuePair.Key;
                    character.motor.SetCollisionsEnabled(false);
                
                    string clientId = keyValuePair.Value.id;
                    MultiplayerSpeedMultiplier[] speedMultipliers = character.GetComponents<MultiplayerSpeedMultiplier>();
                
                    //Disable speedMultipliers
                    foreach(MultiplayerSpeedMultiplier speedMultiplier in speedMultipliers)
                    {
                        speedMultiplier.Disable();
                    }
                    // Applied after the disable loop, so a multiplier added by this call is not
                    // caught by that loop. It starts at 1 and moves to 0 over 1.
                    ApplySpeedMultiplier(clientId, "stopFinish"+clientId, 1f, 0f, 1f);
                }
            }
            else
            {
                // The handle is kept so OnPlayerDisconnectedEvent can stop this delayed UI switch.
                gameoverCoroutine = this.WaitAndCall(() => {
                    global::UI.GUIManager.instance.ReplaceUI(ConstGUI.gameoverMultiplayer);
                }, 4);
            }
                
        }

        /// <summary>
        /// Finds the character's multiplier keyed by sharedId + clientId, or adds one, and starts
        /// it. A positive timeStamp is taken as the sender's time and moved to the local clock. For
        /// example, with sender start 10, local start 12 and timeStamp 15, it maps to 17; at local
        /// time 18 the multiplier starts 1 second in. The default of -1 starts from 0.
        /// </summary>
        public override void ApplySpeedMultiplier(string clientId, string sharedId, float startMultiplier, float moveTowards, float time, bool selfDisable = false, string senderId = "host", float timeStamp = -1)
        {
            base.ApplySpeedMultiplier(clientId, sharedId, startMultiplier, moveTowards, time, selfDisable, senderId, timeStamp);

            // clientId must belong to a spawned character, or the idToCharacter indexer throws.
            MultiplayerSpeedMultiplier speedMultiplier = MultiplayerSpeedMultiplier.FindSpeedMultiplier(idToCharacter[clientId].gameObject, sharedId + clientId);

            if (speedMultiplier == null)
                speedMultiplier = idToCharacter[clientId].gameObject.AddComponent<MultiplayerSpeedMultiplier>();

            if (timeStamp > 0)
            {
                float _senderGameStartTimestamp = 0;
                // "host" means the sender's clock reference is the server start timestamp; any
                // other id uses that player's own start timestamp.
                if (senderId == "host")
                {
                    _senderGameStartTimestamp = MultiplayerSessionManager.currentSession.networkGameInfo.serverGameStartTimestamp;
                }
                else
                {
                    _senderGameStartTimestamp = MultiplayerSessionManager.currentSession.GetPlayerInfo(senderId).gameStartTimestamp;
                }

                float _localGameStartTimestamp = 0;
                // On a client, the local reference is its own player's start time; on the host, it
                // is the server start time.
                if (!network.isHost)
                {
                    _localGameStartTimestamp = MultiplayerSessionManager.currentSession.GetPlayerInfo(network.localClientId).gameStartTimestamp;
                }
                else
                {
                    _localGameStartTimestamp = MultiplayerSessionManager.currentSession.networkGameInfo.serverGameStartTimestamp;

                }

                float timeStampDiff = timeStamp + (_localGameStartTimestamp - _senderGameStartTimestamp);

                float elapsedTime = Time.unscaledTime - timeStampDiff;

                speedMultiplier.Initialize(startMultiplier, moveTowards, time, clientId, sharedId + clientId, selfDisable, elapsedTime);

            }
            else
            {
                speedMultiplier.Initialize(startMultiplier, moveTowards, time, clientId, sharedId + clientId, selfDisable, 0);
            }

        }

        /// <summary>
        /// Handles a character hitting an obstacle. The crash effect plays and the obstacle is
        /// destroyed on every peer that sees the hit. A bubble absorbs the hit, and only the owning
        /// peer, local player or bot host, uses it up, so it is spent once. Without a bubble, the
        /// collision multiplier starts at m_crashPenalty and moves to 1. The time is
        /// m_crashPenaltyDuration times the entry for the player's place; for example, 2 × 1.5
        /// gives 3.
        /// </summary>
        protected override void OnCharacterFrontCollision(Collision col)
        {
            base.OnCharacterFrontCollision(col);

            ObstacleController obstacle = col.collider.GetComponentInParent<ObstacleController>();
            // The character comes from the first contact's own collider; it must be a spawned
            // character, or the characterToPlayerInfo indexer throws.
            BusRushCharacter character = col.contacts[0].thisCollider.GetComponentInParent<BusRushCharacter>();
            NetworkPlayerInfo playerInfo = characterToPlayerInfo[character];
            if (obstacle && obstacle.enabled)
            {
                //if have bubble
                Bubble _bubble = character.GetComponentInChildren<Bubble>();
                if (CrashEffect.instance != null)
                {
                    CrashEffect.instance.Play(obstacle.gameObject.GetAllColliderBounds());
                }
                Destroy(obstacle.gameObject);
                //bubble has save us!
                if (_bubble != null)
                {
                    if (playerInfo.id == network.localClientId || playerInfo.isBot)
                    {
                        _bubble.SendBubbleTimeOver();
                        _bubble.DestroyBubble();
                    }
                }
                else
                {

                    //Penalty time
                    MultiplayerSpeedMultiplier speedMultiplier = MultiplayerSpeedMultiplier.FindSpeedMultiplier(character.gameObject, "collisionSpeedMultiplier" + playerInfo.id);
                    // Searches by the same id string that SpawnCharacter gives the collision
                    // multiplier, and indexes the duration table by the current place from
                    // LateUpdate or the finish handlers.
                    speedMultiplier.Initialize(m_crashPenalty, 1f, m_crashPenaltyDuration * m_crashPenaltyDurationMultiplier[(int)playerInfo.playerPosition], playerInfo.id, "collisionSpeedMultiplier" + playerInfo.id, true);

                    //Sync character position
                    if (playerInfo.id == network.localClientId)
                    {
                        // Only the local player's peer pushes a position sync after the penalty.
                        character.GetComponent<MultiplayerBusRushCharacterSynchronizer>().SendPositionInfo(true, false);
                    }
                }
            }
        }

        /// <summary>
        /// A side hit crashes the character only without a bubble. It uses the sign of the relative
        /// x velocity, which Mathf.Sign makes 1 for zero. The character is sent back to its last
        /// lane either way.
        /// </summary>
        protected override void OnCharacterSideCollision(Collision col)
        {
            base.OnCharacterSideCollision(col);

            BusRushCharacter character = col.contacts[0].thisCollider.GetComponentInParent<BusRushCharacter>();


            if (character.GetComponentInChildren<Bubble>() == null)
                character.Crash(0, Mathf.Sign(col.relativeVelocity.x));
            character.MoveToLastLane();

            //Sync character position
            if (characterToPlayerInfo[character].id == network.localClientId && character.GetComponentInChildren<Bubble>() == null)
            {
                // Only the local player's peer sends a position sync, and only when no bubble took
                // the hit.
                character.GetComponent<MultiplayerBusRushCharacterSynchronizer>().SendPositionInfo(true, false);
            }
        }

        /// <summary>
        /// A player who already has a character is skipped, so duplicate spawn calls add nothing.
        /// Otherwise the character is built from the prefab for its type. Its sync, speed, pickup,
        /// rubberbanding and distance components are added, and it is registered in all three maps.
        /// </summary>
        protected override void SpawnCharacter(NetworkPlayerInfo playerInfo)
        {
            base.SpawnCharacter(playerInfo);

            if (playerInfoToCharacter.ContainsKey(playerInfo)) return;

            BusRushCharacter character = Instantiate(m_prefabList.GetCharacter(playerInfo.characterType));
            // playerIndex counts from 1 and lanes from 0, so player 3 starts in lane 2 at path
            // index 0.
            character.transform.position = PathController.Instance.GetPositionLaneIndex(0, playerInfo.playerIndex - 1);
            character.currentLane = playerInfo.playerIndex - 1;


            character.jumpSpeed = m_baseJumpSpeed;

            character.armature.PlayMultiplayerIdlePreRun();

            MultiplayerBusRushCharacterSynchronizer characterSynchronizer = character.GetOrAddComponent<MultiplayerBusRushCharacterSynchronizer>();
            characterSynchronizer.clientId = playerInfo.id;
            // Message ids carry the player id so each character's components have distinct ids on
            // every peer.
            characterSynchronizer.sharedMessageId = "positionSync" + playerInfo.id;

            MultiplayerSpeedMultiplier speedMultiplier = character.gameObject.AddComponent<MultiplayerSpeedMultiplier>();
            speedMultiplier.clientId = playerInfo.id;
            speedMultiplier.sharedMessageId = "collisionSpeedMultiplier" + playerInfo.id;

            PickupHandler pickupHandler = character.gameObject.AddComponent<PickupHandler>();
            pickupHandler.clientId = playerInfo.id;
            pickupHandler.sharedMessageId = "pickupHandler" + playerInfo.id;

            RubberbandingSpeedMultiplier characterRubberbanding = character.GetOrAddComponent<RubberbandingSpeedMultiplier>();
            // Rubberbanding settings are copied from the shared _characterRubberbanding template
            // into this character's own component.
            _characterRubberbanding.CopyTo(characterRubberbanding);

            character.customization.customizationForce = playerInfo.playerCustomizationSettings;

            // All three maps are updated together; Add throws if the player's id is already in
            // idToCharacter.
            playerInfoToCharacter.Add(playerInfo, character);
            idToCharacter.Add(playerInfo.id, character);
            characterToPlayerInfo.Add(character, playerInfo);


            //Add Distance Speed Multiplier.
            DistanceSpeedMultiplier distanceSpeedMultiplier = character.gameObject.AddComponent<DistanceSpeedMultiplier>();
            distanceSpeedMultiplier.Initialize(_characterSpeedCurve);

            // Only the local player's character gets an InputListener here, reports Initialized to
            // everyone and is announced through CharacterInstanceChanged.
            if (playerInfo.id == network.localClientId)
            {
                // InputListener y Player Init
                character.gameObject.AddComponent<InputListener>();
                playerInfo.status = NetworkPlayerStatus.Initialized;
                session.SendPlayerInfo(playerInfo, true, NetworkPlayerDataFlags.Status, "broadcast");



                Messenger.Broadcast<BusRushCharacter>((uint)BusEvent.GameStateEvents.CharacterInstanceChanged, character);
            }

            // Bots are driven only on the host, by a BusCharacterIA instance created from
            // _busCharacterIA and attached to the character.
            if (network.isHost && playerInfo.isBot)
            {
                character.gameObject.AddComponent<InputListener>();
                BusCharacterIA characterIA = Instantiate(_busCharacterIA);
                characterIA.ActiveIA(character);
            }
        }

        /// <summary>
        /// Every peer applies the stop multiplier to the finishing character. The owning peer,
        /// local player or bot host, also turns off its collisions and disables its other
        /// multipliers. It then sends a final position and removes the collision handler object. On
        /// the host, a player still Playing gets the next final place; once all players have one,
        /// the game state becomes GameOver.
        /// </summary>
        protected override void OnFinishLineCrossed(BusRushCharacter character)
        {
            base.OnFinishLineCrossed(character);

            string clientId = characterToPlayerInfo[character].id;
            ApplySpeedMultiplier(clientId, "stopFinish" + clientId, 1f, 0f, 1f);

            NetworkPlayerInfo crossedPlayerInfo = characterToPlayerInfo[character];
            if (crossedPlayerInfo.id == network.localClientId || crossedPlayerInfo.isBot)
            {
                character.motor.SetCollisionsEnabled(false);

                MultiplayerSpeedMultiplier[] speedMultipliers = character.GetComponents<MultiplayerSpeedMultiplier>();

                //Disable speedMultipliers
                foreach (MultiplayerSpeedMultiplier speedMultiplier in speedMultipliers)
                {
                    // The stop multiplier added at the start of this method has "stopFinish" in
                    // its id, so this check leaves it running.
                    if (!speedMultiplier.sharedMessageId.Contains("stopFinish")) //no quiero deshabilitar el stop
                    {
                        speedMultiplier.Disable();
                    }
                }

                //Send position
                MultiplayerBusRushCharacterSynchronizer characterSynchronizer = character.GetComponentInChildren<MultiplayerBusRushCharacterSynchronizer>();
                characterSynchronizer.SendPositionInfo(true, false);

                MultiplayerCharacterCollisionHandler characterCollisionHandler = character.GetComponentInChildren<MultiplayerCharacterCollisionHandler>();
                if (characterCollisionHandler != null)
                {
                    Destroy(characterCollisionHandler.gameObject);
                }
            }


            if (network.isHost)
            {
                NetworkPlayerInfo playerInfo = characterToPlayerInfo[character];


                // When the host's own character finishes, GameOver is raised locally through
                // Messenger.
                if (playerInfo.id == network.localClientId)
                {
                    Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameOver);
                }

                // The Playing check makes a repeated crossing harmless: only the first assigns a
                // place. For example, three finishers get 0, 1 and 2, and the count reaches 3.
                if (playerInfo.status == NetworkPlayerStatus.Playing)
                {
                    playerInfo.playerPosition = (byte)m_finishedCharactersCount;
                    playerInfo.status = NetworkPlayerStatus.GameOver;
                    session.SendPlayerInfo(playerInfo, true, NetworkPlayerDataFlags.Status | NetworkPlayerDataFlags.PlayerPosition, "broadcast");             

                    SendGameState((uint)BusEvent.GameStateEvents.GameOver, crossedPlayerInfo.id);

                    m_finishedCharactersCount++;
                }

                // With every player placed and the race still running, the game ends once;
                // clearing m_gameGoing keeps a later call from sending GameOver again.
                if (m_finishedCharactersCount >= session.playerCount && m_gameGoing)
                {
                    m_gameGoing = false;

                    session.networkGameInfo.state = NetworkGameState.GameOver;
                    session.SendGameInfo(true, "broadcast");
                }
            }
        }

        /// <summary>
        /// Host only. Gives each player still Playing the next place, following the map's
        /// enumeration order rather than distance, and ends the game regardless of the finish
        /// count.
        /// </summary>
        protected override void OnFinishForce()
        {
            base.OnFinishForce();
            if (network.isHost)
            {
                foreach (KeyValuePair<BusRushCharacter, NetworkPlayerInfo> keyValuePair in characterToPlayerInfo)
                {
                    BusRushCharacter character = keyValuePair.Key;
                    NetworkPlayerInfo playerInfo = keyValuePair.Value;

                    if (playerInfo.status == NetworkPlayerStatus.Playing)
                    {
                        playerInfo.playerPosition = (byte)m_finishedCharactersCount;
                        playerInfo.status = NetworkPlayerStatus.GameOver;
                        session.SendPlayerInfo(playerInfo, true, NetworkPlayerDataFlags.Status | NetworkPlayerDataFlags.PlayerPosition, "broadcast");

                        m_finishedCharactersCount++;
                        SendGameState((uint)BusEvent.GameStateEvents.GameOver, keyValuePair.Value.id);
                    }
                }

                m_gameGoing = false;

                session.networkGameInfo.state = NetworkGameState.GameOver;
                session.SendGameInfo(true, "broadcast");

            }
        }

        /// <summary>
        /// A client with no local id stops the initialization routine when the network disconnects.
        /// </summary>
        public override void OnNetworkDisconnected(string clientId)
        {
            base.OnNetworkDisconnected(clientId);
            if (!network.isHost && string.IsNullOrEmpty(network.localClientId))
            {
                StopCoroutine(m_gameServerInitializationCoroutine);
            }
        }

        /// <summary>
        /// The host counts connections and starts bot creation while at most two have arrived and
        /// no bot routine is running.
        /// </summary>
        protected override void OnPlayerConnectedEvent(NetworkPlayerInfo networkPlayerInfo)
        {
            base.OnPlayerConnectedEvent(networkPlayerInfo);
            if (network.isHost)
            {
                _numberConnections++;
                if (_numberConnections <= 2 && m_createCharacteIACoroutine == null && !m_iaCreated)
                {
                    m_createCharacteIACoroutine = StartCoroutine(WaitCreateCharacterIA());
                }
            }
        }

        /// <summary>
        /// Cancels a pending game-over UI, then removes and destroys the departed player's
        /// character in all three maps. A client with no local id raises PlayerDisconnected unless
        /// that player had already finished. If only one character remains on the host while the
        /// race runs, the finish is forced.
        /// </summary>
        protected override void OnPlayerDisconnectedEvent(NetworkPlayerInfo networkPlayerInfo)
        {
            base.OnPlayerDisconnectedEvent(networkPlayerInfo);

            if (gameoverCoroutine != null)
            {
                StopCoroutine(gameoverCoroutine);
            }


            // Players who never got a character are skipped, so the removals only run for spawned
            // ones.
            if (playerInfoToCharacter.ContainsKey(networkPlayerInfo))
            {
                if (network.isHost || !string.IsNullOrEmpty(network.localClientId))
                {
                    BusRushCharacter character = playerInfoToCharacter[networkPlayerInfo];

                    playerInfoToCharacter.Remove(networkPlayerInfo);
                    characterToPlayerInfo.Remove(character);
                    idToCharacter.Remove(networkPlayerInfo.id);
                    Destroy(character.gameObject);
                }
            }

            if (!network.isHost && string.IsNullOrEmpty(network.localClientId) && (networkPlayerInfo.status != NetworkPlayerStatus.GameOver))
            {
                Messenger.Broadcast<string>((uint)MultiplayerEvents.GameRulesEvents.PlayerDisconnected, "Player Disconnected during game. PlayerStatus: " + networkPlayerInfo.status.ToString());
            }

            if (network.isHost && m_gameGoing)
            {
                if (playerInfoToCharacter.Count == 1)
                {
                    OnFinishForce();
                }
            }
        }

        /// <summary>
        /// Creates two bots through session.CreateIA, waiting the same random delay before each.
        /// The delay bounds come from remote config, with 500 and 2500 milliseconds as defaults.
        /// </summary>
        IEnumerator WaitCreateCharacterIA()
        {
            var createIAMillisMin = AlbeTix.BxRemoteConfig.instance.GetIntProperty("multiplayer_offline_create_bot_min_millis", 500);
            var createIAMillisMax = AlbeTix.BxRemoteConfig.instance.GetIntProperty("multiplayer_offline_create_bot_max_millis", 2500);

            
            // The integer overload of Random.Range excludes its maximum, so the defaults give 500
            // to 2499 milliseconds; for example, 1200 becomes a wait of 1.2 seconds.
            float createIATime = (UnityEngine.Random.Range(createIAMillisMin, createIAMillisMax)) / 1000f;

            if (!m_iaCreated)
            {

                var time = Time.realtimeSinceStartup;
                for (var i = 0; i < 2; i++)
                {
                    yield return new WaitForSeconds(createIATime);
                    session.CreateIA();
                    yield return null;
                }

                // Clearing the handle lets OnPlayerConnectedEvent start another bot routine while
                // its other conditions still hold.
                m_createCharacteIACoroutine = null;
            }
        }
    }
}
