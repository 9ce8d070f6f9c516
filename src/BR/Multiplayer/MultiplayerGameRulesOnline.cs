/*
 * Runs the online race both on the host server and on each client, and chooses the branch by
 * network.isHost. Initialize starts GameServerInitializationRoutine. That routine waits for a
 * session and three players, loads the map, spawns characters and steps the host through
 * StartingGame and InGame, while clients report ReadyToPlay, LoadedGameMap and Playing. Three
 * dictionaries built in Initialize and filled by SpawnCharacter link player info, character and
 * client id, and the collision, finish and disconnect handlers all look characters up through
 * them. On the host, finishers get ordered positions, and the server shuts down after the last
 * finish or when too few players remain. Timed shutdowns stored in finalizeServerRoutine also stop
 * it when a phase stalls.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BR.Multiplayer {
	/// <summary>
	/// One instance serves either role, so most methods branch on network.isHost: the host
	/// simulates bots and owns results, and each client simulates its own character.
	/// </summary>
	public class MultiplayerGameRulesOnline : MultiplayerGameRules {
		/// <summary>
		/// Initialize quits the application if this is already set, so Initialize must run only
		/// once per instance; OnNetworkDisconnected stops this coroutine on a client that lost its
		/// id.
		/// </summary>
		private Coroutine m_gameServerInitializationCoroutine = null;

        /// <summary>
        /// Set only when session.CreateIA actually runs, so at most one bot is added by
        /// WaitCreateCharacterIA.
        /// </summary>
        private bool m_iaCreated = false;
        /// <summary>
        /// Handle of the pending bot timer, so a new connection can stop and restart it.
        /// </summary>
        private Coroutine m_createCharacteIACoroutine = null;
        /// <summary>
        /// Counts host connections while bots are enabled; only the first two restart the bot
        /// timer.
        /// </summary>
        int m_numberConnections = 0;

        /// <summary>
        /// finalizeServerRoutine holds the host's current timed shutdown for the active phase;
        /// gameoverCoroutine holds the client's delayed game-over screen, which a disconnect
        /// cancels.
        /// </summary>
        private Coroutine finalizeServerRoutine;
        private Coroutine gameoverCoroutine;

        //HOST: Conta qts personagens ja completaram a corrida. Utilizado para saber qual foi a posicao que o personagem em questao terminou a corrida.
        private int m_finishedCharactersCount = 0;

        //HOST: Para exibir uma unica vez as informações finais em Debug.Log
        private bool m_gameGoing = false;

        /// <summary>
        /// Returns null when there are no rules or they are another GameRules type, so callers must
        /// check before use.
        /// </summary>
        public static MultiplayerGameRulesOnline current {
            get {
                if (GameRules.current != null && GameRules.current is MultiplayerGameRulesOnline) {
                    return GameRules.current as MultiplayerGameRulesOnline;
                }

                return null;
            }
        }

        /// <summary>
        /// Recreates the three lookup dictionaries, so any earlier mapping is dropped; this has to
        /// happen before SpawnCharacter fills them.
        /// </summary>
        public override void Initialize() {
            base.Initialize();

            m_IsPartyOffline = false;

            // Registers for network callbacks such as OnNetworkDisconnected.
            network.listeners.Add(this);

            playerInfoToCharacter = new Dictionary<NetworkPlayerInfo, BusRushCharacter>();
            characterToPlayerInfo = new Dictionary<BusRushCharacter, NetworkPlayerInfo>();
            idToCharacter = new Dictionary<string, BusRushCharacter>();

            // SpawnCharacter takes character prefabs from this manager, so a PrefabManager has to
            // exist in the scene.
            m_prefabList = FindObjectOfType<PrefabManager>();

            // Collision, grounding, distance and finish events reach this class only through these
            // Messenger subscriptions.
            Messenger.AddListener<Collision>((uint)BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
            Messenger.AddListener<Collision>((uint)BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
            Messenger.AddListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
            Messenger.AddListener<float>((uint)BusEvent.CharacterEvents.DistanceUpdated, OnDistanceUpdated);
            Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, OnFinishLineCrossed);

            // A second call finds the routine handle already set, logs and quits instead of
            // starting a second start-up sequence.
            if (m_gameServerInitializationCoroutine == null) {
                m_gameServerInitializationCoroutine = StartCoroutine(GameServerInitializationRoutine());
            } else {
                Singleton<GameLiftServerInit>.Instance.WriteLog("m_gameServerInitializationCoroutine was not null goodbye sweet world");
                Application.Quit();
            }
        }

        /// <summary>
        /// Host and clients run the same sequence, and the isHost checks decide who advances the
        /// game state and who reports status. Each while loop polls once per frame with no timeout
        /// of its own.
        /// </summary>
        IEnumerator GameServerInitializationRoutine() {
            if (network.isHost) {
                // Keeps the idle server at one frame per second until all players are ready; it is
                // raised to 60 before the map load.
                Application.targetFrameRate = 1;

                GameLiftServerConfig.LoadConfig();
                Singleton<GameLiftServerInit>.Instance.Init();
            }

            Debug.Log("// Espero por sesion activa");
            // Every later step reads session, so nothing proceeds until the session manager has
            // one.
            while (MultiplayerSessionManager.currentSession == null) {
                yield return null;
            }

            session = MultiplayerSessionManager.currentSession;

            //Copia o Update de PlayerCollisionEnabled das variáveis publicas aqui
            session.networkGameInfo.playerCollisionEnabled = GameLiftServerConfig.playerCollisionEnabled;

            session.OnPlayerDisconnectedEvent += OnPlayerDisconnectedEvent;
            session.OnPlayerConnectedEvent += OnPlayerConnectedEvent;

            Debug.Log("// Cuando arranca esto, ya estamos esperando conexiones.");

            Coroutine loadMapRoutine = null;

            // The host starts loading the map as soon as the first player is present, while others
            // are still joining; the handle is awaited later before spawning.
            if (network.isHost) {
                // Espero por Jugadores
                while (session.playerCount < 1) {
                    yield return null;
                }

                // Random.Range with ints excludes the upper bound, so with three map names the
                // index is 0, 1 or 2.
                session.networkGameInfo.mapName = _mapSceneNames[Random.Range(0, _mapSceneNames.Length)];
                loadMapRoutine = StartCoroutine(LoadMapSceneRoutine());
            }

            // Both roles wait for three players, and a bot added by WaitCreateCharacterIA counts
            // toward them.
            while (session.playerCount < 3) {
                yield return null;
            }

            if (network.isHost) {
                session.networkGameInfo.state = NetworkGameState.StartingGame;

                // After this no more players may join, so the player list is fixed for the match.
                session.refuseIncomingConnections = true;
            }

            Debug.Log("// Esperamos a que los players esten Connected para estar seguros de que su PlayerInfo esta completa.");
            // Waits up to 30 seconds for every player to report Connected before readiness is
            // requested.
            yield return session.WaitForAllPlayerStatus(NetworkPlayerStatus.Connected, 30f);

            //HOST: Timeout de que los clientes shareen al host que estan CONNECTED en 5M. Caso que nunca se envie, no se estaria llamando a Awake en los score controllers y eso esta mal, tenemmos que continuar.
            if (network.isHost) {
                // Arms a 300-second shutdown that ends the server if the sequence stalls from here
                // on.
                this.StartCoroutineSafe(ref finalizeServerRoutine, ExtensionMethods.WaitAndCallRoutine(() => {
                    Singleton<GameLiftServerInit>.Instance.WriteLog("Timeout luego de validar 2 usuarios conectados... Nunca cambiaron a Connected?");
                    Singleton<GameLiftServerInit>.Instance.ShutDownServer();
                }, 300f, true));
            }

            //CLIENT: Informo que estoy en READYTOPLAY y pido que se forwardee a todos.
            if (!network.isHost) {
                // Each client reports ReadyToPlay and asks the host to forward it to everyone,
                // which the next wait depends on.
                session.localPlayerInfo.status = NetworkPlayerStatus.ReadyToPlay;
                session.SendPlayerInfo(session.localPlayerInfo, true, NetworkPlayerDataFlags.Status);
            }

            Debug.Log("// Esperamos a que los players esten Ready para estar seguros de que estan listos para iniciar el game.");
            yield return session.WaitForAllPlayerStatus(NetworkPlayerStatus.ReadyToPlay, 30f);

            //HOST: Le pido a todos que inicien la carga de escena.
            if (network.isHost) {
                // Restores a normal frame rate for loading and running the race.
                Application.targetFrameRate = 60;

                // After secondsToStartLoading, pushes the chosen map name in the game info and
                // then the LoadGameMap command, which clients handle in OnCommandReceived.
                yield return this.WaitAndCall(() => {
                    session.SendGameInfo(true);
                    SendCommand(MultiplayerGameRules.MultiplayerGameRulesCommand.LoadGameMap);
                }, GameLiftServerConfig.secondsToStartLoading, true);

                // The host's own map load, started when the first player joined, must be finished
                // before its characters can be placed.
                yield return loadMapRoutine;

                SpawnCharacters();

                //HOST: Timeout de loadear escena en 3M de todos los usuarios. Caso que nunca se envie, no se estaria llamando a Awake en los score controllers y eso esta mal, tenemmos que continuar.
                this.StartCoroutineSafe(ref finalizeServerRoutine, ExtensionMethods.WaitAndCallRoutine(() => {
                    Singleton<GameLiftServerInit>.Instance.WriteLog("Timeout antes de LoadedGameMap...");
                    Singleton<GameLiftServerInit>.Instance.ShutDownServer();
                }, 180f, true));
                // Replaces the earlier shutdown with a 180-second one, then waits for the
                // LoadedGameMap reports that clients send after spawning in OnCommandReceived.
                yield return session.WaitForAllPlayerStatus(NetworkPlayerStatus.LoadedGameMap, 30f);
                // InGame is stored and sent before the start events so clients see the new state.
                session.networkGameInfo.state = NetworkGameState.InGame;
                session.SendGameInfo(true);

                // Each event is sent to clients and also broadcast locally. GameStart comes first,
                // then the countdown, then InGame.
                SendGameState((uint)BusEvent.GameStateEvents.GameStart);

                Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameStart);

                yield return GameStartCountdownRoutine();

                SendGameState((uint)BusEvent.GameStateEvents.InGame);

                Messenger.Broadcast((uint)BusEvent.GameStateEvents.InGame);

                Singleton<GameLiftServerInit>.Instance.WriteLog("Starting Game Now");

                // Logs how many characters are about to start moving.
                Debug.Log("Should Start Movement Now... " + playerInfoToCharacter.Values.Count);
                // The host starts every mapped character, bots and copies of remote players alike.
                foreach (BusRushCharacter character in playerInfoToCharacter.Values) {
                    character.StartMovement();
                }

                //HOST: Timeout de que el cliente gane la partida, termine parcialmente y envie todos los parciales en N segundos. Caso que nunca se envie, no se estaria llamando a Awake en los score controllers y eso esta mal, tenemmos que continuar.
                this.StartCoroutineSafe(ref finalizeServerRoutine, ExtensionMethods.WaitAndCallRoutine(() => {
                    // Last timed shutdown, covering the race itself once it has started.
                    Singleton<GameLiftServerInit>.Instance.WriteLog("Timeout de la partida...");
                    Singleton<GameLiftServerInit>.Instance.ShutDownServer();
                }, 180f, true));
            }

            Debug.Log("Initialization End");
        }

        /// <summary>
        /// Waits at least _startGameTimer seconds of scaled frame time; at 60 fps a 3-second timer
        /// takes about 180 frames.
        /// </summary>
        IEnumerator GameStartCountdownRoutine() {
            var elapsedTime = 0f;

            var syncStep = 0f;
            while (elapsedTime < _startGameTimer) {
                yield return null;

                elapsedTime += Time.deltaTime;
                syncStep += Time.deltaTime;
            }
        }

        /// <summary>
        /// Both roles count the match; only clients switch UI, mark the first entry and log a
        /// bot-game analytics event.
        /// </summary>
        public override void OnGameStart() {
            base.OnGameStart();

            Configuration.playMultiplayerCount++;
            if (!network.isHost) {
                FilePlayerPrefs.SetInt("MultiplayerFirstIngameEntry", 1);

                global::UI.GUIManager.instance.ReplaceUI(ConstGUI.ingameMultiplayer);

                var haveBot = false;

                // Scans all player infos, and one bot among them is enough to set haveBot.
                foreach (var item in playerInfoToCharacter) {
                    if (item.Key.isBot) {
                        haveBot = true;
                    }
                }
                if (haveBot) {
                    if (playerInfoToCharacter.Count == 2) {
                        // Analytics
                        AnalyticsEventSender.Instance.LogEvent("multiplayer_initialized_with_IA");
                    }

                    AnalyticsEventSender.Instance.LogEvent("multiplayer_initialized_with_IA");
                }
            }
        }

        /// <summary>
        /// m_gameGoing makes the host's end-of-game handling in OnFinishLineCrossed run only once
        /// per match.
        /// </summary>
        public override void OnIngame() {
            base.OnIngame();

            m_gameGoing = true;

            //HOST: Setar Horario Inicial da Partida, separado por cada jogador.
            if (network.isHost) {
                // Records the host-clock start time that ApplySpeedMultiplier uses to convert
                // timestamps sent by the host.
                session.networkGameInfo.serverGameStartTimestamp = Time.unscaledTime;
                session.SendGameInfo(true);

                // Bots have no client to report for them, so the host stamps their start time and
                // sets them to Playing; OnFinishLineCrossed only ranks players in Playing.
                for (int i = 0; i < session.playerCount; i++) {
                    if (session.playerList[i] != null && session.playerList[i].isBot) {
                        session.playerList[i].gameStartTimestamp = Time.unscaledTime;
                        session.playerList[i].status = NetworkPlayerStatus.Playing;

                        session.SendPlayerInfo(session.playerList[i], true, NetworkPlayerDataFlags.Status | NetworkPlayerDataFlags.GameStartTimeStamp);
                    }
                }
            }
            //CLIENT: Consumir Pickups

            //CLIENT: Setar Horario Inicial da Partida na escala do host, separado por cada jogador.
            else {
                // Pickups are consumed at most once per match, guarded by _pickupsConsumed.
                if (!_pickupsConsumed) {
                    ConsumePickups();
                }

                // The client's own start time, on its own clock, is sent so others can convert its
                // timestamps.
                session.localPlayerInfo.gameStartTimestamp = Time.unscaledTime;
                session.localPlayerInfo.status = NetworkPlayerStatus.Playing;
                session.SendPlayerInfo(session.localPlayerInfo, true, NetworkPlayerDataFlags.Status | NetworkPlayerDataFlags.GameStartTimeStamp);

                // Clients start their local copy of every character with the run animation.
                foreach (BusRushCharacter character in playerInfoToCharacter.Values) {
                    character.armature.animator.Play("Corre");
                    character.StartMovement();
                }
            }
        }

        /// <summary>
        /// Only clients react. With one character left the screen appears at once and the character
        /// is frozen; otherwise it appears after 4 seconds.
        /// </summary>
        public override void OnGameOver() {
            base.OnGameOver();

            if (!network.isHost) {
                SoundManager.Instance.ReplaceDefaultMusicDataBase(null);
                SoundManager.Instance.PlayInGame(0.5f);

                if (MultiplayerGameRules.current.playerInfoToCharacter.Count == 1) {
                    global::UI.GUIManager.instance.ReplaceUI(ConstGUI.gameoverMultiplayer, 1);

                    foreach (var playerInfo in characterToPlayerInfo) {
                        var character = playerInfo.Key;
                        // Disables collisions and every speed multiplier, then adds one that moves
                        // the speed from 1 toward 0 over 1 second.
                        character.motor.SetCollisionsEnabled(false);
                        var clientId = playerInfo.Value.id;
                        foreach (MultiplayerSpeedMultiplier speedMultiplier in character.GetComponents<MultiplayerSpeedMultiplier>()) {
                            speedMultiplier.Disable();
                        }
                        ApplySpeedMultiplier(clientId, "stopFinish" + clientId, 1f, 0f, 1f);
                    }
                } else {
                    // Kept in gameoverCoroutine so OnPlayerDisconnectedEvent can cancel the
                    // pending screen.
                    gameoverCoroutine = this.WaitAndCall(() => {
                        global::UI.GUIManager.instance.ReplaceUI(ConstGUI.gameoverMultiplayer);
                    }, 4f, false);
                }

            }
        }

        /// <summary>
        /// Finds or adds the multiplier whose id is sharedId plus clientId on the target character.
        /// idToCharacter[clientId] throws if that id has no spawned character.
        /// </summary>
        public override void ApplySpeedMultiplier(string clientId, string sharedId, float startMultiplier, float moveTowards, float time, bool selfDisable = false, string senderId = "host", float timeStamp = -1f) {
            base.ApplySpeedMultiplier(clientId, sharedId, startMultiplier, moveTowards, time, selfDisable, senderId, timeStamp);

            var speedMultiplier = MultiplayerSpeedMultiplier.FindSpeedMultiplier(idToCharacter[clientId].gameObject, sharedId + clientId);

            if (speedMultiplier == null) {
                speedMultiplier = idToCharacter[clientId].gameObject.AddComponent<MultiplayerSpeedMultiplier>();
            }

            // A positive timeStamp is on the sender's clock, so it is rebased from the sender's
            // game start to the local game start. Example: sender start 100, local start 40,
            // timeStamp 130 gives 130 + (40 - 100) = 70; at local time 72 the multiplier is told 2
            // seconds have already passed.
            if (timeStamp > 0f) {
                float senderTimeStampReference = 0f;
                // The sender id "host" selects the server start time; any other id selects that
                // player's own start time.
                if (senderId == "host") {
                    senderTimeStampReference = MultiplayerSessionManager.currentSession.networkGameInfo.serverGameStartTimestamp;
                } else {
                    senderTimeStampReference = MultiplayerSessionManager.currentSession.GetPlayerInfo(senderId).gameStartTimestamp;
                }

                float localTimeStampReference = 0f;
                if (!network.isHost) {
                    localTimeStampReference = MultiplayerSessionManager.currentSession.GetPlayerInfo(network.localClientId).gameStartTimestamp;
                } else {
                    localTimeStampReference = MultiplayerSessionManager.currentSession.networkGameInfo.serverGameStartTimestamp;
                }

                float convertedTimeStamp = timeStamp + (localTimeStampReference - senderTimeStampReference);
                float diffTimeStamp = Time.unscaledTime - convertedTimeStamp;

                speedMultiplier.Initialize(startMultiplier, moveTowards, time, clientId, sharedId + clientId, selfDisable, diffTimeStamp);
            } else {
                // Without a timestamp the multiplier starts now, with no elapsed-time offset.
                speedMultiplier.Initialize(startMultiplier, moveTowards, time, clientId, sharedId + clientId, selfDisable);
            }
        }

        //To obstacle
        protected override void OnCharacterFrontCollision(Collision col) {
            base.OnCharacterFrontCollision(col);
            var obstacle = col.collider.GetComponentInParent<ObstacleController>();
            // Reads contacts[0], so the collision must have at least one contact point.
            var character = col.contacts[0].thisCollider.GetComponentInParent<BusRushCharacter>();

            //Essa linha evita bugs de pós-colisão durante a corrida.
            var playerInfoCharacter = characterToPlayerInfo[character];
            if (network.isHost && !playerInfoCharacter.isBot) {
                return;
            }

            if (obstacle && obstacle.enabled) {
                Bubble bubble = character.GetComponentInChildren<Bubble>();

                // Only the owner of the character, or the host for a bot, plays the crash effect
                // and destroys the obstacle.
                if (playerInfoCharacter.id == network.localClientId || (network.isHost && playerInfoCharacter.isBot)) {
                    if (CrashEffect.instance != null) {
                        CrashEffect.instance.Play(obstacle.gameObject.GetAllColliderBounds());
                    }

                    Destroy(obstacle.gameObject);
                } else {
                    // Other machines stop this copy colliding with the obstacle, because the
                    // owner's position sync already includes the hit.
                    Physics.IgnoreCollision(col.collider, col.contacts[0].thisCollider);
                }
                
                // A bubble absorbs the hit: its owner sends the time-over and destroys the bubble,
                // and no slowdown applies.
                if (bubble != null) {
                    if (playerInfoCharacter.id == network.localClientId) {
                        bubble.SendBubbleTimeOver();
                        bubble.DestroyBubble();
                    }
                } else {
                    // Uses the multiplier SpawnCharacter added with this same id. The speed
                    // recovers from m_crashPenalty to 1 over a time scaled by race position; for
                    // example, a base of 2 and a multiplier of 1.5 gives 3 seconds.
                    var speedMultiplier = MultiplayerSpeedMultiplier.FindSpeedMultiplier(character.gameObject, "collisionSpeedMultiplier" + playerInfoCharacter.id);
                    speedMultiplier.Initialize(
                    m_crashPenalty,
                    1f,
                    m_crashPenaltyDuration * m_crashPenaltyDurationMultiplier[playerInfoCharacter.playerPosition],
                    playerInfoCharacter.id,
                    "collisionSpeedMultiplier" + playerInfoCharacter.id,
                    true);

                    // The owner pushes its position right away so other machines apply the crash
                    // at the same spot.
                    if (playerInfoCharacter.id == network.localClientId) {
                        character.GetComponent<MultiplayerBusRushCharacterSynchronizer>().SendPositionInfo(true);
                    }
                }
            }
        }

        //To obstacle
        protected override void OnCharacterSideCollision(Collision col) {
            base.OnCharacterSideCollision(col);

            // The crash direction comes from the sign of the relative x velocity. Mathf.Sign
            // returns 1 for zero, so -0.4 gives -1 and 0 gives 1.
            var character = col.contacts[0].thisCollider.GetComponentInParent<BusRushCharacter>();

            if (character.GetComponentInChildren<Bubble>() == null) {
                character.Crash(0, Mathf.Sign(col.relativeVelocity.x));
            }

            // Every side hit sends the character back to its previous lane, with or without a
            // bubble.
            character.MoveToLastLane();

            // Only the owner sends, and only when no bubble absorbed the hit.
            if (characterToPlayerInfo[character].id == network.localClientId && character.GetComponentInChildren<Bubble>() == null) {
                character.GetComponent<MultiplayerBusRushCharacterSynchronizer>().SendPositionInfo(true);
            }
        }

        /// <summary>
        /// Builds a character once per player info and registers it in all three dictionaries. Note
        /// that the host logs the spawn even when the duplicate guard below returns early.
        /// </summary>
        protected override void SpawnCharacter(NetworkPlayerInfo playerInfo) {
            base.SpawnCharacter(playerInfo);

            if (network.isHost) {
                Singleton<GameLiftServerInit>.Instance.WriteLog($"Spawning character with id: {playerInfo.id}");
            }

            if (playerInfoToCharacter.ContainsKey(playerInfo))
                return;

            var character = Instantiate(m_prefabList.GetCharacter(playerInfo.characterType));
            // playerIndex is used one-based: index 1 starts in lane 0 and index 3 in lane 2.
            character.transform.position = PathController.Instance.GetPositionLaneIndex(0, playerInfo.playerIndex - 1);
            character.currentLane = playerInfo.playerIndex - 1;

            character.jumpSpeed = m_baseJumpSpeed;

            character.armature.PlayMultiplayerIdlePreRun();

            // Ids are built from the player id with fixed prefixes; the "collisionSpeedMultiplier"
            // id must match the one used in OnCharacterFrontCollision.
            var bcSyncronizer = character.GetOrAddComponent<MultiplayerBusRushCharacterSynchronizer>();
            bcSyncronizer.clientId = playerInfo.id;
            bcSyncronizer.sharedMessageId = "positionSync" + playerInfo.id;

            var speedMultiplier = character.gameObject.AddComponent<MultiplayerSpeedMultiplier>();
            speedMultiplier.clientId = playerInfo.id;
            speedMultiplier.sharedMessageId = "collisionSpeedMultiplier" + playerInfo.id;

            var pickupHandler = character.gameObject.AddComponent<PickupHandler>();
            pickupHandler.clientId = playerInfo.id;
            pickupHandler.sharedMessageId = "pickupHandler" + playerInfo.id;

            var botSpeedMultiplier = character.GetOrAddComponent<RubberbandingSpeedMultiplier>();
            _characterRubberbanding.CopyTo(botSpeedMultiplier);

            // The host copies this flag from config into the game info during start-up, so all
            // machines decide alike whether to add player collisions.
            if (session.networkGameInfo.playerCollisionEnabled) {
                var collisionInstance = GameObject.Instantiate(_characterCollisionHandler);
                collisionInstance.clientId = playerInfo.id;
                collisionInstance.sharedMessageId = "mpCollider" + playerInfo.id;
                collisionInstance.transform.parent = character.transform;
                collisionInstance.transform.ResetTransformation();
            }

            // The host disables the animator and destroys the customization objects; clients apply
            // the player's customization settings.
            if (network.isHost) {
                character.armature.animator.enabled = false;
                GameObject.DestroyImmediate(character.customization);
                GameObject.DestroyImmediate(character.setCustomization);
            } else {
                character.customization.customizationForce = playerInfo.playerCustomizationSettings;
            }

            // All three maps are filled together, and removal in OnPlayerDisconnectedEvent clears
            // all three. Dictionary.Add throws if the id or character is already present.
            playerInfoToCharacter.Add(playerInfo, character);
            idToCharacter.Add(playerInfo.id, character);
            characterToPlayerInfo.Add(character, playerInfo);

            character.gameObject.AddComponent<DistanceSpeedMultiplier>().Initialize(_characterSpeedCurve);

            // Only the locally owned character gets input, reports Initialized and is announced as
            // the active character.
            if (playerInfo.id == network.localClientId) {
                character.gameObject.AddComponent<InputListener>();

                playerInfo.status = NetworkPlayerStatus.Initialized;
                session.SendPlayerInfo(playerInfo, true, NetworkPlayerDataFlags.Status);

                Messenger.Broadcast((uint)BusEvent.GameStateEvents.CharacterInstanceChanged, character);
            }

            // The host drives each bot with its own AI instance plus an input listener.
            if (network.isHost && playerInfo.isBot) {
                character.gameObject.AddComponent<InputListener>();

                BusCharacterIA botInstance = GameObject.Instantiate(_busCharacterIA);
                botInstance.ActiveIA(character);
            }
                
        }

        /// <summary>
        /// LoadGameMap loads the scene and then spawns the characters. Clients then report
        /// LoadedGameMap, which the host waits for.
        /// </summary>
        void OnCommandReceived(MultiplayerGameRules.MultiplayerGameRulesCommand command) {
            switch (command) {
                case MultiplayerGameRules.MultiplayerGameRulesCommand.LoadGameMap: {
                        StartCoroutine(LoadMapSceneRoutine(() => {
                            SpawnCharacters();

                            if (!network.isHost) {
                                session.localPlayerInfo.status = NetworkPlayerStatus.LoadedGameMap;
                                session.SendPlayerInfo(session.localPlayerInfo, true, NetworkPlayerDataFlags.Status);
                            }
                        }));
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on every machine for every character that finishes; the stop multiplier is applied
        /// everywhere so all copies halt.
        /// </summary>
        protected override void OnFinishLineCrossed(BusRushCharacter character) {
            base.OnFinishLineCrossed(character);

            var clientId = characterToPlayerInfo[character].id;

            ApplySpeedMultiplier(clientId, "stopFinish" + clientId, 1f, 0f, 1f);

            //HOST: Remove os modificadores de velocidade deste character no host para que ele pare de correr perante reconexões de cliente.
            //CLIENT: Remove os modificadores de velocidade deste character no cliente que terminou a corrida.
            NetworkPlayerInfo playerInfo = characterToPlayerInfo[character];
            // Only the owner, or the host for a bot, clears the character's state and sends a
            // final position.
            if ((!network.isHost && playerInfo.id == network.localClientId) ||
                    (network.isHost && playerInfo.isBot)) {
                character.motor.SetCollisionsEnabled(false);

                foreach (MultiplayerSpeedMultiplier speedMultiplier in character.GetComponents<MultiplayerSpeedMultiplier>()) {
                    // Matches by substring because stored ids are sharedId plus clientId; the
                    // stopFinish multiplier must keep running.
                    if(speedMultiplier.sharedMessageId.Contains("stopFinish")) {
                        continue;
                    }

                    speedMultiplier.Disable();
                }

                var positionSync = character.GetComponentInChildren<MultiplayerBusRushCharacterSynchronizer>();
                positionSync.SendPositionInfo(true);
                var collisionHandler = character.GetComponentInChildren<MultiplayerCharacterCollisionHandler>();

                if (collisionHandler != null) {
                    Destroy(collisionHandler.gameObject);
                }
            }
            //HOST: Inciamos a finalização do servidor e definimos a posicao final do personagem terminado a corrida na partida.

            if (network.isHost) {
                // Only a Playing player is ranked, so a repeated crossing is not counted twice.
                // Positions start at 0: the first finisher gets 0, the next 1.
                if (playerInfo.status == NetworkPlayerStatus.Playing) {
                    playerInfo.playerPosition = (byte)m_finishedCharactersCount;
                    playerInfo.status = NetworkPlayerStatus.GameOver;

                    session.SendPlayerInfo(playerInfo, true, NetworkPlayerDataFlags.Status | NetworkPlayerDataFlags.PlayerPosition);

                    SendGameState((uint)BusEvent.GameStateEvents.GameOver, playerInfo.id);
                    m_finishedCharactersCount++;

                    Singleton<GameLiftServerInit>.Instance.WriteLog($"Player {playerInfo.playerName} Reached the line!");
                }

                // m_gameGoing ensures the game-over state and the 15-second shutdown are sent
                // once, when the finisher count reaches the player count.
                if (m_finishedCharactersCount >= session.playerCount && m_gameGoing) {
                    m_gameGoing = false;

                    session.networkGameInfo.state = NetworkGameState.GameOver;
                    session.SendGameInfo(true);

                    Singleton<GameLiftServerInit>.Instance.WriteLog($"Game Finished with {session.playerCount} Players!");

                    this.WaitAndCall(() => {
                        Singleton<GameLiftServerInit>.Instance.ShutDownServer();
                    }, 15f, false);
                }
            }
        }

        /// <summary>
        /// The host ranks every still-Playing character in dictionary order, continuing from
        /// m_finishedCharactersCount, then marks the game over and schedules shutdown.
        /// </summary>
        protected override void OnFinishForce() {
            base.OnFinishForce();

            if (network.isHost) {
                Singleton<GameLiftServerInit>.Instance.WriteLog("Finishgame Forced");
                foreach (KeyValuePair<BusRushCharacter, NetworkPlayerInfo> item in characterToPlayerInfo) {
                    BusRushCharacter character = item.Key;
                    NetworkPlayerInfo playerInfo = item.Value;

                    if (playerInfo.status == NetworkPlayerStatus.Playing) {
                        playerInfo.playerPosition = (byte)m_finishedCharactersCount;
                        playerInfo.status = NetworkPlayerStatus.GameOver;

                        session.SendPlayerInfo(playerInfo, true, NetworkPlayerDataFlags.Status | NetworkPlayerDataFlags.PlayerPosition);

                        SendGameState((uint)BusEvent.GameStateEvents.GameOver, item.Value.id);
                        m_finishedCharactersCount++;
                    }
                    m_gameGoing = false;

                    session.networkGameInfo.state = NetworkGameState.GameOver;
                    session.SendGameInfo(true);

                    this.WaitAndCall(() => {
                        Singleton<GameLiftServerInit>.Instance.ShutDownServer();
                    }, 15f, false);
                }
            }
        }

        /// <summary>
        /// An empty localClientId on a client means this client has lost its connection, so the
        /// start-up sequence is stopped.
        /// </summary>
        public override void OnNetworkDisconnected(string clientId) {
            base.OnNetworkDisconnected(clientId);

            if (!network.isHost && string.IsNullOrEmpty(network.localClientId)) {
                StopCoroutine(m_gameServerInitializationCoroutine);
            }
        }


        /// <summary>
        /// When secondsToAddBot is negative, no bots are added. Each of the first two connections
        /// restarts the timer. Example: with 20 seconds and joins at 0 and 5, the bot check runs at
        /// about 25.
        /// </summary>
        protected override void OnPlayerConnectedEvent(NetworkPlayerInfo networkPlayerInfo) {
            base.OnPlayerConnectedEvent(networkPlayerInfo);

            if (network.isHost) {
                if (GameLiftServerConfig.secondsToAddBot >= 0) {
                    m_numberConnections++;

                    if (m_numberConnections <= 2) {
                        if (m_createCharacteIACoroutine != null) {
                            StopCoroutine(m_createCharacteIACoroutine);
                            m_createCharacteIACoroutine = null;
                        }

                        if (m_createCharacteIACoroutine == null && !m_iaCreated) {
                            m_createCharacteIACoroutine = StartCoroutine(WaitCreateCharacterIA());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels any pending client game-over screen for every disconnect, whichever player left.
        /// </summary>
        protected override void OnPlayerDisconnectedEvent(NetworkPlayerInfo networkPlayerInfo) {
            base.OnPlayerDisconnectedEvent(networkPlayerInfo);
            if (gameoverCoroutine != null) {
                StopCoroutine(gameoverCoroutine);
            }
            if (network.isHost) {
                // The host shuts down when nobody remains or only a bot remains in the first slot.
                if (session.playerCount == 0 ||
                    (session.playerCount == 1 && session.playerList[0].isBot)) {
                    Singleton<GameLiftServerInit>.Instance.ShutDownServer();
                }
            }

            if (playerInfoToCharacter.ContainsKey(networkPlayerInfo)) {
                // The host, or a client that is still connected, removes the player from all three
                // maps and destroys the character.
                if ((network.isHost || !string.IsNullOrEmpty(network.localClientId))) {
                    var character = playerInfoToCharacter[networkPlayerInfo];
                    playerInfoToCharacter.Remove(networkPlayerInfo);
                    characterToPlayerInfo.Remove(character);
                    idToCharacter.Remove(networkPlayerInfo.id);

                    Destroy(character.gameObject);
                }
            }

            //HOST/CLIENT: A conexao se perdeu por terminar de correr ou não?
            if (!network.isHost && string.IsNullOrEmpty(network.localClientId) && networkPlayerInfo.status != NetworkPlayerStatus.GameOver) {
                //CLIENT: O host foi desconectado

                Messenger.Broadcast((uint)MultiplayerEvents.GameRulesEvents.PlayerDisconnected, "Player Disconnected during game. PlayerStatus: " + networkPlayerInfo.status.ToString());

            }

            // If only one character is left mid-race, the host ends the match through
            // OnFinishForce.
            if (network.isHost && m_gameGoing) {
                if (playerInfoToCharacter.Count == 1) {
                    OnFinishForce();
                }
            }
        }

        /// <summary>
        /// Counts real time from the call, so the frame rate of 1 set during start-up can delay
        /// creation by up to one frame.
        /// </summary>
        private IEnumerator WaitCreateCharacterIA() {
            if (!m_iaCreated) {
                float time = Time.realtimeSinceStartup;

                while ((Time.realtimeSinceStartup - time) < GameLiftServerConfig.secondsToAddBot) {
                    Debug.LogFormat("Time To Create character {0}", GameLiftServerConfig.secondsToAddBot - (Time.realtimeSinceStartup - time));

                    yield return null;
                }

                // A bot is added only if the lobby still has fewer than three players; otherwise
                // m_iaCreated stays false.
                if (session.playerCount < 3) {
                    m_iaCreated = true;

                    session.CreateIA();
                }

                // Clearing the handle tells OnPlayerConnectedEvent that no timer is pending.
                m_createCharacteIACoroutine = null;
            }
        }
    }
}
