/*
 * Drives the in-race multiplayer HUD. Start caches the game rules, the local character, the local
 * player's session entry and a reference screen width, then fills the name-indicator slots and the
 * pickup icon table. Update then refreshes the rank label, the per-player name indicators and the
 * threat indicator every frame. Messenger events feed it from outside with warning and target
 * transforms, equipped pickups and finish-line arrival. The session's disconnect event,
 * application pause and a reachability poll can end the match through a popup. Name indicators and
 * the threat indicator both measure other characters against the local character's z position.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using PrinoNex.UNet;
using AlbeTix;
using BR.Multiplayer;

namespace BR.UI
{
    public class GUIInGameMultiplayer : GUIInGame
    {
        [Header("GUI MULTIPLAYER")]
        Camera m_camera;

        /// <summary>
        /// Reference-space width that matches the screen's aspect at Globals.SCREEN_HEIGHT; a
        /// viewport x in 0..1 times this gives an anchored x. Example: with a height constant of
        /// 720 on a 1920x1080 screen it is 720 * 1.777... = 1280.
        /// </summary>
        float m_fixedScreenWitdh;
        int m_numberCharacters;
        BusRushCharacter m_characterLocal;
        InputListener m_inputListener;

        MultiplayerGameRules m_multiplayerGameRules;

        UNetwork m_network;
        public UNetwork network
        {
            get
            {
                if (m_network == null)
                    m_network = UNetwork.current;
                return m_network;
            }
        }

        /// <summary>
        /// Local player's session entry; its playerPosition drives the rank label each frame.
        /// </summary>
        NetworkPlayerInfo m_networkLocalPlayerInfo;

        #region SERIALIZED_FIELDS
        [Header("Setting Character Names Indicator")]
        [SerializeField]
        SerializeNameIndicator[] m_serializeNameIndicators;

        [SerializeField]
        RectTransform m_warningIndicatorBase;

        [SerializeField]
        float m_indicatorOffSetYInPlayer = 2f;

        /// <summary>
        /// Name indicators are clamped to these viewport bounds so they stay on screen; the same
        /// values are the strict limits of IsInsideScreenInX.
        /// </summary>
        [SerializeField]
        float m_viewportMin = 0.1f;
        [SerializeField]
        float m_viewportMax = 0.9f;

        /// <summary>
        /// Distance in world units that splits the full name indicator from the compact edge one;
        /// it is also the divisor in the full indicator's scale.
        /// </summary>
        [SerializeField]
        float m_distanceChangeIndicator = 20f;

        [SerializeField]
        float m_maxSizeReduceIndicator = 0.6f;

        [Header("Pickup")]
        [SerializeField]
        ItemsIDforUI m_pickupsIconsUI;

        [SerializeField]
        Animator m_pickupButtonAnim;

        [SerializeField]
        Animation m_pickupButtonRollAnim;

        [SerializeField]
        Image m_buttonPickupIcon;

        [SerializeField]
        Image m_pressPickupArrow;

        [SerializeField]
        float m_timeToActivePickupButton = 2f;
        #endregion

        /// <summary>
        /// Five icon entries, with slot i holding consumable type i + 1, filled in PickupStart.
        /// </summary>
        PickupIcon[] m_pickupsIcons;
        /// <summary>
        /// True only after the roll animation of a newly equipped pickup has finished, and until
        /// the pickup is used or hidden; gates ActivePickupOnClick.
        /// </summary>
        bool m_buttonPickupAvailable;

        #region MyRegion
        [Header("Setting Character Position")]
        [SerializeField]
        Text m_positionText;
        #endregion

        #region TARGET
        [SerializeField]
        float m_minDistanceToShowTarget = 30f;
        /// <summary>
        /// Gap captured when the threat indicator turns on; later gaps are divided by it to feed
        /// the scale curve.
        /// </summary>
        float m_distanceInitToShowTarget = 30f;

        [Header("Setting Target")]
        [SerializeField]
        GameObject m_targetIndicator;
        [SerializeField]
        RectTransform m_rectTranformBgIndicator;
        [SerializeField]
        AnimationCurve m_curveScaleIndicator;

        List<Transform> m_object = new List<Transform>(); //Lista de objetos no mapa
        bool m_isTargetActive; //Flag de controle do indicativo
        #endregion

        #region BASE_EVENTS

        /// <summary>
        /// One UI slot per player index, holding a full indicator with the name and a compact one,
        /// bound to that player's character by NameIndicatorStart.
        /// </summary>
        [Serializable]
        class SerializeNameIndicator
        {
            [SerializeField]
            public Text nameText;
            [SerializeField]
            public RectTransform rectIndicatorPosition;
            [SerializeField]
            public RectTransform rectShotIndicatorPosition;

            [HideInInspector]
            public BusRushCharacter busRushCharacter;

            /// <summary>
            /// Marks the slot as assigned to a player. Per-frame toggling of the two children
            /// through SetActiveIndicator and SetActiveShotIndicator leaves it unchanged; only
            /// SetActive changes it.
            /// </summary>
            bool m_isActiveIndicator;
            public bool isActive { get { return m_isActiveIndicator; } }

            public void SetActive(bool isActive, bool applyObject = true)
            {
                SetActiveIndicator(isActive);
                SetActiveShotIndicator(isActive);

                m_isActiveIndicator = isActive;
            }

            public void SetActiveIndicator(bool isActive)
            {
                rectIndicatorPosition.gameObject.SetActive(isActive);
            }

            public void SetActiveShotIndicator(bool isActive)
            {
                rectShotIndicatorPosition.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Order matters: the rules, local character and camera must be cached before
        /// NameIndicatorStart and the first Update read them. MultiplayerGameRules.current and the
        /// current session must exist when this runs.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            m_multiplayerGameRules = MultiplayerGameRules.current;
            m_characterLocal = m_multiplayerGameRules.character;

            m_inputListener = m_characterLocal.GetComponent<InputListener>();
            m_numberCharacters = m_multiplayerGameRules.playerInfoToCharacter.Count;

            m_networkLocalPlayerInfo = MultiplayerSessionManager.currentSession.GetPlayerInfo(network.localClientId);

            m_fixedScreenWitdh = Globals.SCREEN_HEIGHT * ((float)Screen.width / Screen.height);
            m_camera = Camera.main;

            NameIndicatorStart();
            PickupStart();

            SendFirstSessionAnalytic();

            // Runs for the life of this component and closes the match once the device reports no
            // reachability.
            StartCoroutine(CheckInternetAccess());
        }

        protected void Update()
        {
            CharacterPositionUpdate();
            NameIndicatorUpdate();
            TargetUpdate();
        }

        #endregion

        #region NAME_INDICATOR

        /// <summary>
        /// Hides every slot, then enables one per entry in playerInfoToCharacter, indexed by
        /// playerIndex, so each player's index must be below the slot count. Slots with no player
        /// stay inactive and NameIndicatorUpdate skips them.
        /// </summary>
        private void NameIndicatorStart()
        {
            //Desativa os indicadores
            for (int i = m_serializeNameIndicators.Length - 1; i >= 0; --i)
                m_serializeNameIndicators[i].SetActive(false);

            //Ativa e configura os novos indicadores
            var dicPlayerToCharacter = m_multiplayerGameRules.playerInfoToCharacter;

            foreach (var item in dicPlayerToCharacter)
            {
                NetworkPlayerInfo playerInfo = item.Key;
                SerializeNameIndicator nameIndicator = m_serializeNameIndicators[playerInfo.playerIndex];

                nameIndicator.SetActive(true);

                nameIndicator.nameText.text = playerInfo.playerName;
                nameIndicator.busRushCharacter = item.Value;
            }
        }

        private void NameIndicatorUpdate()
        {
            if (m_multiplayerGameRules == null)
                return;

            for (int i = 0; i < m_serializeNameIndicators.Length; ++i)
            {
                SerializeNameIndicator nameIndicator = m_serializeNameIndicators[i];

                if (nameIndicator.isActive)
                {
                    BusRushCharacter playerTransform = nameIndicator.busRushCharacter;

                    // is null when a player cannot load data
                    if (playerTransform != null)
                    {
                        // Projects a point above the character's head; clamping to
                        // m_viewportMin..m_viewportMax pins players outside the view to the edge
                        // band.
                        var viewportPoint = m_camera.WorldToViewportPoint(playerTransform.transform.position + (Vector3.up * m_indicatorOffSetYInPlayer));
                        viewportPoint.x = Mathf.Clamp(viewportPoint.x, m_viewportMin, m_viewportMax);
                        viewportPoint.y = Mathf.Clamp(viewportPoint.y, m_viewportMin, m_viewportMax);

                        // Characters with a lower z than the local one are behind it and show no
                        // indicator at all.
                        bool isBack = IsBackToPlayerLocal(playerTransform);
                        if (isBack) //Se estiver atrás.
                        {
                            DisableIndicators(i);
                        }
                        else
                        {
                            float distance = DistanceToPlayerLocal(playerTransform);
                            // Because x was already clamped, a player off to the side lands
                            // exactly on a bound and fails the strict test, so it gets the compact
                            // indicator at the edge. A player within m_distanceChangeIndicator and
                            // strictly inside gets the full one.
                            if (!IsFarToPlayerLocal(distance) && IsInsideScreenInX(viewportPoint.x))
                            {
                                ActiveIndicatorLong(i);
                                // Scale is |distance / m_distanceChangeIndicator - 1| clamped to
                                // m_maxSizeReduceIndicator..1, so the indicator shrinks as the
                                // player gets farther. Example with 20 and 0.6: distance 5 gives
                                // |0.25 - 1| = 0.75, distance 18 gives 0.1 raised to 0.6, and
                                // distance 0 gives 1.
                                nameIndicator.rectIndicatorPosition.localScale = Vector3.one * Mathf.Clamp(Mathf.Abs(distance / m_distanceChangeIndicator - 1f), m_maxSizeReduceIndicator, 1f);
                            }
                            else //Mostra o "Tiro" na Tela
                            {
                                ActiveIndicatorShot(i);
                            }
                        }

                        if (!isBack)
                        {
                            // Whichever of the two indicators was just enabled gets the anchored
                            // position in reference units.
                            if (nameIndicator.rectIndicatorPosition.gameObject.activeSelf)
                                nameIndicator.rectIndicatorPosition.anchoredPosition = new Vector2(m_fixedScreenWitdh * viewportPoint.x, Globals.SCREEN_HEIGHT * viewportPoint.y);
                            else
                                nameIndicator.rectShotIndicatorPosition.anchoredPosition = new Vector2(m_fixedScreenWitdh * viewportPoint.x, Globals.SCREEN_HEIGHT * viewportPoint.y);
                        }
                    }
                    else
                    {
                        DisableIndicators(i);
                    }
                }
            }
        }

        /// <summary>
        /// The comparison is strict, so a value equal to either bound, as clamping produces, counts
        /// as outside.
        /// </summary>
        private bool IsInsideScreenInX(float viewportPointX)
        {
            return viewportPointX > m_viewportMin && viewportPointX < m_viewportMax;
        }

        private bool IsBackToPlayerLocal(BusRushCharacter character)
        {
            return (character.transform.position.z < m_characterLocal.transform.position.z);
        }

        /// <summary>
        /// Full 3D distance, unlike the Transform overload further down, which measures only the z
        /// gap.
        /// </summary>
        private float DistanceToPlayerLocal(BusRushCharacter character)
        {
            return Vector3.Distance(m_characterLocal.transform.position, character.transform.position);
        }

        private bool IsFarToPlayerLocal(float distance)
        {
            return distance > m_distanceChangeIndicator;
        }

        private void ActiveIndicatorShot(int index)
        {
            SerializeNameIndicator current = m_serializeNameIndicators[index];
            current.SetActiveIndicator(false);
            current.SetActiveShotIndicator(true);
        }

        private void ActiveIndicatorLong(int index)
        {
            SerializeNameIndicator current = m_serializeNameIndicators[index];
            current.SetActiveIndicator(true);
            current.SetActiveShotIndicator(false);
        }

        private void DisableIndicators(int index)
        {
            SerializeNameIndicator current = m_serializeNameIndicators[index];
            current.SetActiveIndicator(false);
            current.SetActiveShotIndicator(false);
        }

        /// <summary>
        /// Clears the slot's assigned flag so NameIndicatorUpdate stops touching it.
        /// </summary>
        private void NameIndicatorDisconnected(NetworkPlayerInfo playerInfo)
        {
            m_serializeNameIndicators[playerInfo.playerIndex].SetActive(false);
        }

        #endregion

        #region LISTENERS
        /// <summary>
        /// Each subscription here is undone in RemoveListeners; both lists must change together or
        /// the handlers outlive this GUI.
        /// </summary>
        protected override void StartListeners()
        {
            Messenger.AddListener<Transform>((uint)MultiplayerEvents.GUIEvents.ShowWarningIndicator, SetIndicator); //Allerter
            Messenger.AddListener<Transform>((uint)MultiplayerEvents.GUIEvents.ShowTargetIndicator, YouAreTarget); //Allerter

            Messenger.AddListener<MultiplayerConsumableType>((uint)MultiplayerEvents.PickupEvents.PickupEquipped, ActivePickupButton); //Pickup

            Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, FinishLineReached);

            MultiplayerSessionManager.currentSession.OnPlayerDisconnectedEvent += BROnPlayerDisconnected;
        }

        protected override void RemoveListeners()
        {
            Messenger.RemoveListener<Transform>((uint)MultiplayerEvents.GUIEvents.ShowWarningIndicator, SetIndicator); //Allerter
            Messenger.RemoveListener<Transform>((uint)MultiplayerEvents.GUIEvents.ShowTargetIndicator, YouAreTarget); //Allerter

            Messenger.RemoveListener<MultiplayerConsumableType>((uint)MultiplayerEvents.PickupEvents.PickupEquipped, ActivePickupButton); //Pickup
            Messenger.RemoveListener<BusRushCharacter>((uint)MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, FinishLineReached);

            // The session may already be gone at teardown, so it is checked before unsubscribing.
            if (MultiplayerSessionManager.currentSession != null)
            {
                MultiplayerSessionManager.currentSession.OnPlayerDisconnectedEvent -= BROnPlayerDisconnected;
            }
        }

        #endregion

        #region PICKUP
        /// <summary>
        /// Broadcasts the local client id as the user of the pickup, then hides the button. The
        /// click is ignored while the roll animation runs or after the button is hidden.
        /// </summary>
        public void ActivePickupOnClick()
        {
            if (m_buttonPickupAvailable)
            {
                Messenger.Broadcast<string>((uint)MultiplayerEvents.PickupEvents.PickupUsed, network.localClientId);

                //Animação para desabilitar botão realmente.
                HideButtonPickup();
            }
        }

        [Serializable]
        class PickupIcon
        {
            public MultiplayerConsumableType type;
            public Sprite icon;

            public PickupIcon(MultiplayerConsumableType type, Sprite icon)
            {
                this.type = type;
                this.icon = icon;
            }
        }

        /// <summary>
        /// Maps slot i to consumable type i + 1 (1..5) and loads the sprite whose name in
        /// m_pickupsIconsUI equals the enum value's name; type 0 gets no slot.
        /// </summary>
        private void PickupStart()
        {
            m_buttonPickupAvailable = false;
            m_pickupsIcons = new PickupIcon[5];
            for (int i = 4; i >= 0; --i)
            {
                MultiplayerConsumableType type = (MultiplayerConsumableType)(byte)(i + 1);
                m_pickupsIcons[i] = new PickupIcon(type, m_pickupsIconsUI.GetObject<Sprite>(type.ToString()));
            }
        }

        private void ActivePickupButton(MultiplayerConsumableType consumableType)
        {
            // The arrow hint goes off once the stored count, read before this pickup is added,
            // exceeds the remote setting (default 5).
            if (Configuration.numberPickupCollected > BxRemoteConfig.instance.GetIntProperty("multiplayer_indicator_press_pickup", 5) && m_pressPickupArrow.enabled)
            {
                m_pressPickupArrow.enabled = false;
            }

            Configuration.numberPickupCollected++;

            // Each equip starts a new coroutine; the button stays unusable until its roll
            // animation ends.
            StartCoroutine(ActiveButtonPickupCoroutine(consumableType));
        }

        private void ShowButtonPickup()
        {
            // Animator speed is the inverse of m_timeToActivePickupButton, so the default of 2
            // seconds plays the clip at 0.5 speed.
            m_pickupButtonAnim.SetFloat("speed", 1f / (1f * m_timeToActivePickupButton));
            m_pickupButtonAnim.Play("ShowButtonPickupIngame");
        }

        void FinishLineReached(BusRushCharacter m_char)
        {
            HideButtonPickup();
        }

        /// <summary>
        /// Use is disabled at once, before the hide animation runs.
        /// </summary>
        private void HideButtonPickup()
        {
            m_buttonPickupAvailable = false;
            m_pickupButtonAnim.Play("HideButtonPickupIngame");
        }

        /// <summary>
        /// Disables the button, swaps in the icon and shows it, then waits frame by frame for the
        /// roll animation before enabling use.
        /// </summary>
        IEnumerator ActiveButtonPickupCoroutine(MultiplayerConsumableType consumableType)
        {
            m_buttonPickupAvailable = false;

            m_pickupButtonRollAnim.Play();
            m_buttonPickupIcon.sprite = GetPickupSprite(consumableType);

            ShowButtonPickup();

            while (m_pickupButtonRollAnim.isPlaying)
                yield return null;

            m_buttonPickupAvailable = true;
        }

        /// <summary>
        /// Linear lookup in the table built by PickupStart; returns null for a type without an
        /// entry.
        /// </summary>
        Sprite GetPickupSprite(MultiplayerConsumableType consumableType)
        {
            for (int i = 0; i < m_pickupsIcons.Length; ++i)
            {
                if (m_pickupsIcons[i].type == consumableType)
                    return m_pickupsIcons[i].icon;
            }
            return null;
        }
        #endregion

        #region CharacterPosition
        public void CharacterPositionUpdate()
        {
            // playerPosition is zero-based, so 0 shows as #1.
            m_positionText.text = "#" + (m_networkLocalPlayerInfo.playerPosition + 1);
        }
        #endregion

        #region ALLERTER
        /// <summary>
        /// Spawns a copy of the warning template under this GUI for each event. The copy tracks
        /// indTransform on its own coroutine and is destroyed when that coroutine ends.
        /// </summary>
        public void SetIndicator(Transform indTransform)
        {
            var warningIndicator = Instantiate(m_warningIndicatorBase);
            warningIndicator.SetParent(transform, false);
            warningIndicator.gameObject.SetActive(true);

            StartCoroutine(ProximityIndicatorCoroutine(warningIndicator, indTransform));
        }

        IEnumerator ProximityIndicatorCoroutine(RectTransform indicator, Transform indTransform)
        {
            while (true)
            {
                if (indTransform == null)
                    break;

                Vector3 worldPosition = indTransform.position;
                // Projecting at the local character's z maps x at the player's depth; only x is
                // updated, and y stays as in the template.
                worldPosition.z = m_characterLocal.transform.position.z;

                Vector3 viewportPoint = m_camera.WorldToViewportPoint(worldPosition);
                // Stops once the source is ahead of the camera in z; the null check above covers a
                // destroyed source.
                if (m_camera.transform.position.z < indTransform.position.z)
                {
                    break;
                }

                indicator.anchoredPosition = new Vector2(m_fixedScreenWitdh * (viewportPoint.x), indicator.anchoredPosition.y);

                yield return new WaitForEndOfFrame();
            }

            Destroy(indicator.gameObject);
        }
        #endregion

        #region TARGET_INDICATOR
        /// <summary>
        /// Computes the z gap to the tracked threats. It starts from the first entry, and any later
        /// entry behind the local character replaces it if its gap is larger, so the result is the
        /// largest positive gap seen. Example: local z 100 with entries at 90 and 80 gives 10, then
        /// 20, keeping 20.
        /// </summary>
        void TargetUpdate()
        {

            RemoveEmptyTargets(); //Remove objetos vazios

            float distance = -1f;
            if (m_object != null && m_object.Count > 0)
            {
                distance = DistanceToPlayerLocal(m_object[0]);

                if (m_object.Count > 1) //Caso seja o último colocado, quem estiver atrás será o alvo. E a distancia será a de com o mais próximo.
                {
                    for (int i = 1; i < m_object.Count; i++)
                    {
                        if (ObjectIsBackPlayerLocal(m_object[i]))
                        {
                            float d = DistanceToPlayerLocal(m_object[i]);
                            if (distance < d && d > 0)
                                distance = d;
                        }
                    }
                }
            }

            // A gap at or below zero (no entries, or threats ahead) hides the indicator. A
            // positive gap that is not under m_minDistanceToShowTarget leaves it as it was.
            if (distance != -1f && distance > 0)
            {
                if (distance < m_minDistanceToShowTarget) //Se estiver próximo o suficiente.
                {
                    if (m_isTargetActive == false) //Se não estiver ativado o indicador
                    {
                        // The first gap after activation becomes the reference for scaling.
                        m_distanceInitToShowTarget = distance;
                        m_isTargetActive = true;
                    }

                    if (m_targetIndicator.activeSelf == false) //Se estiver desativado.
                    {
                        m_targetIndicator.SetActive(true);
                    }

                    TargetUpdate(distance); //Atualiza indicador
                }
            }
            else
            {
                if (m_targetIndicator.activeSelf) //Se estiver ativado, desativa.
                {
                    m_isTargetActive = false;
                    m_targetIndicator.SetActive(false);
                }
            }
        }

        void TargetUpdate(float distance)
        {
            // Evaluates the curve at the gap relative to the activation gap, clamped to 0..1.
            // Example: activated at 25 and now at 10, the curve is read at 0.4.
            m_rectTranformBgIndicator.localScale = Vector3.one * m_curveScaleIndicator.Evaluate(Mathf.Clamp(distance / m_distanceInitToShowTarget, 0, 1f));
        }


        /// <summary>
        /// Remove elementos vazios da lista de objetos.
        /// </summary>
        void RemoveEmptyTargets()
        {
            while (m_object.Contains(null))
            {
                m_object.Remove(null);
            }
        }

        /// <summary>
        /// Chama esse método quando estiver perto o suficiente do objeto.
        /// </summary>
        /// <param name="obj"></param>
        public void YouAreTarget(Transform obj)
        {
            // Duplicates are not filtered; entries leave the list only when they become null and
            // RemoveEmptyTargets drops them.
            m_object.Add(obj);
        }

        bool ObjectIsBackPlayerLocal(Transform trans)
        {
            if ((trans.position.z < m_characterLocal.transform.position.z))
                return true;

            return false;
        }

        /// <summary>
        /// Positive when trans is behind the local character along z; this is not a straight-line
        /// distance.
        /// </summary>
        float DistanceToPlayerLocal(Transform trans)
        {
            return m_characterLocal.transform.position.z - trans.position.z;
        }

        #endregion

        #region BASE_FUNCTIONS

        public override void OpenGUI()
        {
            base.OpenGUI();
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
        }

        #endregion

        /// <summary>
        /// If the local id is missing or the disconnected player is the local one, popup 20 is
        /// shown; otherwise only that player's name slot is switched off.
        /// </summary>
        private void BROnPlayerDisconnected(NetworkPlayerInfo playerInfo)
        {
            if (string.IsNullOrEmpty(network.localClientId) || network.localClientId == playerInfo.id)
            {
                global::UI.GUIManager.instance.ShowPopup(20, "index", 1);
            }
            else
            {
                NameIndicatorDisconnected(playerInfo);
            }
        }

        /// <summary>
        /// Unity calls this on pause, and any pause ends the match.
        /// </summary>
        public void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                CloseMultiplayerGame();
            }
        }

        void CloseMultiplayerGame()
        {
            // The Contains check stops repeated calls, from pause and from the reachability poll,
            // from stacking popups or broadcasting twice.
            if (!global::UI.GUIManager.instance.Contains(20))
            {
                global::UI.GUIManager.instance.ShowPopup(20, "index", 1);
                global::UI.GUIManager.instance.currentGUI.PutExtra("isTimeScale0", true);
                Messenger.Broadcast<string>((uint)MultiplayerEvents.GameRulesEvents.PlayerDisconnected, "Error: Party Offline Lost Focus");
            }
        }


        IEnumerator CheckInternetAccess()
        {
            // Polls once per second; the loop ends at the first NotReachable reading.
            while (Application.internetReachability != NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(1f);
            }

            CloseMultiplayerGame();
        }

        public void SendFirstSessionAnalytic()
        {
            // A stored flag limits the analytics event and user property to the first multiplayer
            // race on this device.
            if (FilePlayerPrefs.GetInt("is_first_multiplayer_ingame", 0) == 0)
            {
                AnalyticsEventSender.Instance.SetUserProperty("Multiplayer_State", "Played");
                AnalyticsEventSender.Instance.LogEvent("multiplayer_state");

                FilePlayerPrefs.SetInt("is_first_multiplayer_ingame", 1);
                FilePlayerPrefs.Save();
            }
        }

    }
}
