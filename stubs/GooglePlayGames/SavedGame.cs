// Stand-in for the Google Play Games saved-games API (GooglePlayGames.BasicApi.SavedGame): slots live in memory
// (PlayGamesStandIn.SavedGames) for real; every request needs a signed-in player; answers come in the next frame.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Has three of the plugin's request statuses; the plugin's TimeoutError and InternalError are
    /// missing, so code handling them is never reached here.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2,
        AuthenticationError = -3
    }

    /// <summary>
    /// Only UseLongestPlaytime exists here; the plugin offers more strategies, such as
    /// UseMostRecentlySaved.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    /// <summary>
    /// Lacks the plugin's Description and CoverImageURL, so a committed description or cover image
    /// can be read back only through PlayGamesStandIn.SavedGames.
    /// </summary>
    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        TimeSpan TotalTimePlayed { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public class SavedGameMetadataUpdate
    {
        public bool IsDescriptionUpdated { get; private set; }
        public string UpdatedDescription { get; private set; }
        public bool IsCoverImageUpdated { get; private set; }
        public byte[] UpdatedPngCoverImage { get; private set; }
        public TimeSpan? UpdatedPlayedTime { get; private set; }

        public class Builder
        {
            readonly SavedGameMetadataUpdate m_update = new SavedGameMetadataUpdate();

            public Builder WithUpdatedDescription(string description)
            {
                m_update.IsDescriptionUpdated = true;
                m_update.UpdatedDescription = description;
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                m_update.IsCoverImageUpdated = true;
                m_update.UpdatedPngCoverImage = newPngCoverImage;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                m_update.UpdatedPlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate
                {
                    IsDescriptionUpdated = m_update.IsDescriptionUpdated,
                    UpdatedDescription = m_update.UpdatedDescription,
                    IsCoverImageUpdated = m_update.IsCoverImageUpdated,
                    UpdatedPngCoverImage = m_update.UpdatedPngCoverImage,
                    UpdatedPlayedTime = m_update.UpdatedPlayedTime
                };
            }
        }
    }

    /// <summary>A saved-game slot kept by the stand-in (not plugin API); tests may seed or read them through PlayGamesStandIn.SavedGames.</summary>
    public class SavedGameSlot
    {
        public byte[] Data = new byte[0];
        public string Description = "";
        public byte[] PngCoverImage;
        public TimeSpan TotalTimePlayed;
        public DateTime LastModifiedTimestamp = DateTime.Now;
    }

    internal class StandInSavedGameMetadata : ISavedGameMetadata
    {
        public StandInSavedGameMetadata(string filename, SavedGameSlot slot, bool isOpen)
        {
            Filename = filename;
            IsOpen = isOpen;
            TotalTimePlayed = slot.TotalTimePlayed;
            LastModifiedTimestamp = slot.LastModifiedTimestamp;
        }

        public bool IsOpen { get; private set; }
        public string Filename { get; private set; }
        public TimeSpan TotalTimePlayed { get; private set; }
        public DateTime LastModifiedTimestamp { get; private set; }
    }

    internal class StandInSavedGameClient : ISavedGameClient
    {
        static bool SignedIn { get { return PlayGamesPlatform.Instance.IsAuthenticated(); } }

        /// <summary>
        /// source and resolutionStrategy are ignored: there is one in-memory copy per filename, so
        /// there is no cache and there are no conflicting versions to choose from, unlike the
        /// plugin.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Engine.NextFrame(() =>
            {
                if (!SignedIn) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
                if (string.IsNullOrEmpty(filename)) { callback(SavedGameRequestStatus.BadInputError, null); return; }
                SavedGameSlot slot;
                if (!PlayGamesStandIn.SavedGames.TryGetValue(filename, out slot))
                    PlayGamesStandIn.SavedGames[filename] = slot = new SavedGameSlot();
                callback(SavedGameRequestStatus.Success, new StandInSavedGameMetadata(filename, slot, true));
            });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            Engine.NextFrame(() =>
            {
                if (!SignedIn) { completedCallback(SavedGameRequestStatus.AuthenticationError, null); return; }
                SavedGameSlot slot;
                if (metadata == null || !metadata.IsOpen || !PlayGamesStandIn.SavedGames.TryGetValue(metadata.Filename, out slot))
                {
                    completedCallback(SavedGameRequestStatus.BadInputError, null);
                    return;
                }
                completedCallback(SavedGameRequestStatus.Success, (byte[])(slot.Data ?? new byte[0]).Clone());
            });
        }

        /// <summary>
        /// The picker answers SavedGameSelected with the slot a test named in PlayGamesStandIn.PickSavedGame (when it
        /// exists), else UserClosedUI; AuthenticationError when nobody is signed in.
        /// </summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            // uiTitle, maxDisplayedSavedGames and the create and delete options are ignored, since
            // no picker is shown; PickSavedGame is read and cleared at once, so a pick serves one
            // call.
            PlayGamesStandIn.ShownUIs.Add("select-saved-game");
            string pick = PlayGamesStandIn.PickSavedGame;
            PlayGamesStandIn.PickSavedGame = null;
            Engine.NextFrame(() =>
            {
                SavedGameSlot slot;
                if (!SignedIn) callback(SelectUIStatus.AuthenticationError, null);
                else if (pick != null && PlayGamesStandIn.SavedGames.TryGetValue(pick, out slot))
                    callback(SelectUIStatus.SavedGameSelected, new StandInSavedGameMetadata(pick, slot, false));
                else callback(SelectUIStatus.UserClosedUI, null);
            });
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Engine.NextFrame(() =>
            {
                if (!SignedIn) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
                SavedGameSlot slot;
                if (metadata == null || !metadata.IsOpen || updatedBinaryData == null || updateForMetadata == null
                    || !PlayGamesStandIn.SavedGames.TryGetValue(metadata.Filename, out slot))
                {
                    callback(SavedGameRequestStatus.BadInputError, null);
                    return;
                }
                slot.Data = (byte[])updatedBinaryData.Clone();
                if (updateForMetadata.IsDescriptionUpdated) slot.Description = updateForMetadata.UpdatedDescription;
                if (updateForMetadata.IsCoverImageUpdated) slot.PngCoverImage = updateForMetadata.UpdatedPngCoverImage;
                if (updateForMetadata.UpdatedPlayedTime.HasValue) slot.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime.Value;
                slot.LastModifiedTimestamp = DateTime.Now;
                callback(SavedGameRequestStatus.Success, new StandInSavedGameMetadata(metadata.Filename, slot, false));
            });
        }
    }
}
