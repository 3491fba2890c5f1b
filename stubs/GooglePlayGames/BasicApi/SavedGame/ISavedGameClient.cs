// Stand-in for Google Play Games' GooglePlayGames.BasicApi.SavedGame API (ISavedGameClient, ISavedGameMetadata, IConflictResolver, ConflictCallback, SavedGameRequestStatus, ConflictResolutionStrategy, SavedGameMetadataUpdate).
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Lacks Google Play Games' TimeoutError and InternalError values.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3,
        BadInputError = -4,
    }

    /// <summary>
    /// Google Play Games offers more strategies than this one.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public interface ISavedGameMetadata
    {
        DateTime LastModifiedTimestamp { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
    }

    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            /// <summary>
            /// Always an empty update: the builder here has no setters.
            /// </summary>
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }
}
