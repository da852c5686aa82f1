// Stands in for Google Play Games' saved games: each saved game is a file in gpgs_saved_games/ under persistentDataPath.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy { UseUnmerged }

    public enum SavedGameRequestStatus { Success, AuthenticationError, BadInputError }

    public interface IConflictResolver { }

    public interface ISavedGameMetadata { }

    // The description and cover image are for the service's own saved-games view, which has no stand-in.
    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    class SavedGameMetadata : ISavedGameMetadata
    {
        public string filename;
        public bool isOpen;
    }

    // Answers on the next frame, like the service.
    class SavedGameClient : ISavedGameClient
    {
        PlayGamesPlatform platform;

        public SavedGameClient(PlayGamesPlatform owner)
        {
            platform = owner;
        }

        static string Folder { get { return Path.Combine(Application.persistentDataPath, "gpgs_saved_games"); } }

        SavedGameRequestStatus Check(ISavedGameMetadata metadata)
        {
            if (!platform.localUser.authenticated)
                return SavedGameRequestStatus.AuthenticationError;
            SavedGameMetadata game = metadata as SavedGameMetadata;
            return game != null && game.isOpen ? SavedGameRequestStatus.Success : SavedGameRequestStatus.BadInputError;
        }

        /// <summary>
        /// source and resolutionStrategy are ignored in this stub, which has no cloud copy to
        /// conflict with, unlike Google Play Games, which uses them when it opens the saved game.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameMetadata game = new SavedGameMetadata { filename = filename, isOpen = true };
            SavedGameRequestStatus status = Check(game);
            StandInFrame.Later(() => callback(status, status == SavedGameRequestStatus.Success ? game : null));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameRequestStatus status = Check(metadata);
            byte[] data = null;
            if (status == SavedGameRequestStatus.Success)
            {
                string path = Path.Combine(Folder, ((SavedGameMetadata)metadata).filename);
                data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            }
            StandInFrame.Later(() => completedCallback(status, data));
        }

        /// <summary>
        /// updateForMetadata is ignored in this stub, so the description and cover image are never
        /// stored, unlike Google Play Games, which applies them to the saved game's metadata as it
        /// commits.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = Check(metadata);
            if (status == SavedGameRequestStatus.Success)
            {
                SavedGameMetadata game = (SavedGameMetadata)metadata;
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(Path.Combine(Folder, game.filename), updatedBinaryData);
                game.isOpen = false;
            }
            StandInFrame.Later(() => callback(status, metadata));
        }
    }
}
