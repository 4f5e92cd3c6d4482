/*
 * Holds a player's saved progress (gold, level, experience and tutorial progress mask) together
 * with the packed form of those fields in Bytes. FromPlayerModel reads the live models and packs
 * their BitConverter bytes back to back. FromBytes parses the same layout out of a larger save
 * buffer, starting at an offset. The layout is gold as an 8-byte double, level as a 4-byte int,
 * experience as an 8-byte double, then the mask, whose width depends on the save version. Byte
 * order is whatever BitConverter uses on the running machine.
 */
using System;
using Player;

namespace SaveGame
{
	public struct PlayerModelSaveData 
	{
		/// <summary>
		/// Holds the packed fields exactly as read or written; FromBytes copies them verbatim from
		/// the source buffer, so for old saves the mask portion stays 4 bytes wide.
		/// </summary>
		public byte[] Bytes;
		public double GoldCurrencyAmount;
		public int Level;
		public double Experience;
		public long TutorialProgressMask;

		public static PlayerModelSaveData FromBytes(byte[] bytes, int startOffset, int saveGameVersion)
		{
			PlayerModelSaveData playerModelSaveData = new PlayerModelSaveData();
			
			byte[] goldCurrencyAmountBytes = new byte[8];
			byte[] levelBytes = new byte[4];
			byte[] experienceBytes = new byte[8];

			byte[] tutorialProgressMask;
			// Saves at version 7 or below hold a 4-byte mask and later ones an 8-byte mask, so the
			// record spans 24 or 28 bytes from startOffset. The caller must know this, because no
			// byte count is returned.
			if (saveGameVersion <= 7)
			{
				tutorialProgressMask = new byte[4];
			}
			else
			{
				tutorialProgressMask = new byte[8];
			}
			
			playerModelSaveData.Bytes = new byte[goldCurrencyAmountBytes.Length + levelBytes.Length + experienceBytes.Length + tutorialProgressMask.Length];

			// Get data from passed in raw bytes
			Array.Copy(bytes, startOffset, goldCurrencyAmountBytes, 0, goldCurrencyAmountBytes.Length);
			// Each field is copied twice: once into its own buffer for decoding and once into
			// Bytes at the same relative position. The offsets are 0, 8, 12 and 20.
			Array.Copy(bytes, startOffset, playerModelSaveData.Bytes, 0, goldCurrencyAmountBytes.Length);
			playerModelSaveData.GoldCurrencyAmount = BitConverter.ToDouble(goldCurrencyAmountBytes, 0);

			// Get data from passed in raw bytes
			Array.Copy(bytes, startOffset + goldCurrencyAmountBytes.Length, levelBytes, 0, levelBytes.Length);
			Array.Copy(bytes, startOffset + goldCurrencyAmountBytes.Length, playerModelSaveData.Bytes, goldCurrencyAmountBytes.Length, levelBytes.Length);
			playerModelSaveData.Level = BitConverter.ToInt32(levelBytes, 0);

			// Get data from passed in raw bytes
			Array.Copy(bytes, startOffset + goldCurrencyAmountBytes.Length + levelBytes.Length, experienceBytes, 0, experienceBytes.Length);
			Array.Copy(bytes, startOffset + goldCurrencyAmountBytes.Length + levelBytes.Length, playerModelSaveData.Bytes, goldCurrencyAmountBytes.Length + levelBytes.Length, experienceBytes.Length);
			playerModelSaveData.Experience = BitConverter.ToDouble(experienceBytes, 0);

			// Get data from passed in raw bytes
			Array.Copy(bytes, startOffset + goldCurrencyAmountBytes.Length + levelBytes.Length + experienceBytes.Length, tutorialProgressMask, 0, tutorialProgressMask.Length);
			Array.Copy(bytes, startOffset + goldCurrencyAmountBytes.Length + levelBytes.Length + experienceBytes.Length, playerModelSaveData.Bytes, goldCurrencyAmountBytes.Length + levelBytes.Length + experienceBytes.Length, tutorialProgressMask.Length);
			
			if (saveGameVersion <= 7)
			{
				// The 4-byte mask is read as a signed int and widened to long, so a set bit 31
				// comes back sign-extended into the upper bits.
				playerModelSaveData.TutorialProgressMask = BitConverter.ToInt32(tutorialProgressMask, 0);
			}
			else
			{
				playerModelSaveData.TutorialProgressMask = BitConverter.ToInt64(tutorialProgressMask, 0); 	
			}

			return playerModelSaveData;
		}

		public static PlayerModelSaveData FromPlayerModel(PlayerModel playerModel)
		{
			PlayerModelSaveData playerModelSaveData = new PlayerModelSaveData();
			
			playerModelSaveData.GoldCurrencyAmount = playerModel.InventoryModel.GoldCurrencyAmount;
			playerModelSaveData.Level = playerModel.PlayerLevelModel.Level;
			playerModelSaveData.Experience = playerModel.PlayerLevelModel.ExperienceAmount;
			playerModelSaveData.TutorialProgressMask = playerModel.TutorialProgressData.ProgressMask;
			
			// Get bytes from object
			byte[] goldCurrencyAmountBytes = BitConverter.GetBytes(playerModel.InventoryModel.GoldCurrencyAmount);
			byte[] levelBytes = BitConverter.GetBytes(playerModel.PlayerLevelModel.Level);
			byte[] experienceBytes = BitConverter.GetBytes(playerModel.PlayerLevelModel.ExperienceAmount);
			// The mask's width follows the type of ProgressMask, and the length of Bytes is the
			// sum of the four parts.
			byte[] tutorialProgressMaskBytes = BitConverter.GetBytes(playerModel.TutorialProgressData.ProgressMask);
			
			// Set up bytes we'll be returning
			playerModelSaveData.Bytes = new byte[goldCurrencyAmountBytes.Length + levelBytes.Length + experienceBytes.Length + tutorialProgressMaskBytes.Length];

			Array.Copy(goldCurrencyAmountBytes, 0, playerModelSaveData.Bytes, 0, goldCurrencyAmountBytes.Length);
			Array.Copy(levelBytes, 0, playerModelSaveData.Bytes, goldCurrencyAmountBytes.Length, levelBytes.Length);
			Array.Copy(experienceBytes, 0, playerModelSaveData.Bytes, goldCurrencyAmountBytes.Length + levelBytes.Length, experienceBytes.Length);
			Array.Copy(tutorialProgressMaskBytes, 0, playerModelSaveData.Bytes, goldCurrencyAmountBytes.Length + levelBytes.Length + experienceBytes.Length, tutorialProgressMaskBytes.Length);

			return playerModelSaveData;
		}
	}
}
