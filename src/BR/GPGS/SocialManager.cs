/*
 * Connects the game to Google Play Games for sign-in, achievements, leaderboards and a single
 * cloud save slot, and reports outcomes to the rest of the game through Messenger broadcasts.
 * Awake configures and activates the platform once, then flags and announces initialization. Two
 * FilePlayerPrefs flags survive between runs, so FirstAuthenticate only signs in without being
 * asked on the first run or when the last attempt succeeded. Saving gathers local FilePlayerPrefs
 * values and inventory into a key/value dictionary, serializes it with DictionaryBinary and
 * commits it to the slot. Loading reverses this: it reads the bytes, deserializes them, wipes
 * FilePlayerPrefs and writes each known key back before flushing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace BR.GPGS
{
    public class SocialManager: Singleton<SocialManager>
    {
        /// <summary>
        /// FilePlayerPrefs key for the first-run flag; it reads as true while the key is absent, so
        /// the very first FirstAuthenticate call always attempts sign-in.
        /// </summary>
        const string m_firstLoginId = "gpgs_first_login";
        /// <summary>
        /// FilePlayerPrefs key holding the outcome of the most recent Authenticate; Signout sets it
        /// to false.
        /// </summary>
        const string m_playerIsLogged = "gpgs_player_is_logged";

        /// <summary>
        /// Read only inside InitializeGooglePlayServices, where it adds saved-game support to the
        /// client configuration; changing it after Awake has no effect on the running platform.
        /// </summary>
        [SerializeField]
        private bool m_cloud;
        /// <summary>
        /// Copied into PlayGamesPlatform.DebugLogEnabled during initialization.
        /// </summary>
        [SerializeField]
        private bool m_debug;
        /// <summary>
        /// Name of the one cloud slot that every open, read and commit in this class targets;
        /// changing it makes saves and loads use a different slot.
        /// </summary>
        [SerializeField]
        string m_saveName = "Bus_Rush_Save_State";
        /// <summary>
        /// Optional cover art; when assigned, it is PNG-encoded and attached to the metadata of
        /// every commit.
        /// </summary>
        [SerializeField]
        private Texture2D savedImage;

        /// <summary>
        /// Set to true in Awake only after the platform has been configured and activated.
        /// </summary>
        public bool m_isInitialized;
        public bool isInitialized => m_isInitialized;

        /// <summary>
        /// Initialization runs before the flag is set and the event is broadcast, so listeners
        /// reacting to the initialize event find an active platform they can authenticate against.
        /// </summary>
        private void Awake()
        {
            InitializeGooglePlayServices();
            m_isInitialized = true;

            Messenger.Broadcast((uint)BusEvent.SocialEvents.initialize);
        }

        /// <summary>
        /// The configuration must be built and passed to InitializeInstance before Activate;
        /// Activate makes PlayGamesPlatform the active Social platform, which the cast of
        /// Social.Active in LoadFromAndroidCloud relies on.
        /// </summary>
        public void InitializeGooglePlayServices()
        {
            PlayGamesClientConfiguration.Builder configBuilder = new PlayGamesClientConfiguration.Builder();
            if (m_cloud) configBuilder.EnableSavedGames();

            PlayGamesPlatform.InitializeInstance(configBuilder.Build());
            PlayGamesPlatform.DebugLogEnabled = m_debug;
            
            PlayGamesPlatform.Activate();
        }

        /// <summary>
        /// The outcome is stored before the callback runs, so the next FirstAuthenticate sees the
        /// latest result even if the callback throws; the logged event fires only on success, while
        /// the callback gets both outcomes.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                FilePlayerPrefs.SetBool(m_playerIsLogged, success);
                if (success) Messenger.Broadcast((uint)BusEvent.SocialEvents.logged);
                callback(success);
            });
        }

        /// <summary>
        /// Decides whether to sign in without user action. On first run it clears the first-login
        /// flag and authenticates. Otherwise it authenticates only when the previous attempt
        /// succeeded. For example, after Signout both flags are false, so the callback receives
        /// false immediately and no sign-in prompt is shown. A failed first attempt also stores
        /// false, which stops later automatic attempts.
        /// </summary>
        public void FirstAuthenticate(Action<bool> callback)
        {
            bool firstLogin = FilePlayerPrefs.GetBool(m_firstLoginId, true);
            if (firstLogin) FilePlayerPrefs.SetBool(m_firstLoginId, false);

            if (firstLogin || FilePlayerPrefs.GetBool(m_playerIsLogged, false))
            {
                Authenticate((bool success) =>
                {
                    callback(success);
                });
            }
            else callback(false);
        }

        /// <summary>
        /// The stored flag is cleared before the platform sign-out, so the next FirstAuthenticate
        /// reports false without prompting.
        /// </summary>
        public void Signout()
        {
            FilePlayerPrefs.SetBool(m_playerIsLogged, false);
            PlayGamesPlatform.Instance.SignOut();
            Messenger.Broadcast((uint)BusEvent.SocialEvents.signout);
        }

        /// <summary>
        /// Returns an empty string when nobody is signed in, so callers never read the name of an
        /// unauthenticated user.
        /// </summary>
        public string localUserName
        {
            get
            {
                if (Social.localUser.authenticated) return Social.localUser.userName;
                else return string.Empty;
            }
        }

        public bool authenticated
        {
            get
            {
                return Social.localUser.authenticated;
            }
        }

        /// <summary>
        /// Passes the progress value to the generic Social API unchanged.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Social.ReportProgress(achievementID, progress, callback);
        }

        /// <summary>
        /// Increments by steps through the Play Games instance directly rather than through the
        /// Social API; totalSteps plays no part in the call.
        /// </summary>
        public void IncrementAchievement(string achievementID, int steps, int totalSteps, Action<bool> callback)
        {
            PlayGamesPlatform.Instance.IncrementAchievement(achievementID, steps, callback);
        }

        /// <summary>
        /// Logs the score and board before reporting them, then hands the callback to
        /// Social.ReportScore.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.LogFormat("Social.ReportScore ({0}, {1}, callback)", score, board);
            Social.ReportScore(score, board, callback);
        }

        /// <summary>
        /// When not signed in, it signs in first and opens the UI only if that succeeds; a failed
        /// sign-in shows nothing and also records false in the logged flag through Authenticate.
        /// </summary>
        public void ShowAchievementsUI()
        {
            if (authenticated) Social.ShowAchievementsUI();
            else Authenticate((bool success) => { if (success) Social.ShowAchievementsUI(); });
        }

        /// <summary>
        /// Follows the same sign-in-then-show pattern as ShowAchievementsUI, passing the board id
        /// through to the Play Games leaderboard UI.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            if (authenticated) PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
            else Authenticate((bool success) => { if (success) PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId); });
        }

        // SAVE CLOUD

        public void OpenSaveState(Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // When no user is signed in, the method returns without invoking the callback, so a
            // caller waiting on it hears nothing back.
            if(Social.localUser.authenticated)
            {
                ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
                // Reads from cache or network; if the slot has conflicting versions, the one with
                // the longest playtime is kept.
                savedGameClient.OpenWithAutomaticConflictResolution(m_saveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, callback);
            }
        }

        /// <summary>
        /// Shows at most 5 saves with deletion allowed and creation disabled, under a localized
        /// title. Only the status reaches the caller; the selected game's metadata is discarded.
        /// </summary>
        public void ShowSelectSavedGameUI(Action<SelectUIStatus> callback)
        {
            uint maxNumToDisplay = 5;
            bool allowCreateNew = false;
            bool allowDelete = true;

            PlayGamesPlatform.Instance.SavedGame.ShowSelectSavedGameUI(Language.LanguageSettings.GetString("guiconfig_selectsavedgame_lbl"),
                maxNumToDisplay,
                allowCreateNew,
                allowDelete,
                (SelectUIStatus status, ISavedGameMetadata game) =>
                {
                    // A null callback is accepted and simply skipped.
                    if (callback != null) callback(status);
                }); 
        }

        /// <summary>
        /// Thin public entry points that forward to the Android-specific implementations below.
        /// </summary>
        public void LoadFromCloud()
        {
            LoadFromAndroidCloud();
        }

        public void SaveOnCloud()
        {
            SaveOnAndroidCloud();
        }

        public void GetLastDataSaved(Action<string> callback)
        {
            GetLastDataSavedInAndroid(callback);
        }

        /// <summary>
        /// Goes through OpenSaveState, so it needs a signed-in user. The callback fires only on
        /// success, with the modification time formatted as day-month-year with two-digit day and
        /// month.
        /// </summary>
        private void GetLastDataSavedInAndroid(Action<string> callback)
        {
            OpenSaveState((status, game) =>
            {
                if(status == SavedGameRequestStatus.Success)
                {
                    callback(game.LastModifiedTimestamp.ToString("dd-MM-yyyy"));
                }
            });
        }
        
        /// <summary>
        /// Unlike OpenSaveState, this method does no sign-in check. It reaches the saved-game
        /// client through Social.Active cast to PlayGamesPlatform, which holds only after Activate
        /// has run.
        /// </summary>
        private void LoadFromAndroidCloud()
        {
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(m_saveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameDataRead);
        }

        /// <summary>
        /// Binary data is read only when the open succeeded; on failure nothing is broadcast, so
        /// LoadFromCloud listeners receive no event.
        /// </summary>
        private void OnSavedGameDataRead(SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if (status == SavedGameRequestStatus.Success) { // Handle reading or writing of saved game data
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);  
            }
        }

        /// <summary>
        /// Broadcasts true only when both the read succeeded and SetDataFromBytes accepted the
        /// data; any other case broadcasts false.
        /// </summary>
        private void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
        {
            if(status == SavedGameRequestStatus.Success && SetDataFromBytes(data))
            {
                Messenger.Broadcast((uint)BusEvent.CloudEvents.LoadFromCloud, true);
                Debug.Log("### Data Loaded Success ###");
            }
            else
            {
                Messenger.Broadcast((uint)BusEvent.CloudEvents.LoadFromCloud, false);
                Debug.Log("### Error Load Data ###");
            }
        }

        /// <summary>
        /// Rejects null or empty data and any data that fails to deserialize before FilePlayerPrefs
        /// is touched, so local progress is wiped only once a dictionary has been parsed.
        /// </summary>
        private bool SetDataFromBytes(byte[] data)
        {
            if (data == null || data.Length <= 0)
                return false;

            IDictionary<string, object> dictionary = new Dictionary<string, object>();
            try
            {
                // Fills the dictionary passed by reference; any exception here is caught and
                // turned into a false result.
                DictionaryBinary.Deserialize<string, object>(ref dictionary, data);
            }
            catch (Exception)
            {
                Debug.Log("Error durante el casteo de datos - ERROR ERROR ERROR");
                Debug.Log("volver para atras del tutorialPhase");
                return false;
            }

            return SaveData(dictionary);
        }

        /// <summary>
        /// Replaces all local progress with the cloud copy. DeleteAll runs first, so a key missing
        /// from the cloud dictionary is also missing locally afterwards. Numeric values go through
        /// Convert so any boxed numeric or enum can be read, while string values are cast directly.
        /// Only the tutorial-phase conversion is guarded; other conversion exceptions propagate out
        /// of this method after DeleteAll has run.
        /// </summary>
        private bool SaveData(IDictionary<string, object> dictionary)
        {
            FilePlayerPrefs.DeleteAll();

            // The store entry is expected as a Base64 string and is decoded to bytes before the
            // inventory deserializes it.
            if (dictionary.ContainsKey("store"))
                BR.Store.BusInventory.Instance.Deserialize(Convert.FromBase64String((string)dictionary["store"]));

            if (dictionary.ContainsKey("characterSelected"))
                BR.Store.BusInventory.Instance.selectedCharacter = (CharacterType)Convert.ToInt32(dictionary["characterSelected"]);

            if (dictionary.ContainsKey("boardSelected"))
                BR.Store.BusInventory.Instance.selectedBoard = (BoardType)Convert.ToInt32(dictionary["boardSelected"]);

            // Persists the restored inventory and selections through the inventory's own Save
            // before the remaining keys are written.
            BR.Store.BusInventory.Instance.Save();

            // Customization
            string charString = CharacterType.Darryl.ToString() + "Customization";
            // Customization keys are the character enum name plus "Customization", for example
            // DarrylCustomization; only these four characters are restored.
            if (dictionary.ContainsKey(charString))
                FilePlayerPrefs.SetString(charString, (string)dictionary[charString]);

            charString = CharacterType.Katie.ToString() + "Customization";
            if (dictionary.ContainsKey(charString))
                FilePlayerPrefs.SetString(charString, (string)dictionary[charString]);

            charString = CharacterType.Roy.ToString() + "Customization";
            if (dictionary.ContainsKey(charString))
                FilePlayerPrefs.SetString(charString, (string)dictionary[charString]);

            charString = CharacterType.Zoey.ToString() + "Customization";
            if (dictionary.ContainsKey(charString))
                FilePlayerPrefs.SetString(charString, (string)dictionary[charString]);

            //PRIZES
            if (dictionary.ContainsKey("prizes_saving_daily_gift"))
                FilePlayerPrefs.SetString("prizes_saving_daily_gift", (string)dictionary["prizes_saving_daily_gift"]);

            if (dictionary.ContainsKey("current_day_daily_gift"))
                FilePlayerPrefs.SetInt("current_day_daily_gift", Convert.ToInt32(dictionary["current_day_daily_gift"]));

            if (dictionary.ContainsKey("next_daily_gift_datetime"))
                FilePlayerPrefs.SetString("next_daily_gift_datetime", (string)dictionary["next_daily_gift_datetime"]);

            // PlayCount is applied twice: once to the live Configuration value and once to
            // FilePlayerPrefs.
            if (dictionary.ContainsKey("PlayCount"))
                Configuration.playCount = Convert.ToInt32(dictionary["PlayCount"]);
            if (dictionary.ContainsKey("PlayCount"))
                FilePlayerPrefs.SetInt("PlayCount", Convert.ToInt32(dictionary["PlayCount"]));

            if (dictionary.ContainsKey("nickname"))
                FilePlayerPrefs.SetString("nickname", (string)dictionary["nickname"]);
            
            if (dictionary.ContainsKey("MissionsLoseCount"))
                FilePlayerPrefs.SetInt("MissionsLoseCount", Convert.ToInt32(dictionary["MissionsLoseCount"]));
            
            if (dictionary.ContainsKey("MissionsWinCount"))
                FilePlayerPrefs.SetInt("MissionsWinCount", Convert.ToInt32(dictionary["MissionsWinCount"]));

            if (dictionary.ContainsKey("LastSelectedLevel"))
                FilePlayerPrefs.SetString("LastSelectedLevel", (string)dictionary["LastSelectedLevel"]);

            // If the stored phase cannot be converted, the catch falls back to MovementTutorial,
            // but only when the key exists.
            try
            {
                if (dictionary.ContainsKey("LastCompletedTutorialPhase"))
                    Configuration.lastCompletedBasicTutorialPhase = (TutorialPhase)Convert.ToInt32(dictionary["LastCompletedTutorialPhase"]);
            }
            catch (Exception)
            {
                Debug.Log("Error TutorialPhase try phase");
                if (dictionary.ContainsKey("LastCompletedTutorialPhase"))
                {
                    Debug.Log("Has LastCompletedTutorialPhase");
                    Configuration.lastCompletedBasicTutorialPhase = TutorialPhase.MovementTutorial;
                }
                Debug.Log("ChangeToComplete");
            }

            if (dictionary.ContainsKey("HighScore"))
                FilePlayerPrefs.SetFloat("HighScore", Convert.ToSingle(dictionary["HighScore"]));

            if (dictionary.ContainsKey("GUILevelUnlock"))
                FilePlayerPrefs.SetString("GUILevelUnlock", (string)dictionary["GUILevelUnlock"]);

            if (dictionary.ContainsKey("EquippedConsumable0"))
                FilePlayerPrefs.SetInt("EquippedConsumable0", Convert.ToInt32(dictionary["EquippedConsumable0"]));

            if (dictionary.ContainsKey("EquippedConsumable1"))
                FilePlayerPrefs.SetInt("EquippedConsumable1", Convert.ToInt32(dictionary["EquippedConsumable1"]));

            if (dictionary.ContainsKey("EquippedConsumable2"))
                FilePlayerPrefs.SetInt("EquippedConsumable2", Convert.ToInt32(dictionary["EquippedConsumable2"]));
            
            if (dictionary.ContainsKey("EndlessSecondsCount"))
                FilePlayerPrefs.SetInt("EndlessSecondsCount", Convert.ToInt32(dictionary["EndlessSecondsCount"]));

            // Save Level Data

            string levelDataProgress = "LevelData_{0}{1}_Progress";
            // Indices start at 1 and are padded to three digits, giving LevelData_A001_Progress,
            // LevelData_A002_Progress and so on. The loop stops at the first missing index, so
            // entries after a gap are not restored. The three bus-station loops below use the same
            // scheme with prefix BS.
            int iTour = 1;

            while (dictionary.ContainsKey(string.Format(levelDataProgress, "A", iTour.ToString("000"))))
            {
                string key = string.Format(levelDataProgress, "A", iTour.ToString("000"));
                FilePlayerPrefs.SetFloat(key, Convert.ToSingle(dictionary[key]));
                iTour++;
            }

            // Restores the unlocked flags for levels using the same A-prefixed, stop-at-first-gap
            // numbering.
            string levelDataUnlocked = "LevelData_{0}{1}_Unlocked";
            iTour = 1;

            while (dictionary.ContainsKey(string.Format(levelDataUnlocked, "A", iTour.ToString("000"))))
            {
                string key = string.Format(levelDataUnlocked, "A", iTour.ToString("000"));
                FilePlayerPrefs.SetInt(key, Convert.ToInt32(dictionary[key]));
                iTour++;
            }

            // SAVE BUS STATION DATA

            // CLAIMED

            string busStationPrize_Claimed = "BusStationData_{0}{1}_Claimed";
            // Restores the claimed flags per bus station as BusStationData_BS001_Claimed onward.
            iTour = 1;

            while (dictionary.ContainsKey(string.Format(busStationPrize_Claimed, "BS", iTour.ToString("000"))))
            {
                string key = string.Format(busStationPrize_Claimed, "BS", iTour.ToString("000"));
                FilePlayerPrefs.SetInt(key, Convert.ToInt32(dictionary[key]));
                iTour++;
            }

            // PRIZE INDEX

            string busStationPrize_PrizeIndex = "BusStationData_{0}{1}_PrizeIndex";
            // Restores the prize index per bus station with the same BS numbering.
            iTour = 1;

            while (dictionary.ContainsKey(string.Format(busStationPrize_PrizeIndex, "BS", iTour.ToString("000"))))
            {
                string key = string.Format(busStationPrize_PrizeIndex, "BS", iTour.ToString("000"));
                FilePlayerPrefs.SetInt(key, Convert.ToInt32(dictionary[key]));
                iTour++;
            }

            // UNLOCKED

            string busStationPrize_Unlocked = "BusStationData_{0}{1}_Unlocked";
            // Restores the unlocked flag per bus station with the same BS numbering.
            iTour = 1;

            while (dictionary.ContainsKey(string.Format(busStationPrize_Unlocked, "BS", iTour.ToString("000"))))
            {
                string key = string.Format(busStationPrize_Unlocked, "BS", iTour.ToString("000"));
                FilePlayerPrefs.SetInt(key, Convert.ToInt32(dictionary[key]));
                iTour++;
            }

            if (dictionary.ContainsKey("GUIbusStation_TicketSelected"))
                FilePlayerPrefs.SetString("GUIbusStation_TicketSelected", (string)dictionary["GUIbusStation_TicketSelected"]);

            if (dictionary.ContainsKey("rateApp"))
                FilePlayerPrefs.SetInt("rateApp", Convert.ToInt32(dictionary["rateApp"]));

            if (dictionary.ContainsKey("LastLevelComplete"))
                FilePlayerPrefs.SetInt("LastLevelComplete", Convert.ToInt32(dictionary["LastLevelComplete"]));

            if (dictionary.ContainsKey("FacebookLogin"))
                FilePlayerPrefs.SetInt("FacebookLogin", Convert.ToInt32(dictionary["FacebookLogin"]));

            if (dictionary.ContainsKey("MultiplayerUnlockPopupShowed"))
                FilePlayerPrefs.SetInt("MultiplayerUnlockPopupShowed", Convert.ToInt32(dictionary["MultiplayerUnlockPopupShowed"]));

            if (dictionary.ContainsKey("MultiplayerFirstIngameEntry"))
                FilePlayerPrefs.SetInt("MultiplayerFirstIngameEntry", Convert.ToInt32(dictionary["MultiplayerFirstIngameEntry"]));

            if (dictionary.ContainsKey("LevelsEndlessUnlocked"))
                FilePlayerPrefs.SetInt("LevelsEndlessUnlocked", Convert.ToInt32(dictionary["LevelsEndlessUnlocked"]));

            // The raw phase number is also written to FilePlayerPrefs; this conversion sits
            // outside the guarded block above.
            if (dictionary.ContainsKey("LastCompletedTutorialPhase"))
                FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", Convert.ToInt32(dictionary["LastCompletedTutorialPhase"]));

            if (dictionary.ContainsKey("minigame_snake_tutorial_completed"))
                FilePlayerPrefs.SetInt("minigame_snake_tutorial_completed", Convert.ToInt32(dictionary["minigame_snake_tutorial_completed"]));
            
            // Flushes every change made since DeleteAll in one step; true tells SavedGameLoaded to
            // broadcast success.
            FilePlayerPrefs.Save();
            return true;
        }

        /// <summary>
        /// Opens the same slot with the same conflict rule as loading; the commit continues in
        /// OnSavedGameOpened.
        /// </summary>
        private void SaveOnAndroidCloud()
        {
            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(m_saveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
        }

        /// <summary>
        /// On a failed open it only logs, so no SaveOnCloud event is broadcast. On success it
        /// serializes the current local data and commits it together with updated metadata.
        /// </summary>
        private void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if(status == SavedGameRequestStatus.Success)
            {
                // The stored playtime is passed back unchanged, so this save does not advance
                // TotalTimePlayed.
                TimeSpan playedTime = game.TotalTimePlayed;
                byte[] data = GetDataInBytes();

                ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
                SavedGameMetadataUpdate.Builder savedGameMetadataUpdate = new SavedGameMetadataUpdate.Builder();
                DateTime now = DateTime.Now;

                // The description combines the local time with the device model, separated by a
                // vertical bar.
                savedGameMetadataUpdate = savedGameMetadataUpdate.WithUpdatedPlayedTime(playedTime)
                                                                 .WithUpdatedDescription("Saved game at " + now + "|" + SystemInfo.deviceModel);

                if (savedImage != null)
                {
                    byte[] pngData = savedImage.EncodeToPNG();
                    savedGameMetadataUpdate = savedGameMetadataUpdate.WithUpdatedPngCoverImage(pngData);
                }

                SavedGameMetadataUpdate metadata = savedGameMetadataUpdate.Build();
                // The commit outcome is handled by CommitUpdateCallback, which broadcasts it.
                savedGameClient.CommitUpdate(game, metadata, data, CommitUpdateCallback);
            }
            else
                Debug.Log("### Error Save Game ###");
        }

        /// <summary>
        /// Broadcasts the commit result as a bool so listeners learn whether the cloud save
        /// succeeded.
        /// </summary>
        private void CommitUpdateCallback(SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if(status == SavedGameRequestStatus.Success)
            {
                Messenger.Broadcast((uint)BusEvent.CloudEvents.SaveOnCloud, true);
                Debug.Log("### Save Game Success ###");
            }
            else
            {
                Messenger.Broadcast((uint)BusEvent.CloudEvents.SaveOnCloud, false);
                Debug.Log("### Error Save Game ###");
            }
        }

        private byte[] GetDataInBytes()
        {
            return DictionaryBinary.Serialize(DataToSave());
        }

        /// <summary>
        /// Mirrors SaveData key for key. An optional entry is added only when FilePlayerPrefs has
        /// it, so a key absent locally is absent in the cloud and again absent after a restore.
        /// Inventory Save runs before Serialize so the serialized state includes pending changes,
        /// and the selections are stored as ints.
        /// </summary>
        private Dictionary<string, object> DataToSave()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            BR.Store.BusInventory.Instance.Save();
            dictionary.Add("store", BR.Store.BusInventory.Instance.Serialize());
            dictionary.Add("characterSelected", (int)BR.Store.BusInventory.Instance.selectedCharacter);
            dictionary.Add("boardSelected", (int)BR.Store.BusInventory.Instance.selectedBoard);

            // Customization
            string charString = CharacterType.Darryl.ToString() + "Customization";
            if (FilePlayerPrefs.HasKey(charString))
                dictionary.Add(charString, FilePlayerPrefs.GetString(charString, string.Empty));

            charString = CharacterType.Katie.ToString() + "Customization";
            if (FilePlayerPrefs.HasKey(charString))
                dictionary.Add(charString, FilePlayerPrefs.GetString(charString, string.Empty));

            charString = CharacterType.Roy.ToString() + "Customization";
            if (FilePlayerPrefs.HasKey(charString))
                dictionary.Add(charString, FilePlayerPrefs.GetString(charString, string.Empty));

            charString = CharacterType.Zoey.ToString() + "Customization";
            if (FilePlayerPrefs.HasKey(charString))
                dictionary.Add(charString, FilePlayerPrefs.GetString(charString, string.Empty));

            //PRIZES
            if (FilePlayerPrefs.HasKey("prizes_saving_daily_gift"))
                dictionary.Add("prizes_saving_daily_gift", FilePlayerPrefs.GetString("prizes_saving_daily_gift", string.Empty));

            if (FilePlayerPrefs.HasKey("current_day_daily_gift"))
                dictionary.Add("current_day_daily_gift", FilePlayerPrefs.GetInt("current_day_daily_gift", 0));

            if (FilePlayerPrefs.HasKey("next_daily_gift_datetime"))
                dictionary.Add("next_daily_gift_datetime", FilePlayerPrefs.GetString("next_daily_gift_datetime", string.Empty));

            // Presence is checked in FilePlayerPrefs, but the value saved is the live
            // Configuration.playCount.
            if (FilePlayerPrefs.HasKey("PlayCount"))
                dictionary.Add("PlayCount", Configuration.playCount);

            if (FilePlayerPrefs.HasKey("nickname"))
                dictionary.Add("nickname", FilePlayerPrefs.GetString("nickname", string.Empty));

            if (FilePlayerPrefs.HasKey("MissionsLoseCount"))
                dictionary.Add("MissionsLoseCount", FilePlayerPrefs.GetInt("MissionsLoseCount", 0));

            if (FilePlayerPrefs.HasKey("MissionsWinCount"))
                dictionary.Add("MissionsWinCount", FilePlayerPrefs.GetInt("MissionsWinCount", 0));

            if (FilePlayerPrefs.HasKey("LastSelectedLevel"))
                dictionary.Add("LastSelectedLevel", FilePlayerPrefs.GetString("LastSelectedLevel", string.Empty));

            // Stores the live Configuration phase as an enum value; SaveData converts it back with
            // Convert.ToInt32.
            if (FilePlayerPrefs.HasKey("LastCompletedTutorialPhase"))
                dictionary.Add("LastCompletedTutorialPhase", Configuration.lastCompletedBasicTutorialPhase);

            if (FilePlayerPrefs.HasKey("HighScore"))
                dictionary.Add("HighScore", FilePlayerPrefs.GetFloat("HighScore", 0f));

            if (FilePlayerPrefs.HasKey("GUILevelUnlock"))
                dictionary.Add("GUILevelUnlock", FilePlayerPrefs.GetString("GUILevelUnlock", string.Empty));

            if (FilePlayerPrefs.HasKey("EquippedConsumable0"))
                dictionary.Add("EquippedConsumable0", FilePlayerPrefs.GetInt("EquippedConsumable0", 0));

            if (FilePlayerPrefs.HasKey("EquippedConsumable1"))
                dictionary.Add("EquippedConsumable1", FilePlayerPrefs.GetInt("EquippedConsumable1", 0));

            if (FilePlayerPrefs.HasKey("EquippedConsumable2"))
                dictionary.Add("EquippedConsumable2", FilePlayerPrefs.GetInt("EquippedConsumable2", 0));
            
            if (FilePlayerPrefs.HasKey("EndlessSecondsCount"))
                dictionary.Add("EndlessSecondsCount", FilePlayerPrefs.GetInt("EndlessSecondsCount", 0));

            // Save Level Data

            string levelDataProgress = "LevelData_{0}{1}_Progress";
            // Uses the same 1-based, three-digit numbering as SaveData. The key is built before
            // the loop and rebuilt after each increment, so collection stops at the first index
            // missing locally.
            int iTour = 1;

            string keyLF = string.Format(levelDataProgress, "A", iTour.ToString("000"));
            while (FilePlayerPrefs.HasKey(keyLF))
            {
                dictionary.Add(keyLF, FilePlayerPrefs.GetFloat(keyLF, 0.0f));
                iTour++;
                keyLF = string.Format(levelDataProgress, "A", iTour.ToString("000"));
            }

            string levelDataUnlocked = "LevelData_{0}{1}_Unlocked";
            iTour = 1;

            keyLF = string.Format(levelDataUnlocked, "A", iTour.ToString("000"));

            // The condition rebuilds the same string that keyLF holds, so the check and the stored
            // key always match.
            while (FilePlayerPrefs.HasKey(string.Format(levelDataUnlocked, "A", iTour.ToString("000"))))
            {
                dictionary.Add(keyLF, FilePlayerPrefs.GetInt(keyLF, 0));
                iTour++;
                keyLF = string.Format(levelDataUnlocked, "A", iTour.ToString("000"));
            }

            // SAVE BUS STATION DATA

            // CLAIMED

            string busStationPrize_Claimed = "BusStationData_{0}{1}_Claimed";
            iTour = 1;

            string keyLF_Claimed = string.Format(busStationPrize_Claimed, "BS", iTour.ToString("000"));
            // Collects claimed flags per bus station until the first missing BS index.
            while (FilePlayerPrefs.HasKey(string.Format(busStationPrize_Claimed, "BS", iTour.ToString("000"))))
            {
                dictionary.Add(keyLF_Claimed, FilePlayerPrefs.GetInt(keyLF_Claimed, 0));
                iTour++;
                keyLF_Claimed = string.Format(busStationPrize_Claimed, "BS", iTour.ToString("000"));
            }

            // PRIZE INDEX

            string busStationPrize_PrizeIndex = "BusStationData_{0}{1}_PrizeIndex";
            iTour = 1;

            string keyLF_PrizeIndex = string.Format(busStationPrize_PrizeIndex, "BS", iTour.ToString("000"));

            // Collects prize indices per bus station until the first missing BS index.
            while (FilePlayerPrefs.HasKey(string.Format(busStationPrize_PrizeIndex, "BS", iTour.ToString("000"))))
            {
                dictionary.Add(keyLF_PrizeIndex, FilePlayerPrefs.GetInt(keyLF_PrizeIndex, 0));
                iTour++;
                keyLF_PrizeIndex = string.Format(busStationPrize_PrizeIndex, "BS", iTour.ToString("000"));
            }

            // UNLOCKED

            string busStationPrize_Unlocked = "BusStationData_{0}{1}_Unlocked";
            iTour = 1;

            string keyLF_Unlocked = string.Format(busStationPrize_Unlocked, "BS", iTour.ToString("000"));

            // Collects unlocked flags per bus station until the first missing BS index.
            while (FilePlayerPrefs.HasKey(string.Format(busStationPrize_Unlocked, "BS", iTour.ToString("000"))))
            {
                dictionary.Add(keyLF_Unlocked, FilePlayerPrefs.GetInt(keyLF_Unlocked, 0));
                iTour++;
                keyLF_Unlocked = string.Format(busStationPrize_Unlocked, "BS", iTour.ToString("000"));
            }

            if (FilePlayerPrefs.HasKey("GUIbusStation_TicketSelected"))
                dictionary.Add("GUIbusStation_TicketSelected", FilePlayerPrefs.GetString("GUIbusStation_TicketSelected", string.Empty));

            if (FilePlayerPrefs.HasKey("rateApp"))
                dictionary.Add("rateApp", FilePlayerPrefs.GetInt("rateApp", 0));

            if (FilePlayerPrefs.HasKey("LastLevelComplete"))
                dictionary.Add("LastLevelComplete", FilePlayerPrefs.GetInt("LastLevelComplete", 0));

            if (FilePlayerPrefs.HasKey("FacebookLogin"))
                dictionary.Add("FacebookLogin", FilePlayerPrefs.GetInt("FacebookLogin", 0));

            if (FilePlayerPrefs.HasKey("MultiplayerUnlockPopupShowed"))
                dictionary.Add("MultiplayerUnlockPopupShowed", FilePlayerPrefs.GetInt("MultiplayerUnlockPopupShowed", 0));

            if (FilePlayerPrefs.HasKey("MultiplayerFirstIngameEntry"))
                dictionary.Add("MultiplayerFirstIngameEntry", FilePlayerPrefs.GetInt("MultiplayerFirstIngameEntry", 0));

            if (FilePlayerPrefs.HasKey("LevelsEndlessUnlocked"))
                dictionary.Add("LevelsEndlessUnlocked", FilePlayerPrefs.GetInt("LevelsEndlessUnlocked", 0));

            if (FilePlayerPrefs.HasKey("minigame_snake_tutorial_completed"))
                dictionary.Add("minigame_snake_tutorial_completed", FilePlayerPrefs.GetInt("minigame_snake_tutorial_completed", 0));

            return dictionary;
        }
    }
}
