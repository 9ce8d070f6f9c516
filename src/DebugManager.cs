/*
 * Runtime debug overlay that persists across scenes and offers cheats and test actions for the
 * game: currency, mission completion, unlocks, pickups spawned in front of the character, push and
 * notification triggers, social and Facebook calls, crash reports and language cycling. Awake
 * keeps a single instance and runs Load, which finds the FPS, Log and PanelContent children under
 * m_debugBase and restores their visibility from PlayerPrefs. Start then keeps the scene's
 * EventSystem across loads and fills the button labels from LogScreen's static flags. Most public
 * methods are button handlers, and ShowHideDebug pauses time while the menu is open.
 */
using System.Collections;
using System.Collections.Generic;
using BR;
using BR.Facebook;
using BR.GPGS;
using BR.Multiplayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BR.Store;
using UI;
using BR.UI.Multiplayer;
using BR.UI;
using Fabric.Crashlytics;
using static BusEvent;
using Language;

/// <summary>
/// Button handlers reach the overlay's children by name through m_debugBase, so renaming FPS, Log,
/// PanelContent, ContainerButtons or Panel Log breaks Load and ChangeStateLog.
/// </summary>
public class DebugManager : MonoBehaviour
{
    [Header("Setting Menu")]
    [SerializeField, Tooltip("Seconds Hide")]
    private float m_timeTransition = 0.2f;

    [SerializeField]
    private string nameCamera = "GUI Camera";

    [Header("Settings FPS")]
    [SerializeField]
    private bool m_isLimitFPS;

    [SerializeField]
    private int m_limitFPS = 60;

    [SerializeField]
    private bool m_setTimeScale = true;

    [SerializeField]
    private GameObject m_debugBase;

    [SerializeField]
    private GameObject m_playerPrefsPanel;

    private GameObject m_objectFPS;

    private GameObject m_objectLog;

    private Transform m_transformContainerButtons;

    private bool m_isVisible;

    private bool m_lockCoroutine;

    /// <summary>
    /// Time scale saved when the menu opens and restored when it closes, e.g. 1 becomes 0 while
    /// open and returns to 1.
    /// </summary>
    private float m_timeScale;

    private Vector3 m_firstPressScreen;

    /// <summary>
    /// First instance to wake; later copies destroy themselves in Awake.
    /// </summary>
    private static DebugManager m_debugManager;

    private Canvas m_canvas;

    [Header("Setting Logs")]
    [SerializeField, Tooltip("Mensaje del boton para filtrar o no los Logs")]
    private Text m_textFilter;

    [SerializeField, Tooltip("Mensaje del boton para Colapsar los mensaje")]
    private Text m_textCollapse;

    [Header("SkatePark")]
    [SerializeField]
    private GameObject m_SkaterParkBonus;

    [Header("PowerUps")]
    [SerializeField]
    private GameObject m_PowerUpObj;
    [SerializeField]
    private GameObject m_PowerUpObj1;
    [SerializeField]
    private GameObject m_PowerUpObj2;
    [SerializeField]
    private GameObject m_PowerUpObj3;

    [SerializeField]
    private Text m_LanguageButtonText;

    void Awake()
    {
        this.gameObject.SetActive(true);

        // Only the first instance runs Load and survives scene loads, so duplicates placed in
        // other scenes never touch the shared PlayerPrefs state.
        if (m_debugManager == null)
        {
            m_debugManager = this;

            DontDestroyOnLoad(m_debugManager.gameObject);
            this.gameObject.SetActive(true);
            Load();
        }
        else if (m_debugManager != this)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        m_canvas = GetComponent<Canvas>();

        // The debug canvas lives across scenes, so the EventSystem is kept too, or its buttons
        // would stop receiving input after a scene change.
        var eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
        if (eventSystem == null)
        {
            new UnityException("No exits EventSystem");
        }
        else
        {
            DontDestroyOnLoad(eventSystem.gameObject);
        }

        if (m_isLimitFPS)
        {
            // m_limitFPS is passed as the preferred refresh rate of a fullscreen resolution at the
            // current screen size.
            Screen.SetResolution(Screen.width, Screen.height, true, m_limitFPS);
        }

        UpdateTexts();

        // The label shows the active language and is refreshed the same way after each change in
        // ChangeLanguageButtonOnClick.
        m_LanguageButtonText.text = "LangChan " + LanguageSettings.currentLanguage;
    }

    private void Load()
    {
        m_objectFPS = m_debugBase.transform.Find("FPS").gameObject;
        // Visibility is stored as the strings "1" or "0", written by ChangeStateFps. A missing key
        // counts as "0", so the counter starts hidden.
        m_objectFPS.SetActive(PlayerPrefs.GetString("isShowFPS", "0") == "0" ? false : true);

        m_objectLog = m_debugBase.transform.Find("Log").gameObject;
        m_objectLog.SetActive(PlayerPrefs.GetString("isShowLog", "0") == "0" ? false : true);

        // The log-settings buttons are shown only while the log itself is visible, and
        // ChangeStateLog keeps the two in step.
        m_debugBase.transform.Find("PanelContent").Find("ContainerButtons").Find("Panel Log").gameObject.SetActive(m_objectLog.activeSelf);

        m_transformContainerButtons = m_debugBase.transform.Find("PanelContent");
        // The menu starts closed, matching m_isVisible being false, so the first ShowHideDebug
        // call opens it.
        m_transformContainerButtons.gameObject.SetActive(false);
    }

    private void UpdateTexts()
    {
        UpdateTextFilter();
        UpdateTextCollapse();
    }

    void Update()
    {
        if (m_PowerUpObj != null && Input.GetKeyUp(KeyCode.H))
        {
            InstantiateGO(m_PowerUpObj, 1f);
        }

        if (m_PowerUpObj1 != null && Input.GetKeyUp(KeyCode.J))
        {
            InstantiateGO(m_PowerUpObj1, 1f);
        }

        if (m_PowerUpObj2 != null && Input.GetKeyUp(KeyCode.K))
        {
            InstantiateGO(m_PowerUpObj2, 1f);
        }

        if (m_PowerUpObj3 != null && Input.GetKeyUp(KeyCode.L))
        {
            InstantiateGO(m_PowerUpObj3, 1f);
        }

        if (m_SkaterParkBonus != null)
            if (Input.GetKeyUp(KeyCode.I))
        {
            InstantiateSkateParkBonus();
        }
    }

    /// <summary>
    /// Toggles the menu. Opening saves the current time scale and sets it to 0 when m_setTimeScale
    /// is on, and closing restores the saved value.
    /// </summary>
    public void ShowHideDebug()
    {
        if (!m_isVisible)
        {
            if (m_setTimeScale)
            {
                m_timeScale = Time.timeScale;
                Time.timeScale = 0;
            }
            m_isVisible = true;
            m_transformContainerButtons.gameObject.SetActive(true);
        }
        else
        {
            m_transformContainerButtons.gameObject.SetActive(false);
            if (m_setTimeScale) Time.timeScale = m_timeScale;
            m_isVisible = false;
        }
    }

    public void CleanGameCenterAchievements()
    {
    }

    public void ChangeStateFps()
    {
        var isActive = m_objectFPS.activeSelf;
        isActive = !isActive;
        PlayerPrefs.SetString("isShowFPS", isActive ? "1" : "0");
        m_objectFPS.SetActive(isActive);
    }

    public void SetLaneSwitchAnimation(int value)
    {
        // Sets a fixed lane-switch range on the first CharacterArmature found, e.g. value 3 gives
        // min 3 and max 4.
        var character = FindObjectOfType<CharacterArmature>();
        character.randomLaneSwitchMin = value;
        character.randomLaneSwitchMax = value + 1;
    }

    public void ChangeStateLog()
    {
        var isActive = m_objectLog.activeSelf;
        isActive = !isActive;
        PlayerPrefs.SetString("isShowLog", isActive ? "1" : "0");
        m_objectLog.SetActive(isActive);
        // Mirrors the log's visibility onto its settings panel, as Load does at startup.
        m_debugBase.transform.Find("PanelContent").Find("ContainerButtons").Find("Panel Log").gameObject.SetActive(isActive);
    }

    public void ChangeStateFilter()
    {
        // The flag flips inside LogScreen, which redraws at once. The label is then read back from
        // the new static value.
        LogScreen.ChangeStateFilter();
        UpdateTextFilter();
    }

    private void UpdateTextFilter()
    {
        // The label names the mode a press would switch to, so "Show All Logs" appears while only
        // LogScreen-tagged messages are shown.
        if (LogScreen.isShowCustom)
        {
            m_textFilter.text = "Show All Logs";
        }
        else
        {
            m_textFilter.text = "Show Only Custom (LogScreen)";
        }
    }

    public void ChangeStateCollapse()
    {
        LogScreen.ChangeStateCollapse();
        UpdateTextCollapse();
    }

    private void UpdateTextCollapse()
    {
        if (LogScreen.isCollapse)
        {
            m_textCollapse.text = "No Collapse Logs";
        }
        else
        {
            m_textCollapse.text = "Collapse Logs";
        }
    }

    public void ClearLogs()
    {
        LogScreen.clear();
    }

    public void AddCoins()
    {
        // Adds 375000 of the virtual currency and 5000 of the premium currency per press.
        BusInventory.Instance.AddCurrencyStock(CurrencyType.virtualCoin, 375000f);
        BusInventory.Instance.AddCurrencyStock(CurrencyType.premiumCoin, 5000f);
    }

    public void CompleteMissions()
    {
        StartCoroutine(WaitCloseUIMissionCoroutine());
    }

    /// <summary>
    /// Sets the level's objective counter to the level's third-star quantity, then yields each
    /// frame until the debug menu closes. With no Level in the scene it ends at once.
    /// </summary>
    IEnumerator WaitCloseUIMissionCoroutine()
    {
        var level = FindObjectOfType<Level>();
        if (level != null)
        {
            ObjectiveCounter objectiveCounter = level.gameObject.GetComponentInChildren<ObjectiveCounter>();


            string nameMissions = objectiveCounter.name;
            objectiveCounter.SetQuantity(level.thirdStarQuantity);
            while (m_isVisible)
            {
                yield return null;
            }
        }
    }

    public void Login()
    {
        SocialManager.Instance.Authenticate((success) =>
        {
            if (success)
            {
                // The "LogScreen" prefix lets these lines pass LogScreen's custom-only filter,
                // which strips the prefix when printing.
                Debug.Log("LogScreen Se logeo correctamente");
            }
            else
            {
                Debug.Log("LogScreen Error en el Logeo");
            }
        });
    }

    public void ShowAchievement()
    {
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    public void ForceMultiplayer()
    {
        // Activates every child of the main menu's ButtonsPanel, including buttons the menu would
        // otherwise keep hidden.
        var multiplayer = FindObjectOfType<GUIMainMenu>();
        if (multiplayer != null)
        {
            var panel = multiplayer.transform.Find("ButtonsPanel").transform;
            foreach (Transform child in panel)
            {
                child.gameObject.SetActive(true);
            }
        }
    }

    public void MultiplayerLogCharacter(int index)
    {
        MultiplayerGameRules rules = MultiplayerGameRules.current;

        if (rules != null && MultiplayerSessionManager.currentSession != null)
        {
            // Get player id
            string playerId = string.Empty;

            // Scans every player for the given index. If several match, the last one's id wins,
            // and with no match no logging request is sent.
            foreach (NetworkPlayerInfo player in MultiplayerSessionManager.currentSession.playerList)
            {
                if (player.playerIndex == index) playerId = player.id;
            }

            if (!string.IsNullOrEmpty(playerId))
            {
                // Send log event
                MultiplayerDebugListener listener = FindObjectOfType<MultiplayerDebugListener>();
                if (listener != null) listener.SendStartLogging(playerId);
            }
        }
    }

    public void CharacterCustomization()
    {
        SceneManager.LoadScene("AvatarTest");
    }

    public void SetStarterPackNotification(int days)
    {
        Messenger.Broadcast((uint)NotificationEvents.StarterPack, days);
    }

    public void SetDailyGiftNotification()
    {
        Messenger.Broadcast((uint)NotificationEvents.DailyGift);
    }

    public void ForcePush()
    {
        // Runs the push logic only while the current GUI id is 1.
        if (GUIManager.instance.currentGUIId == 1) 
            PushManager.Instance.PushLogic(null);
    }

    public void ForcePushIgnoreServer()
    {
        if (GUIManager.instance.currentGUIId == 1)
        {
            // Server values are switched off before PushLogic runs, so that this run uses the
            // local values.
            OfferBusManager.Instance.DebugIgnoreServerValues();
            PushManager.Instance.DebugIgnorePushServer();
            PushManager.Instance.PushLogic(null);
        }
    }

    public void FacebookLogin()
    {
        Singleton<Facebook.FacebookManagerBase<BusUserData>>.Instance.Login((success) =>
        {
           
        });

        // Toggles the menu after the request, which closes it and restores the time scale when
        // pressed from the open menu.
        ShowHideDebug();
    }

    public void FacebookLogout()
    {
        Singleton<Facebook.FacebookManagerBase<BusUserData>>.Instance.Logout();

        ShowHideDebug();
    }

    public void FacebookSetScore()
    {
        Singleton<Facebook.FacebookManagerBase<BusUserData>>.Instance.SaveLocalData(null);

        ShowHideDebug();
    }

    public void UnlockLevels()
    {
        const string name1 = "LevelData_A{0}_Unlocked";
        const string name2 = "LevelData_A{0}_Progress";

        const string name3 = "BusStationData_BS{0}_Unlocked";
        const string name4 = "BusStationData_BS{0}_Activated";

        // The unlock counts come from the number of assets under the City1 resource folders, so
        // adding assets there widens the range.
        int levels = Resources.LoadAll<Level>("Levels/City1").Length;
        int busStations = Resources.LoadAll<BusStation>("BusStations/City1").Length;

        Debug.LogFormat("Levels {0} Bus Stations {1}", levels, busStations);

        // Unlock Levels from city 1
        for (int i = 1; i <= levels; i++)
        {
            // Indexes are padded to three digits, e.g. i = 7 gives "LevelData_A007_Unlocked". Only
            // the unlocked key is written for levels.
            string n1 = string.Format(name1, i.ToString("000"));
            string n2 = string.Format(name2, i.ToString("000"));

            FilePlayerPrefs.SetInt(n1, 1);
        }

        // Unlock Bus Stations from city 1
        for (int i = 1; i <= busStations; i++)
        {
            string n3 = string.Format(name3, i.ToString("000"));
            string n4 = string.Format(name4, i.ToString("000"));

            // Each bus station gets both its unlocked and activated flags set to 1.
            FilePlayerPrefs.SetInt(n3, 1);
            FilePlayerPrefs.SetInt(n4, 1);
        }
    }

    public void ShowPlayerPlayerPrefsPanel()
    {
        // The PlayerPrefs panel replaces the whole debug overlay while shown, and
        // HidePlayerPlayerPrefsPanel swaps them back.
        m_debugBase.SetActive(false);
        m_playerPrefsPanel.SetActive(true);
    }

    public void HidePlayerPlayerPrefsPanel()
    {
        m_debugBase.SetActive(true);
        m_playerPrefsPanel.SetActive(false);
    }

    public void PlayMultiplayerOffline()
    {
        GUIMultiplayerHome multiplayerHome = FindObjectOfType<GUIMultiplayerHome>();
        if (multiplayerHome != null)
        {
            multiplayerHome.SetMultiplayerOffline(true);
        }
    }

    public void ForceCrash()
    {

        Fabric.Crashlytics.Crashlytics.Crash();
    }

    public void ForceThrowException()
    {
        Fabric.Crashlytics.Crashlytics.ThrowNonFatal();
    }

    public void InstantiateSkateParkBonus()
    {
        InstantiateGO(m_SkaterParkBonus, 6f);
    }

    public void InstantiatePowerUp()
    {
        InstantiateGO(m_PowerUpObj, 1f);
    }

    /// <summary>
    /// Spawns a copy of the prefab ahead of the offline run's character, e.g. a character at
    /// (0,0,10) facing +z with distance 6 gives (0,0,16), with no rotation. Nothing happens without
    /// a prefab or an active OfflineGameRules.
    /// </summary>
    public void InstantiateGO(GameObject gameObject, float distance)
    {
        if (gameObject == null)
            return;

        if (OfflineGameRules.current == null)
            return;

        Instantiate(gameObject, OfflineGameRules.current.character.transform.position + OfflineGameRules.current.character.transform.forward * distance, Quaternion.identity);
    }

    public void ChangeLanguageButtonOnClick()
    {
        Language.SystemLanguage[] systemLanguages = LanguageSettings.GetLanguagesSupported();
        Language.SystemLanguage currentLanguage = LanguageSettings.currentLanguage;

        //get the index of our current language
        int index = 0;
        // If the current language is not in the supported list, the loop ends with index equal to
        // the length, and the wrap below then picks the first language.
        for (index = 0; index < systemLanguages.Length; index++)
        {
            if (currentLanguage == systemLanguages[index])
                break;
        }

        //get the index of our new language - to make it easy, lets just cycle our languages
        index = (index + 1) >= systemLanguages.Length ? 0 : index + 1;

        LanguageSettings.SetLanguage(systemLanguages[index]);

        m_LanguageButtonText.text = "LangChan " + LanguageSettings.currentLanguage;
    }
}
