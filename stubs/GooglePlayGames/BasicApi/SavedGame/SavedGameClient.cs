// Stand-in for Google Play Games' saved game client: snapshots kept by PlayGamesStore; a commit on a copy opened before the last commit is kept as the unmerged side of a conflict, which the next open hands to its resolution.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    internal class SavedGameClient : ISavedGameClient
    {
        private PlayGamesLocalUser user;

        internal SavedGameClient(PlayGamesLocalUser user)
        {
            this.user = user;
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // source and resolutionStrategy are ignored: a conflict always keeps the original,
            // where Google Play Games picks by the strategy.
            Open(filename, (resolver, original, unmerged) => resolver.ChooseMetadata(original), callback);
        }

        /// <summary>
        /// source is ignored here; data is always read from PlayGamesStore on this machine, not
        /// from a cache or the network.
        /// </summary>
        public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            Open(filename, (resolver, original, unmerged) =>
            {
                conflictCallback(resolver, original, prefetchDataOnConflict ? original.data : null, unmerged, prefetchDataOnConflict ? unmerged.data : null);
            }, completedCallback);
        }

        private void Open(string filename, Action<IConflictResolver, SavedGameMetadata, SavedGameMetadata> onConflict, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!user.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }

            PlayGamesStore store = PlayGamesStore.Read();
            SavedGameData original;
            if (!store.savedGames.TryGetValue(filename, out original))
                original = new SavedGameData();

            SavedGameData unmerged;
            if (store.unmergedGames.TryGetValue(filename, out unmerged))
                onConflict(new ConflictResolver(filename, callback), new SavedGameMetadata(filename, original), new SavedGameMetadata(filename, unmerged));
            else
                callback(SavedGameRequestStatus.Success, new SavedGameMetadata(filename, original));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameMetadata opened = (SavedGameMetadata)metadata;
            if (!opened.isOpen)
                completedCallback(SavedGameRequestStatus.BadInputError, null);
            else
                completedCallback(SavedGameRequestStatus.Success, opened.data ?? new byte[0]);
        }

        /// <summary>
        /// updateForMetadata is ignored here, so description, cover image and played time never
        /// change, unlike Google Play Games.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameMetadata opened = (SavedGameMetadata)metadata;
            if (!user.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (!opened.isOpen)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            opened.isOpen = false;

            PlayGamesStore store = PlayGamesStore.Read();
            SavedGameData current;
            int currentVersion = store.savedGames.TryGetValue(opened.filename, out current) ? current.version : 0;
            SavedGameData committed = new SavedGameData() { version = opened.version + 1, lastModified = DateTime.Now, data = updatedBinaryData };
            if (opened.version == currentVersion)
                store.savedGames[opened.filename] = committed;
            else
                store.unmergedGames[opened.filename] = committed;
            store.Write();

            SavedGameMetadata result = new SavedGameMetadata(opened.filename, committed);
            result.isOpen = false;
            callback(SavedGameRequestStatus.Success, result);
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            SavedGameMetadata game = (SavedGameMetadata)metadata;
            PlayGamesStore store = PlayGamesStore.Read();
            store.savedGames.Remove(game.filename);
            store.unmergedGames.Remove(game.filename);
            store.Write();
        }

        private class ConflictResolver : IConflictResolver
        {
            private string filename;
            private Action<SavedGameRequestStatus, ISavedGameMetadata> callback;

            public ConflictResolver(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                this.filename = filename;
                this.callback = callback;
            }

            public void ChooseMetadata(ISavedGameMetadata chosenMetadata)
            {
                SavedGameMetadata chosen = (SavedGameMetadata)chosenMetadata;
                PlayGamesStore store = PlayGamesStore.Read();
                SavedGameData current;
                int currentVersion = store.savedGames.TryGetValue(filename, out current) ? current.version : 0;
                SavedGameData resolved = new SavedGameData() { version = currentVersion + 1, lastModified = chosen.LastModifiedTimestamp, data = chosen.data };
                store.savedGames[filename] = resolved;
                store.unmergedGames.Remove(filename);
                store.Write();
                callback(SavedGameRequestStatus.Success, new SavedGameMetadata(filename, resolved));
            }
        }
    }

    internal class SavedGameMetadata : ISavedGameMetadata
    {
        internal readonly string filename;
        internal readonly int version;
        internal readonly byte[] data;
        internal bool isOpen = true;

        public DateTime LastModifiedTimestamp { get; private set; }

        internal SavedGameMetadata(string filename, SavedGameData saved)
        {
            this.filename = filename;
            version = saved.version;
            data = saved.data;
            LastModifiedTimestamp = saved.lastModified;
        }
    }
}
