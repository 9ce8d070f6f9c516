/*
 * Runs the multiplayer waiting room. When the GUI opens, a host creates its own session. Otherwise
 * the lobby either falls back to loading an offline server scene or asks the matchmaking client to
 * join or create a match, then opens a client session at the returned address. Once a session
 * exists, the lobby subscribes to its player-connected, session-info, disconnected and game-status
 * events, fills player panels as players arrive, and reports search, lobby and loading durations
 * as bucketed analytics events. Pausing the app or losing internet reachability shows a connection
 * error popup and broadcasts a disconnect.
 */
using System.Collections;
using System.Collections.Generic;
using PrinoNex.UNet;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RalreZo;
using System;
using System.Globalization;
using BR.Multiplayer;

namespace BR.UI.Multiplayer
{
    public class GUIMultiplayerLobby : GUIBase
    {
        public enum GUIMultiplayerLobbyMessage : byte
        {
            StartLoadingScene,
        }

        private UNetwork m_network;
        /// <summary>
        /// Reads UNetwork.current on first use and caches it; if current is still null at that
        /// moment, the next read tries again.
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

        /// <summary>
        /// Default delay in seconds before the home button appears. It is only passed as the
        /// fallback string when the remote config has no "multiplayer_lobby_show_back_time" value.
        /// </summary>
        private float m_timeWaitForShowHomeButton = 0;
        [SerializeField]
        GameObject m_homeButton;
        [SerializeField]
        GUIPlayerInfoPanel m_localPlayerPanel;
        [SerializeField]
        List<GUIPlayerInfoPanel> m_playerPanels;
        [SerializeField]
        Animator m_loadingMultiplayerPanel;
        Coroutine m_mapLoadCoroutine = null;

        [SerializeField]
        private float m_timeForStartgame = 3f;

        // Private Vars
        private float m_startSearchingTime = -1f;
        /// <summary>
        /// Set when the local player connects and subtracted from the time the game starts, giving
        /// the lobby wait; stays -1 until then.
        /// </summary>
        private float m_waitingForPlayerStartTime = -1f;
        /// <summary>
        /// Set when the status becomes StartingGame; CloseGUI measures the loading duration from
        /// it.
        /// </summary>
        private float m_startLoadingGameTime = -1f;
        [SerializeField]
        private InternetChecker ConnectionChecker;
        /// <summary>
        /// Size of the session's player list at the moment the local player connected, local player
        /// included; it becomes part of the lobby-time event name.
        /// </summary>
        private byte m_playerNumberWhenJoined;

        /// <summary>
        /// Shows the loading panel and hides the home button before two coroutines start: one
        /// reveals the button after the configured delay, the other polls reachability once a
        /// second.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            m_loadingMultiplayerPanel.gameObject.SetActive(true);
            m_homeButton.SetActive(false);
            StartCoroutine(WaitToShowHomeButton());
            AlbeTix.BxAds.instance.OnEnterIngame();
            StartCoroutine(CheckInternetAccess());
        }

        /// <summary>
        /// Builds a join request that looks for up to 15 results sorted by descending player count,
        /// plus a fallback create request for a three-player match. Both are sent to the
        /// matchmaking client only after the internet check reports a connection.
        /// </summary>
        public void CreateMatch()
        {
            var matchmaking = FindObjectOfType<GameliftMatchmakingClient>();
            matchmaking.JoinOrCreateMatchQueueUrl =
                AlbeTix.BxRemoteConfig.instance.GetStringProperty("multiplayer_matchmaking_url",
                    "https://matchmaking.example/BR2/gamelift/JoinOrCreateMatchOnQueue.aspx");

            QueueMatchJoinRequest join = new QueueMatchJoinRequest();
            join.MaxPossibleResults = 15;
            join.QueueId = AlbeTix.BxRemoteConfig.instance.GetStringProperty("multiplayer_queue_name", "USE1-BR2");
            join.Region = "us-east-1";
            join.BuildName = "br2test";
            join.Sorting = new MatchFindSorting();
            join.Sorting.PlayerCount = MatchFindSorting.SortingType.Descendent;
            QueueMatchCreateRequest create = new QueueMatchCreateRequest();
            // The created match is named with the local multiplayer version string.
            create.Name = new MultiplayerBuildVersion(Globals.MULTIPLAYER_LOCAL_VERSION).currentLocalVersion.ToString();
            create.QueueId = AlbeTix.BxRemoteConfig.instance.GetStringProperty("multiplayer_queue_name", "USE1-BR2");
            create.Region = "us-east-1";
            create.BuildName = "br2test";
            create.Creator = "god";
            create.Capacity = 3;

            // Start of the search interval that is reported when the local player connects.
            m_startSearchingTime = Time.unscaledTime;
            StartCoroutine(ConnectionChecker.GetInternetStatus((hasConnection, goodConnection) =>
                {
                    if (hasConnection)
                    {
                        matchmaking.JoinOrCreateMatchQueue(join, create, (MatchJoinResult result) =>
                        {
                            if (!result.Success)
                            {
                                // On a failed match, remote config picks the path. Value 1, the
                                // default, falls back offline by loading Home and letting
                                // SceneLoaded chain into the offline server scene. Any other value
                                // shows the connection error and broadcasts the failure text.
                                int useConnection =
                                    AlbeTix.BxRemoteConfig.instance.GetIntProperty(
                                        "use_connection_multiplayer_offline", 1);
                                if (useConnection == 1)
                                {
                                    // Subscribing before the load lets SceneLoaded see the Home
                                    // scene arrive.
                                    SceneManager.sceneLoaded += SceneLoaded;
                                    SceneManager.LoadScene("Home");
                                }
                                else
                                {
                                    GUIManager.instance.ShowPopup(ConstGUI.error,
                                        "index", ConstGUI.Error.ConnectionError);
                                    GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI,
                                        "isTimeScale0", false);
                                    Messenger.Broadcast<string>((uint) MultiplayerEvents.GameRulesEvents.PlayerDisconnected, result.Error);
                                }
                            }
                            else
                            {
                                // On success the region is recorded on the game rules, then a
                                // client session is opened at the server address and port with the
                                // player session id. OnSessionResponse handles the outcome.
                                MultiplayerGameRules.current.ServerCountry = create.Region;
                                MultiplayerSessionManager.CreateClientSession(result.IPAddress,
                                    (int) result.Port, OnSessionResponse, result.PlayerSessionId);
                            }
                        });
                    }
                    else
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.error,
                            "index", ConstGUI.Error.ConnectionError);
                        GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "isTimeScale0", false);
                    }
                }));
        }

        /// <summary>
        /// On success, hooks the same four handlers that WaitCreateInterface attaches on the host
        /// path; CloseGUI removes them. On failure, shows the connection error popup and passes the
        /// error text as an extra.
        /// </summary>
        private void OnSessionResponse(bool result, string error)
        {
            if (result)
            {
                MultiplayerSessionManager.currentSession.OnPlayerConnectedEvent += BROnPlayerConnected;
                MultiplayerSessionManager.currentSession.OnPlayerSessionInfoUpdatedEvent += BROnPlayerSessionInfoUpdated;
                MultiplayerSessionManager.currentSession.OnPlayerDisconnectedEvent += BROnPlayerDisconnected;
                MultiplayerSessionManager.currentSession.networkGameInfo.OnNetworkGameStatusChanged += OnNetworkGameStatusChanged;
            }
            else
            {
                GUIManager.instance.ShowPopup(ConstGUI.error, "index", ConstGUI.Error.ConnectionError);
                GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "isTimeScale0", false, "errorMessage", error);
            }
        }

        /// <summary>
        /// Keeps the way back hidden until the delay ends; OnCancel also refuses to exit while this
        /// button is inactive.
        /// </summary>
        IEnumerator WaitToShowHomeButton()
        {
            // The remote value is parsed as a float with the invariant culture. A malformed string
            // throws here and the home button never appears.
            yield return new WaitForSeconds(float.Parse(
                AlbeTix.BxRemoteConfig.instance.GetStringProperty("multiplayer_lobby_show_back_time",
                    m_timeWaitForShowHomeButton.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));
            m_homeButton.SetActive(true);
        }

        /// <summary>
        /// Activation is allowed at once, so the scene switches as soon as loading completes and
        /// sceneLoaded then fires into SceneLoaded. Progress is logged every frame until then.
        /// </summary>
        IEnumerator LoadSceneAsync(string sceneName)
        {
            AsyncOperation loadScene = SceneManager.LoadSceneAsync(sceneName);
            loadScene.allowSceneActivation = true;
            while (!loadScene.isDone)
            {
                Debug.Log("Scene Load " + loadScene.progress);
                yield return null;
            }

            Debug.Log("Scene Load Done!");
        }

        /// <summary>
        /// Host path: opens a host session on port 7777 and subscribes the four handlers before
        /// CreatePlayerLocal runs a frame later, so the local player's connect event reaches
        /// BROnPlayerConnected.
        /// </summary>
        IEnumerator WaitCreateInterface()
        {
            MultiplayerSessionManager.CreateHostSession(7777, null);
            MultiplayerSessionManager.currentSession.OnPlayerConnectedEvent += BROnPlayerConnected;
            MultiplayerSessionManager.currentSession.OnPlayerSessionInfoUpdatedEvent += BROnPlayerSessionInfoUpdated;
            MultiplayerSessionManager.currentSession.OnPlayerDisconnectedEvent += BROnPlayerDisconnected;
            MultiplayerSessionManager.currentSession.networkGameInfo.OnNetworkGameStatusChanged += OnNetworkGameStatusChanged;

            yield return null;
            MultiplayerSessionManager.currentSession.CreatePlayerLocal();
        }

        /// <summary>
        /// Only StartingGame is handled. The panel plays its loading animation, input is disabled,
        /// and the wait since joining is saved under Time_InLobby_Player{n}. For example, joining
        /// as the second player and waiting 23.7 s saves Time_InLobby_Player2 with bucket [20-30]
        /// and value 23.
        /// </summary>
        private void OnNetworkGameStatusChanged(NetworkGameState state)
        {
            switch (state)
            {
                case NetworkGameState.StartingGame:
                    m_loadingMultiplayerPanel.Play("Loading");
                    inputActive = false;

                    float currentWaitingForPlayerTime = Time.unscaledTime - m_waitingForPlayerStartTime;
                    long inLobbyTime = (long)currentWaitingForPlayerTime;
                    AnalyticsEventSender.Instance.SaveEvent("Multiplayer", $"Time_InLobby_Player{m_playerNumberWhenJoined}", GetTimeInterval(inLobbyTime), inLobbyTime);

                    m_startLoadingGameTime = Time.unscaledTime;
                    AnalyticsEventSender.Instance.LogEvent("multiplayer_loading");
                    break;
            }
        }

        /// <summary>
        /// Buckets seconds into ranges: below 5 gives [0-5], 5 to 9 gives [5-10], and from 10 up it
        /// uses tens. For example, 37 gives 37/10 = 3, so [30-40]. Negative values land in [0-5].
        /// </summary>
        private string GetTimeInterval(long time)
        {
            string interval;
            if (time < 10)
            {
                if (time < 5)
                {
                    interval = $"[0-5]";
                }
                else
                {
                    interval = $"[5-10]";
                }
            }
            else
            {
                long currentTo10 = time / 10;
                interval = $"[{currentTo10 * 10}-{(currentTo10 + 1) * 10}]";
            }

            return interval;
        }

        /// <summary>
        /// Back or cancel leaves the lobby only while input is active and after the home button has
        /// appeared.
        /// </summary>
        public override void OnCancel()
        {
            if (inputActive && m_homeButton.activeSelf)
            {
                Exit();
            }
        }

        /// <summary>
        /// Picks the path. A host builds its session directly. A client with
        /// multiplayer_force_offline set to 1 loads Home after 1.5 s and continues into the offline
        /// server scene through SceneLoaded. Any other client starts matchmaking.
        /// </summary>
        public override void OpenGUI()
        {
            base.OpenGUI();
            AnalyticsEventSender.Instance.LogEvent("multiplayer_lobby");
            m_localPlayerPanel.InitializeLocal();
            if (network.isHost)
            {
                StartCoroutine(WaitCreateInterface());
            }
            else
            {
                if (AlbeTix.BxRemoteConfig.instance.GetIntProperty("multiplayer_force_offline", 0) == 1)
                {
                    this.WaitAndCall(() =>
                    {
                        SceneManager.sceneLoaded += SceneLoaded;
                        StartCoroutine(LoadSceneAsync("Home"));
                    }, 1.5f);
                }
                else
                {
                    CreateMatch();
                }
            }
        }

        /// <summary>
        /// If a session exists, unsubscribes the four handlers and reports the time since the game
        /// began loading, as a ten-second bucket for SaveEvent and a five-second bucket for
        /// LogEvent.
        /// </summary>
        public override void CloseGUI()
        {
            base.CloseGUI();
            if (MultiplayerSessionManager.currentSession != null)
            {
                MultiplayerSessionManager.currentSession.OnPlayerConnectedEvent -= BROnPlayerConnected;
                MultiplayerSessionManager.currentSession.OnPlayerSessionInfoUpdatedEvent -= BROnPlayerSessionInfoUpdated;
                MultiplayerSessionManager.currentSession.OnPlayerDisconnectedEvent -= BROnPlayerDisconnected;
                MultiplayerSessionManager.currentSession.networkGameInfo.OnNetworkGameStatusChanged -= OnNetworkGameStatusChanged;

                float currentLoadingGameTime = Time.unscaledTime - m_startLoadingGameTime;
                long inLoadingGameTime = (long)currentLoadingGameTime;
                AnalyticsEventSender.Instance.SaveEvent("Multiplayer", "Time_InLoading", GetTimeInterval(inLoadingGameTime), inLoadingGameTime);
                // For example, 12 s of loading gives seconds 12, intervals [10-15], and [10-20]
                // for the saved event.
                Dictionary<string, object> param = new Dictionary<string, object>
                {
                    {"seconds", (int)inLoadingGameTime },
                    {"intervals", GetTimeInterval(inLoadingGameTime, 5) },
                };
                AnalyticsEventSender.Instance.LogEvent("multiplayer_time_inloading", param);
            }
        }

        /// <summary>
        /// Plays the click sound every time, but acts only while input is active. Clearing
        /// inputActive first makes a repeated call do nothing. It then closes the session, starts a
        /// gradient, and swaps to the multiplayer home UI, loading Home in the callback before the
        /// gradient continues.
        /// </summary>
        public void Exit()
        {
            SoundManager.Instance.PlayButtonGeneric();
            if (inputActive)
            {
                inputActive = false;
                MultiplayerSessionManager.CloseCurrentSession();
                GUIGradient.ShowGradient(0.01f, 0f, 0.25f, false, true);
                GUIManager.instance.ReplaceUI(ConstGUI.multiplayerHome, () =>
                {
                    SceneManager.LoadScene("Home");
                    GUIGradient.ContinueGradient();
                });
            }
        }

        /// <summary>
        /// Handles player arrivals. When the arrival is the local client, checked against whichever
        /// rules object exists, every other player already in the session list takes the first free
        /// panel. The join count and lobby start are stored, and the search time is reported. A
        /// remote arrival takes the first free panel; if every panel is in use, it gets none.
        /// </summary>
        private void BROnPlayerConnected(NetworkPlayerInfo playerInfo)
        {
            if (playerInfo != null)
            {
                bool isLocal = false;
                if (MultiplayerGameRules.current != null)
                {
                    isLocal = MultiplayerGameRules.current.network.localClientId == playerInfo.id;
                }
                else if (MultiplayerGameRulesOffline.current != null)
                {
                    isLocal = MultiplayerGameRulesOffline.current.network.localClientId == playerInfo.id;
                }

                if (isLocal)
                {
                    m_loadingMultiplayerPanel.Play("Connected");
                    // Cargar los Players que se encuentran en la sala.
                    List<NetworkPlayerInfo> playerList = MultiplayerSessionManager.currentSession.playerList;
                    for (int i = 0; i < playerList.Count; i++)
                    {
                        NetworkPlayerInfo playerInfoInList = playerList[i];
                        if (playerInfoInList != null && playerInfoInList.id != playerInfo.id)
                        {
                            // Hacemos que pregunte cuales paneles ya estan "inicializados", el primero que no haga se le asigna ese panel.
                            for (int j = 0; j < m_playerPanels.Count; j++)
                            {
                                if (!m_playerPanels[j].isInitialized)
                                {
                                    m_playerPanels[j].Initialize(playerInfoInList);
                                    break;
                                }
                            }
                        }
                    }

                    // Counts the local player too, so the first player in a room records 1.
                    m_playerNumberWhenJoined = (byte)playerList.Count;
                    m_waitingForPlayerStartTime = Time.unscaledTime;

                    // Search time runs from CreateMatch. For example, 8.2 s becomes 8, which is
                    // [5-10] in both interval helpers.
                    float current = Time.unscaledTime - m_startSearchingTime;
                    long searchTime = (long)current;
                    AnalyticsEventSender.Instance.SaveEvent("Multiplayer", "Time_InSearch", GetTimeInterval(searchTime), searchTime);
                    Dictionary<string, object> param = new Dictionary<string, object>
                    {
                        {"seconds", (int)searchTime },
                        {"intervals", GetTimeInterval(searchTime, 5) },
                    };
                    AnalyticsEventSender.Instance.LogEvent("multiplayer_time_insearch", param);

                    // Registra cuando se tarda en cargar el menu de lobby dependiendo del player.
                    switch (playerInfo.playerIndex)
                    {
                        // Player indices outside 0 to 2 log no per-slot event.
                        case 0:
                            AnalyticsEventSender.Instance.LogEvent("multiplayer_time_inlobby_player1", param);
                            break;
                        case 1:
                            AnalyticsEventSender.Instance.LogEvent("multiplayer_time_inlobby_player2", param);
                            break;
                        case 2:
                            AnalyticsEventSender.Instance.LogEvent("multiplayer_time_inlobby_player3", param);
                            break;
                    }
                }
                else
                {
                    for (int i = 0; i < m_playerPanels.Count; i++)
                    {
                        if (!m_playerPanels[i].isInitialized)
                        {
                            m_playerPanels[i].Initialize(playerInfo);
                            break;
                        }
                    }
                }
            }
        }

        private void BROnPlayerSessionInfoUpdated(NetworkPlayerInfo playerInfo)
        {
        }

        /// <summary>
        /// An empty local client id means this client has lost its connection, so the error popup
        /// is shown. Otherwise every panel bound to the leaving player's id is reset to waiting.
        /// </summary>
        private void BROnPlayerDisconnected(NetworkPlayerInfo playerInfo)
        {
            if (string.IsNullOrEmpty(network.localClientId))
            {
                GUIManager.instance.ShowPopup(ConstGUI.error, "index", ConstGUI.Error.ConnectionError);
                GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "isTimeScale0", false);
            }
            else
            {
                for (int i = 0; i < m_playerPanels.Count; i++)
                {
                    if (m_playerPanels[i].isInitialized && m_playerPanels[i].playerId == playerInfo.id)
                    {
                        m_playerPanels[i].Disconnected();
                    }
                }
            }
        }

        /// <summary>
        /// Uses up one of each multiplayer consumable currently equipped in the inventory.
        /// </summary>
        private void ConsumePickups()
        {
            MultiplayerConsumableType[] m_consumablesTypes = BR.Store.BusInventory.Instance.equippedMultiplayerConsumables;
            for (int i = 0; i < m_consumablesTypes.Length; i++)
            {
                BR.Store.BusInventory.Instance.GetMultiplayerConsumableProduct(m_consumablesTypes[i]).Consume(1);
            }
        }

        /// <summary>
        /// Drives the offline chain. When Home loads, the offline server scene is loaded
        /// asynchronously. When that scene arrives, the network is marked as a local host and the
        /// host session is created. The handler then unsubscribes, so later scene loads are
        /// ignored.
        /// </summary>
        private void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            if (scene.name == "Home")
            {
                StartCoroutine(LoadSceneAsync("Multiplayer Server Offline"));
            }
            else if (scene.name == "Multiplayer Server Offline")
            {
                network.isHost = true;
                network.isHostLocal = true;
                StartCoroutine(WaitCreateInterface());
                SceneManager.sceneLoaded -= SceneLoaded;
            }
        }

        /// <summary>
        /// General bucket. Below interval gives [0-interval], and below twice the interval gives
        /// [interval-2*interval]. Above that it floors time/interval. For example, interval 5 and
        /// time 23 give 23/5 = 4, so [20-25].
        /// </summary>
        private static string GetTimeInterval(long time, int interval)
        {
            string outValue;
            if (time < interval * 2)
            {
                if (time < interval)
                {
                    outValue = $"[0-{interval}]";
                }
                else
                {
                    outValue = $"[{interval}-{interval * 2}]";
                }
            }
            else
            {
                long currentTo10 = time / interval;
                outValue = $"[{currentTo10 * interval}-{(currentTo10 + 1) * interval}]";
            }

            return outValue;
        }

        /// <summary>
        /// Sending the app to the background is treated as a lost connection.
        /// </summary>
        public void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                CloseMultiplayerGame();
            }
        }

        /// <summary>
        /// Shows the error popup with time scale 0 and broadcasts a disconnect, but only when no
        /// error GUI is already open. This keeps a pause and a reachability loss from stacking
        /// popups.
        /// </summary>
        private void CloseMultiplayerGame()
        {
            if (!GUIManager.instance.Contains(ConstGUI.error))
            {
                GUIManager.instance.ShowPopup(ConstGUI.error, "index", ConstGUI.Error.ConnectionError);
                GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "isTimeScale0", true);
                Messenger.Broadcast<string>((uint)MultiplayerEvents.GameRulesEvents.PlayerDisconnected, "Error: Party Offline Lost Focus");
            }
        }

        /// <summary>
        /// Polls once a second; the first NotReachable reading ends the loop and closes the game
        /// once.
        /// </summary>
        IEnumerator CheckInternetAccess()
        {
            while (Application.internetReachability != NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(1.0f);
            }

            CloseMultiplayerGame();
        }
    }
}
