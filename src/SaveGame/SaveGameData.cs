/*
 * Packs and unpacks a whole save as one byte array. The layout is: a 4-byte version, a 4-byte Unix
 * timestamp, the player section, a 4-byte big-endian length for the quest section, the quest
 * section, the guildhall section, and the prestige section. FromModels writes that layout from
 * live models. FromBytes walks it back, using each section's own length to find the next one, and
 * runs a tutorial conversion on the result. It falls back to GetDefaultSave on any parse
 * exception.
 */
using System;
using Player;
using SaveGame.Commands;
using World;

namespace SaveGame
{
	public class SaveGameData
	{
		public const int CURRENT_VERSION = 8;
		public const int TUTORIAL_UPDATE_SAVE_VERSION = 7;
		/// <summary>
		/// In FromBytes, prestige data is read with skill points only when Version is greater than
		/// this value.
		/// </summary>
		public const int PRE_PRESTIGE_UPDATE_VERSION = 2;

		private const int NUM_VERSION_BYTES = 4;
		private const int NUM_TIMESTAMP_BYTES = 4;
		private const int NUM_ZONE_QUEST_SAVE_COUNT_BYTES = 4;

		public int Version;
		public int Timestamp; //seconds, from Unix epoch midnight Jan 1 1970
		public ZoneQuestsSaveData ZoneQuestsSaveData;
		public ZoneGuildhallsSaveData ZoneGuildhallsSaveData;
		public PlayerModelSaveData PlayerModelSaveData;
		public PrestigeSaveData PrestigeSaveData;

		/// <summary>
		/// The full serialized save. In FromBytes this is the input array itself.
		/// </summary>
		public byte[] Bytes;
		/// <summary>
		/// Set only by GetDefaultSave, which also covers saves that failed to parse.
		/// </summary>
		public bool IsDefault;

		public SaveGameData ()
		{
		}

		/// <summary>
		/// The prestige section is written only into Bytes; the PrestigeSaveData field of the
		/// result stays null here.
		/// </summary>
		public static SaveGameData FromModels(WorldController worldController, PlayerModel playerModel, DateTime serverDateTime)
		{
			SaveGameData result = new SaveGameData();

			PlayerModelSaveData playerModelSaveData = PlayerModelSaveData.FromPlayerModel(playerModel);
			ZoneQuestsSaveData zoneQuestsSaveData = ZoneQuestsSaveData.FromWorldModel(worldController.WorldModel);
			ZoneGuildhallsSaveData zoneGuildhallsSaveData = ZoneGuildhallsSaveData.FromWorldModel(worldController.WorldModel);
			PrestigeSaveData prestigeSaveData = PrestigeSaveData.FromWorldController(worldController);

			result.Version = CURRENT_VERSION;

			DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// DateTime subtraction ignores Kind, so serverDateTime must already be UTC for this to
			// be Unix time. The int cast truncates, so 90.7 seconds after the epoch becomes 90.
			result.Timestamp = (int)(serverDateTime - baseTime).TotalSeconds;

			result.PlayerModelSaveData = playerModelSaveData;
			result.ZoneQuestsSaveData = zoneQuestsSaveData;
			result.ZoneGuildhallsSaveData = zoneGuildhallsSaveData;

			// Example: player 20, quests 10, guildhalls 7, prestige 5 bytes gives 4+4+20+4+10+7+5
			// = 54.
			int totalNumBytes = NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSaveData.Bytes.Length + NUM_ZONE_QUEST_SAVE_COUNT_BYTES + zoneQuestsSaveData.Bytes.Length + zoneGuildhallsSaveData.Bytes.Length + prestigeSaveData.Bytes.Length;
			byte[] bytes = new byte[totalNumBytes];

			// BitConverter uses the machine byte order. FromBytes reads these four bytes least
			// significant first, which matches little-endian machines.
			Array.Copy(BitConverter.GetBytes(CURRENT_VERSION), bytes, NUM_VERSION_BYTES);
			Array.Copy(BitConverter.GetBytes(result.Timestamp), 0, bytes, NUM_VERSION_BYTES, NUM_TIMESTAMP_BYTES);
			Array.Copy(playerModelSaveData.Bytes, 0, bytes, NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES, playerModelSaveData.Bytes.Length);

			var zoneQuestBytesByteCount = zoneQuestsSaveData.Bytes.Length;
			// The quest length is written most significant byte first, the opposite order from the
			// header. For example, 300 becomes 00 00 01 2C.
			bytes[NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSaveData.Bytes.Length] = (byte)((zoneQuestBytesByteCount >> 24) & 0xFF);
			bytes[NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSaveData.Bytes.Length + 1] = (byte)((zoneQuestBytesByteCount >> 16) & 0xFF);
			bytes[NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSaveData.Bytes.Length + 2] = (byte)((zoneQuestBytesByteCount >> 8) & 0xFF);
			bytes[NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSaveData.Bytes.Length + 3] = (byte)(zoneQuestBytesByteCount & 0XFF);

			int zoneQuestDataOffset = NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSaveData.Bytes.Length + NUM_ZONE_QUEST_SAVE_COUNT_BYTES;
			for (int i = 0; i < zoneQuestBytesByteCount; i++)
			{
				bytes[zoneQuestDataOffset + i] = zoneQuestsSaveData.Bytes[i];
			}

			int zoneGuildhallDataOffset = NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSaveData.Bytes.Length + NUM_ZONE_QUEST_SAVE_COUNT_BYTES + zoneQuestsSaveData.Bytes.Length;
			for (int i = 0; i < zoneGuildhallsSaveData.Bytes.Length; i++)
			{
				bytes[zoneGuildhallDataOffset + i] = zoneGuildhallsSaveData.Bytes[i];
			}

			// Prestige bytes follow the guildhall section directly, with no length prefix.
			int prestigeOffset = zoneGuildhallDataOffset + zoneGuildhallsSaveData.Bytes.Length;
			Array.Copy(prestigeSaveData.Bytes, 0, bytes, prestigeOffset, prestigeSaveData.Bytes.Length);

			result.Bytes = bytes;

			return result;
		}

		public static SaveGameData FromBytes(byte[] bytes)
		{
			SaveGameData result = new SaveGameData();
			result.Bytes = bytes;
			// These header reads sit outside the try, so an array shorter than 8 bytes throws to
			// the caller instead of returning the default save.
			result.Version = (bytes[3] << 24 | bytes[2] << 16 | bytes[1] << 8 | bytes[0]);
			result.Timestamp = (bytes[4 + 3] << 24 | bytes[4 + 2] << 16 | bytes[4 + 1] << 8 | bytes[4]);

			try
			{
				// Every offset after this point assumes that playerModelSave.Bytes.Length equals
				// the size of the player section in the array.
				PlayerModelSaveData playerModelSave = PlayerModelSaveData.FromBytes(bytes, (NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES), result.Version);

				result.PlayerModelSaveData = playerModelSave;

				// The last three indexes add NUM_TIMESTAMP_BYTES twice. This gives the same offset
				// of 8 plus the player length only while both constants are 4.
				int zoneQuestSaveCount = 
					(bytes[NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSave.Bytes.Length]) << 24 |
					(bytes[NUM_TIMESTAMP_BYTES + NUM_TIMESTAMP_BYTES + playerModelSave.Bytes.Length + 1]) << 16 |
					(bytes[NUM_TIMESTAMP_BYTES + NUM_TIMESTAMP_BYTES + playerModelSave.Bytes.Length + 2]) << 8 |
					(bytes[NUM_TIMESTAMP_BYTES + NUM_TIMESTAMP_BYTES + playerModelSave.Bytes.Length + 3]);
				byte[] zoneQuestSaveBytes = new byte[zoneQuestSaveCount];

				Array.Copy(bytes, NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSave.Bytes.Length + NUM_ZONE_QUEST_SAVE_COUNT_BYTES, zoneQuestSaveBytes, 0, zoneQuestSaveCount);


				ZoneQuestsSaveData zoneQuestsSave = new ZoneQuestsSaveData();
				zoneQuestsSave.Bytes = zoneQuestSaveBytes;
				result.ZoneQuestsSaveData = zoneQuestsSave;

				// This copy takes everything up to the end of the array, so it also holds any
				// prestige bytes. GetNumBytes later finds where the guildhall records really end.
				byte[] zoneGuildhallSaveBytes = new byte[bytes.Length - (NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSave.Bytes.Length + NUM_ZONE_QUEST_SAVE_COUNT_BYTES + zoneQuestSaveCount)];

				Array.Copy(bytes, NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSave.Bytes.Length + NUM_ZONE_QUEST_SAVE_COUNT_BYTES + zoneQuestSaveCount, zoneGuildhallSaveBytes, 0, zoneGuildhallSaveBytes.Length);


				ZoneGuildhallsSaveData zoneGuildhallsSaveData = new ZoneGuildhallsSaveData();
				zoneGuildhallsSaveData.Bytes = zoneGuildhallSaveBytes;
				result.ZoneGuildhallsSaveData = zoneGuildhallsSaveData;
				int totalNumBytes = 0;

				var currentIndex = NUM_VERSION_BYTES + NUM_TIMESTAMP_BYTES + playerModelSave.Bytes.Length + NUM_ZONE_QUEST_SAVE_COUNT_BYTES + zoneQuestSaveCount + zoneGuildhallsSaveData.GetNumBytes();
				// Saves with nothing after the guildhall section leave PrestigeSaveData null.
				if (currentIndex == bytes.Length)
				{
					UnityEngine.Debug.LogWarning("Prestige Save data doesn't exist.  Ignoring.");
				}
				else
				{
					var isPrestigeSaveWithSkillPoints = result.Version > PRE_PRESTIGE_UPDATE_VERSION;
					PrestigeSaveData prestigeSaveData = PrestigeSaveData.FromBytes(bytes, currentIndex, out totalNumBytes, isPrestigeSaveWithSkillPoints);

					result.PrestigeSaveData = prestigeSaveData;
				}

				//Do conversions outside of models if neccessary
				new UpdateTutorialSaveDataCMD(result).Execute();
			}
			catch (Exception e)
			{
				// Any exception from section parsing, such as an index out of range on truncated
				// data, discards the partial result and returns a default save.
				UnityEngine.Debug.LogWarning("Couldn't parse SaveGameData. Version: " + result.Version + "\n" + e.Message + "\n" + e.StackTrace);
				return GetDefaultSave();
			}
				
			return result;
		}

		/// <summary>
		/// The section objects have null Bytes. Their readers treat that as defaults:
		/// ZoneGuildhallsSaveData returns DEFAULT_SAVE and ZoneQuestsSaveData returns an empty
		/// dictionary. Timestamp is 0 and PrestigeSaveData stays null.
		/// </summary>
		public static SaveGameData GetDefaultSave()
		{
			SaveGameData saveGameData = new SaveGameData();
			saveGameData.ZoneGuildhallsSaveData = new ZoneGuildhallsSaveData();
			saveGameData.ZoneQuestsSaveData = new ZoneQuestsSaveData();
			saveGameData.PlayerModelSaveData = new PlayerModelSaveData();
			saveGameData.Version = CURRENT_VERSION;
			saveGameData.IsDefault = true;
			return saveGameData;
		}
	}
}
