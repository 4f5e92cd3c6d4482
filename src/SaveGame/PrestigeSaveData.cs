using System;
using Prestige;
using World;

namespace SaveGame
{
	/// <summary>
	/// Per-zone prestige state, laid out as a count byte and then four arrays of that many bytes
	/// each.
	/// </summary>
	public class PrestigeSaveData
	{
		public byte[] Bytes;

		public byte NumEntries;
		public byte[] SelectedDifficulty;
		public byte[] HighestDifficultyAvailable;
		public byte[] HighestDifficultyBossDefeatedMask;
		public byte[] HighestDifficultyAttempted;

		public PrestigeSaveData()
		{
		}

		/// <summary>
		/// Without parseNewPrestige only the count and selected difficulties are read, leaving the
		/// other three arrays null.
		/// </summary>
		public static PrestigeSaveData FromBytes(byte[] bytes, int startOffset, out int numBytesRead, bool parseNewPrestige = false)
		{
			PrestigeSaveData prestigeSaveData = new PrestigeSaveData();
			
			// First byte is the number of entries
			byte numEntries = bytes[startOffset];
			prestigeSaveData.NumEntries = numEntries;

			numBytesRead = 1;
			
			// Next entries were the selected difficulties
			byte[] selectedDifficulty = new byte[numEntries];

			// Each array starts right after the previous one, e.g. 5 entries put the second array
			// at offset 1 + 5.
			Array.Copy(bytes, startOffset + 1, selectedDifficulty, 0, numEntries);
			prestigeSaveData.SelectedDifficulty = selectedDifficulty;
			// numBytesRead tells the caller where the next record begins, 1 + 4 * count when every
			// array is read.
			numBytesRead += prestigeSaveData.NumEntries;

			if (parseNewPrestige)
			{

				prestigeSaveData.HighestDifficultyAvailable = new byte[numEntries];
				Array.Copy(bytes, startOffset + 1 + numEntries, prestigeSaveData.HighestDifficultyAvailable, 0, numEntries);
				numBytesRead += numEntries;

				prestigeSaveData.HighestDifficultyBossDefeatedMask = new byte[numEntries];
				Array.Copy(bytes, startOffset + 1 + numEntries + numEntries, prestigeSaveData.HighestDifficultyBossDefeatedMask, 0, numEntries);
				numBytesRead += numEntries;

				prestigeSaveData.HighestDifficultyAttempted = new byte[numEntries];
				Array.Copy(bytes, startOffset + 1 + numEntries + numEntries + numEntries, prestigeSaveData.HighestDifficultyAttempted, 0, numEntries);
				numBytesRead += numEntries;
			}

			return prestigeSaveData;
		}

		public static PrestigeSaveData FromWorldController(WorldController worldController)
		{
			int bytesLength = 0;

			// Arrays are indexed by zone index, so gaps in the active zones leave zero bytes in
			// their slots.
			int highestIndex = -1;

			for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
			{
				if (worldController.ActiveZoneControllers[i].ZoneIndex> highestIndex)
				{
					highestIndex = worldController.ActiveZoneControllers[i].ZoneIndex;
				}
			}

			// Calculate the length to be the highest zone index plus 1 to sync indexes
			int totalNumZones = highestIndex + 1;

			// First byte is the number of entries
			bytesLength += 1;
			
			// The difficulty for each zone
			byte[] difficultyEnums = new byte[totalNumZones];

			// Go through and write all the current states of the prestige
			for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
			{
				difficultyEnums[worldController.ActiveZoneControllers[i].ZoneIndex] = (byte) worldController.ActiveZoneControllers[i].ZoneModel.PrestigeDifficultyType;
			}
			
			bytesLength += totalNumZones;

			// The highest difficulty for each zone
			byte[] highestDifficultyEnums = new byte[totalNumZones];

			// Go through and write all the current states of the prestige
			for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
			{
				highestDifficultyEnums[worldController.ActiveZoneControllers[i].ZoneIndex] = (byte) worldController.ActiveZoneControllers[i].ZoneModel.HighestDifficultyAvailable;
			}
			
			bytesLength += highestDifficultyEnums.Length;


			// The mask for each zone that represents whether the boss monsters has been beaten
			byte[] bossBeatenMaskBytes = new byte[totalNumZones];

			// Go through and write all the current states of the prestige
			for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
			{
				bossBeatenMaskBytes[worldController.ActiveZoneControllers[i].ZoneIndex] = worldController.ActiveZoneControllers[i].ZoneModel.HighestDifficultyBossDefeatedMask;
			}
			
			bytesLength += bossBeatenMaskBytes.Length;
			
			// The highest difficulty attempted for each zone
			byte[] highestDifficultyAttemptedBytes = new byte[totalNumZones];

			// Go through and write all the current states of the prestige
			for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
			{
				highestDifficultyAttemptedBytes[worldController.ActiveZoneControllers[i].ZoneIndex] = (byte) worldController.ActiveZoneControllers[i].ZoneModel.HighestDifficultyAttempted;
			}
			
			bytesLength += highestDifficultyAttemptedBytes.Length;

			PrestigeSaveData prestigeSaveData = new PrestigeSaveData();

			// The count is kept in one byte, so zone indexes above 254 would not round-trip.
			prestigeSaveData.NumEntries = (byte)totalNumZones;
			prestigeSaveData.SelectedDifficulty = difficultyEnums;
			prestigeSaveData.HighestDifficultyAvailable = highestDifficultyEnums;
			prestigeSaveData.HighestDifficultyBossDefeatedMask = bossBeatenMaskBytes;
			prestigeSaveData.HighestDifficultyAttempted = highestDifficultyAttemptedBytes;
			prestigeSaveData.Bytes = new byte[bytesLength];

			prestigeSaveData.Bytes[0] = prestigeSaveData.NumEntries;
		
			Array.Copy(difficultyEnums, 0, prestigeSaveData.Bytes, 1, prestigeSaveData.NumEntries);
			Array.Copy(highestDifficultyEnums, 0, prestigeSaveData.Bytes, 1 + prestigeSaveData.NumEntries, highestDifficultyEnums.Length);
			Array.Copy(bossBeatenMaskBytes, 0, prestigeSaveData.Bytes, 1 + prestigeSaveData.NumEntries + prestigeSaveData.NumEntries, bossBeatenMaskBytes.Length);
			Array.Copy(highestDifficultyAttemptedBytes, 0, prestigeSaveData.Bytes, 1 + prestigeSaveData.NumEntries + prestigeSaveData.NumEntries + prestigeSaveData.NumEntries, highestDifficultyAttemptedBytes.Length);

			return prestigeSaveData;
		}
	}
}
