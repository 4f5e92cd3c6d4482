// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): files kept in
// memory by name while the player is signed in. There is only ever one copy of a file, so no
// conflict arises. The DataSource parameter is the game's own enum (declared in
// src/GooglePlayGames), which this assembly cannot reference, so it is taken as System.Enum.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>
	/// This stub has no TimeoutError (-1) or InternalError (-2), which the library's enum also
	/// holds, so no request here fails for those reasons.
	/// </summary>
	public enum SavedGameRequestStatus
	{
		Success = 1,
		AuthenticationError = -3,
		BadInputError = -4
	}

	/// <summary>Unused by the stand-in, which never meets a conflict.</summary>
	public enum ConflictResolutionStrategy
	{
	}

	/// <summary>
	/// Empty in this stub: the library's metadata exposes the file name, description, played time
	/// and whether it is open, so game code cannot read those from it here.
	/// </summary>
	public interface ISavedGameMetadata
	{
	}

	public struct SavedGameMetadataUpdate
	{
		internal TimeSpan? playedTime;
		internal string description;

		public class Builder
		{
			private SavedGameMetadataUpdate update;

			public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
			{
				update.playedTime = playedTime;
				return this;
			}

			public Builder WithUpdatedDescription(string description)
			{
				update.description = description;
				return this;
			}

			public SavedGameMetadataUpdate Build() { return update; }
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, Enum source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void Delete(ISavedGameMetadata metadata);
	}

	internal sealed class SavedGameFile : ISavedGameMetadata
	{
		public string Filename;
		public string Description = "";
		public TimeSpan TotalTimePlayed;
		public byte[] Data = new byte[0];
	}

	internal sealed class SavedGameClient : ISavedGameClient
	{
		private readonly Dictionary<string, SavedGameFile> files = new Dictionary<string, SavedGameFile>();
		private readonly Func<bool> signedIn;

		public SavedGameClient(Func<bool> signedIn) { this.signedIn = signedIn; }

		/// <summary>
		/// Answers at once, inside the call, while the library delivers its callback later from the
		/// game thread.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, Enum source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (!signedIn())
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			SavedGameFile file;
			if (!files.TryGetValue(filename, out file)) files[filename] = file = new SavedGameFile { Filename = filename };
			callback(SavedGameRequestStatus.Success, file);
		}

		/// <summary>
		/// Needs only sign-in and a stored file, while the library also requires open metadata, so
		/// reading after CommitUpdate succeeds here without reopening.
		/// </summary>
		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			SavedGameRequestStatus status = Check(metadata);
			completedCallback(status, status == SavedGameRequestStatus.Success ? (byte[])((SavedGameFile)metadata).Data.Clone() : new byte[0]);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SavedGameRequestStatus status = Check(metadata);
			if (status != SavedGameRequestStatus.Success || updatedBinaryData == null)
			{
				callback(status == SavedGameRequestStatus.Success ? SavedGameRequestStatus.BadInputError : status, null);
				return;
			}
			var file = (SavedGameFile)metadata;
			file.Data = (byte[])updatedBinaryData.Clone();
			if (updateForMetadata.playedTime.HasValue) file.TotalTimePlayed = updateForMetadata.playedTime.Value;
			if (updateForMetadata.description != null) file.Description = updateForMetadata.description;
			callback(SavedGameRequestStatus.Success, file);
		}

		public void Delete(ISavedGameMetadata metadata)
		{
			if (Check(metadata) == SavedGameRequestStatus.Success) files.Remove(((SavedGameFile)metadata).Filename);
		}

		private SavedGameRequestStatus Check(ISavedGameMetadata metadata)
		{
			if (!signedIn()) return SavedGameRequestStatus.AuthenticationError;
			var file = metadata as SavedGameFile;
			if (file == null || !files.TryGetValue(file.Filename, out file) || !ReferenceEquals(file, metadata)) return SavedGameRequestStatus.BadInputError;
			return SavedGameRequestStatus.Success;
		}
	}
}
