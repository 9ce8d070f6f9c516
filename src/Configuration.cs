using UnityEngine;
using System;
using System.Collections.Generic;
using AlbeTix;

/// <summary>
/// Represents the current settings of the game
/// This class has to stay static so that the entire game can access its properties
/// In this way the game state can persist inside a scene, between scene loads, or between launches
/// </summary>
public static class Configuration
{
    //constantes
    const int DEFAULT_NUMBER_COINS = 250;
    /// <summary>
    /// Kept apart from the remote value; LoadValues falls back to it when the remote key is absent.
    /// </summary>
    const int DEFAULT_NUMBER_COINS_TO_REVIVE = 1;

    /// <summary>
    /// Not in the save list's later position only by order; it is saved like the other entries
    /// through m_entriesToSave.
    /// </summary>
    static PlayerPrefsEntry m_SessionCount = new PlayerPrefsEntry("SessionCounter", 0);
    /// <summary>
    /// Counts the various times the player has launched the game
    /// </summary>
    public static int sessionCounter
    {
        // A null stored value reads as zero, so a fresh install reports no sessions instead of
        // failing the cast.
        get { return null == m_SessionCount.Value ? 0 : (int)m_SessionCount.Value; }
        set { m_SessionCount.Value = value; }
    }
    
    static int m_playCountSession = 0;
    public static int playCountSession
    {
        // Plays counted since LoadValues ran, because m_playCountSession holds playCount as it was
        // at load; before any load it equals the whole count.
        get { return playCount - m_playCountSession; }
    }
    
    /// <summary>
    /// Counts the various times the player has started a level, 
    /// regardless of it has been a user-initiated action, or automatic from the completion of the previous lavel
    /// </summary>
    static PlayerPrefsEntry m_playCount = new PlayerPrefsEntry("PlayCount", 0);
    /// <summary>
    /// Counts the various times the player has started a level, 
    /// regardless of it has been a user-initiated action, or automatic from the completion of the previous lavel
    /// </summary>
    public static int playCount
    {
        get
        {
            return null == m_playCount.Value ? 0 : (int)m_playCount.Value;
        }
        set
        {
            // The stored value changes first so listeners reading playCount during the broadcast
            // already see the new count.
            m_playCount.Value = value;
            Messenger.Broadcast<int>(BusEvent.ConfigurationEvents.PlayCountUpdated,value);
        }
    }

    static PlayerPrefsEntry m_playEndlessCount = new PlayerPrefsEntry("PlayEndlessCount", 0);
    public static int playEndlessCount
    {
        get { return null == m_playEndlessCount.Value ? 0 : (int)m_playEndlessCount.Value; }
        set { m_playEndlessCount.Value = value; }
    }

    static PlayerPrefsEntry m_playLevelCount = new PlayerPrefsEntry("PlayLevelCount", 0);
    public static int playLevelCount
    {
        get { return null == m_playLevelCount.Value ? 0 : (int)m_playLevelCount.Value; }
        set { m_playLevelCount.Value = value; }
    }

    static PlayerPrefsEntry m_playMultiplayerCount = new PlayerPrefsEntry("PlayMultiplayerCount", 0);
    public static int playMultiplayerCount
    {
        get { return null == m_playMultiplayerCount.Value ? 0 : (int)m_playMultiplayerCount.Value; }
        set { m_playMultiplayerCount.Value = value; }
    }

    /// <summary>
    /// Keeps track of the last selected  <c>GameMode</c>, to help setting features.
    /// </summary>
    static PlayerPrefsEntry m_currentGameMode = new PlayerPrefsEntry("CurrentGameMode", 0);
    /// <summary>
    /// Keeps track of the last selected  <c>GameMode</c>, to help setting features.
    /// </summary>
    public static GameMode currentGameMode
    {
        // Reading the game mode forces a load the first time, so callers need not call LoadValues
        // themselves.
        get { if (!m_loaded) LoadValues(); return (GameMode)m_currentGameMode.Value; }
        set { m_currentGameMode.Value = (int)value; Messenger.Broadcast<GameMode>(BusEvent.ConfigurationEvents.GameModeChanged, value); }
    }

    /// <summary>
    /// Used as an internal id for comparing with the current loaded level, and for storing in saved levels
    /// </summary>
    static PlayerPrefsEntry m_lastSelectedMissionLevel = new PlayerPrefsEntry("LastSelectedLevel", string.Empty); 
    /// <summary>
    /// Used as an internal id for comparing with the current loaded level, and for storing in saved levels
    /// </summary>
    public static string lastSelectedMissionLevelId
    {
        // Unlike the other string getters this one does not trigger LoadValues, so before a load
        // it returns the entry's current in-memory value.
        get { return (string)m_lastSelectedMissionLevel.Value; }
        set { m_lastSelectedMissionLevel.Value = value; Messenger.Broadcast<string>(BusEvent.ConfigurationEvents.CurrentMissionUpdated, value); }
    }

    /// <summary>
    /// Remembers the last tutorial UILevel we have unlocked while playing normal basic mode
    /// </summary>
    static PlayerPrefsEntry m_lastCompletedBasicTutorialPhase = new PlayerPrefsEntry("LastCompletedTutorialPhase", 0);
    /// <summary>
    /// Remembers the last tutorial UILevel we have unlocked while playing normal basic mode
    /// </summary>
    public static TutorialPhase lastCompletedBasicTutorialPhase
    {
        get { if (!m_loaded) LoadValues(); return (TutorialPhase)m_lastCompletedBasicTutorialPhase.Value; }
        // Stored as the enum itself; the getter casts it back, so the entry must hold a value
        // castable to TutorialPhase.
        set { m_lastCompletedBasicTutorialPhase.Value = value; }
    }

    /// <summary>
    /// Remembers the last tutorial UILevel we have unlocked while playing normal skateboard mode
    /// </summary>
    static PlayerPrefsEntry m_LastCompletedSkateParkTutorialPhase = new PlayerPrefsEntry("LastCompletedSkateParkTutorialPhase", -1);
    /// <summary>
    /// Remembers the last tutorial UILevel we have unlocked while playing normal skateboard mode
    /// </summary>
    public static SkateParkTutorialPhase lastCompletedSkateParkTutorialPhase
    {
        get { if (!m_loaded) LoadValues(); return (SkateParkTutorialPhase)m_LastCompletedSkateParkTutorialPhase.Value; }
        set { m_LastCompletedSkateParkTutorialPhase.Value = value; }
    }
    
    /// <summary>
    /// Nickname user has chosen for displaying in game and for storing in the current database
    /// </summary>
    static PlayerPrefsEntry m_nicknameUser = new PlayerPrefsEntry("nickname", string.Empty);
    /// <summary>
    /// Nickname user has chosen for displaying in game and for storing in the current database
    /// </summary>
    public static string nicknameUser
    {
        get { if (!m_loaded) LoadValues(); return (string)m_nicknameUser.Value; }
        set { m_nicknameUser.Value = value; }
    }
    /// <summary>
    /// The date/time the user first opened the application
    /// </summary>
    static PlayerPrefsEntry m_installationDate = new PlayerPrefsEntry("instalationDate", Convert.ToString(System.DateTime.Now.Ticks));
    /// <summary>
    /// The date/time the user first opened the application
    /// </summary>
    public static DateTime installationDate
    {
        // The stored value must be a tick count string; anything else makes Int64.Parse throw.
        get { if (!m_loaded) LoadValues(); return new DateTime(Int64.Parse((string)m_installationDate.Value)); }
    }

    static PlayerPrefsEntry m_missionsLoseCount = new PlayerPrefsEntry("MissionsLoseCount", 0);

    public static int missionsLoseCount
    {
        get { return null == m_missionsLoseCount.Value ? 0 : (int)m_missionsLoseCount.Value; }
        set { m_missionsLoseCount.Value = value; }
    }

    static PlayerPrefsEntry m_missionsWinCount = new PlayerPrefsEntry("MissionsWinCount", 0);
    public static int missionsWinCount
    {
        get { return null == m_missionsWinCount.Value ? 0 : (int)m_missionsWinCount.Value; }
        set { m_missionsWinCount.Value = value; }
    }

    static PlayerPrefsEntry m_endlessSecondsCount = new PlayerPrefsEntry("EndlessSecondsCount", 0);
    public static int endlessSecondsCount
    {
        get { return null == m_endlessSecondsCount.Value ? 0 : (int)m_endlessSecondsCount.Value; }
        set { m_endlessSecondsCount.Value = value; }
    }

    /// <summary>
    /// Keeps track of the numbers of coins collected in endless mode
    /// </summary>
    static PlayerPrefsEntry m_numberPickupCollected = new PlayerPrefsEntry("numberPickupCollected", 1);
    /// <summary>
    /// Keeps track of the numbers of coins collected in endless mode
    /// </summary>
    public static int numberPickupCollected
    {
        get { return null == m_numberPickupCollected.Value ? 0 : (int)m_numberPickupCollected.Value; }
        set { m_numberPickupCollected.Value = value; }
    }

    static PlayerPrefsEntry m_multiplayerEndCount = new PlayerPrefsEntry("multiplayerEndCount", 0);
    public static int multiplayerEndCount
    {
        get { return null == m_multiplayerEndCount.Value ? 0 : (int)m_multiplayerEndCount.Value; }
        set { m_multiplayerEndCount.Value = value; }
    }
    /// <summary>
    /// Keeps track of the total number of events the have started
    /// </summary>
    static PlayerPrefsEntry m_multiplayerStartedCount = new PlayerPrefsEntry("multiplayerStartedCount", 0);
    /// <summary>
    /// Keeps track of the total number of events the have started
    /// </summary>
    public static int multiplayerStartedCount
    {
        get { return null == m_multiplayerStartedCount.Value ? 0 : (int)m_multiplayerStartedCount.Value; }
        set { m_multiplayerStartedCount.Value = value; }
    }

    static int m_numberCoins = DEFAULT_NUMBER_COINS;
    public static int numberCoins {
        get {
            return m_numberCoins;
        }
    }

    static int m_numberCoinsToRevive = DEFAULT_NUMBER_COINS_TO_REVIVE;
    public static int numberCoinsToRevive {
        get {
            return m_numberCoinsToRevive;
        }
    }

    /// <summary>
    /// Only entries listed here are loaded and saved; a new PlayerPrefsEntry left out of this list
    /// never persists.
    /// </summary>
    static List<PlayerPrefsEntry> m_entriesToSave = new List<PlayerPrefsEntry>
    {
        m_currentGameMode,
        m_lastSelectedMissionLevel,
        m_lastCompletedBasicTutorialPhase,
        m_LastCompletedSkateParkTutorialPhase,
        m_playCount,
        m_playEndlessCount,
        m_playLevelCount,
        m_playMultiplayerCount,
        m_nicknameUser,
        m_installationDate,
        m_missionsLoseCount,
        m_missionsWinCount,
        m_endlessSecondsCount,
        m_numberPickupCollected,
        m_multiplayerEndCount,
        m_multiplayerStartedCount,
        m_SessionCount
    };

    /// <summary>
    /// Loads the entire settings
    /// </summary>
    public static void LoadValues()
    {
        foreach(PlayerPrefsEntry e in m_entriesToSave)
        {
            e.RetrieveValue();
        }
      
        // Taken after the entries are retrieved, so playCountSession starts at zero for this
        // launch.
        m_playCountSession = Configuration.playCount;

        // Remote values fall back to the current field, so a missing key keeps the default or the
        // previously fetched number.
        m_numberCoins = BxRemoteConfig.instance.GetIntProperty("rewarded_ad_coins", m_numberCoins);
        m_numberCoinsToRevive = BxRemoteConfig.instance.GetIntProperty("revive_premuimcoin_price", m_numberCoinsToRevive);
       
        // Set last, so a getter reached during loading would trigger another load rather than read
        // half-loaded values.
        m_loaded = true;
    }
    static bool m_loaded = false;

    /// <summary>
    /// Saves the entire settings
    /// </summary>
    public static void SaveValues()
    {
       
        bool shouldSave = false;

        foreach(PlayerPrefsEntry e in m_entriesToSave)
        {
            // SaveChanges runs for every entry even once shouldSave is true, because the call is
            // placed before the ||.
            shouldSave = e.SaveChanges() || shouldSave;
        }

        // The file write happens only when at least one entry reported a change.
        if (shouldSave)
        {
            //Keep it here at the end so that FilePlayerPrefs syncs to file the new game config
            FilePlayerPrefs.Save();
        }
    }

    //CONFIGURATIONS FOR TUTORIAL SKIP FUNCTIONALITY
    static GameMode m_tutorialGameMode;
    /// <summary>
    /// Held in memory only; it is not in the save list, so it resets to the default on each launch.
    /// </summary>
    public static GameMode tutorialGameMode
    {
        get { return m_tutorialGameMode; }
        set { m_tutorialGameMode = value; }
    }
}
