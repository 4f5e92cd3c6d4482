/*
 * Upgrades the tutorial progress mask of saves at version 7 or below. Execute replaces the mask in
 * place; UpdateTutorialData picks a replacement from the highest recognised set bit or from
 * prestige progress, and CreateFilledBitLong builds that replacement as a run of low bits.
 */
using DIFramework;

namespace SaveGame.Commands
{
	public class UpdateTutorialSaveDataCMD
	{
		private SaveGameData saveGameData;
			
		public UpdateTutorialSaveDataCMD(SaveGameData saveGameData)
		{
			this.saveGameData = saveGameData;
		}
        
		public void Execute()
		{
			if(saveGameData.Version <= 7)
			{
				saveGameData.PlayerModelSaveData.TutorialProgressMask = UpdateTutorialData(saveGameData.PlayerModelSaveData.TutorialProgressMask, saveGameData.PrestigeSaveData);
			}
		}

		private long UpdateTutorialData(long tutorialData, PrestigeSaveData prestigeSaveData)
		{
			bool hasProgressedPastPrestige = false;

			// See if the player had progressed past the Prestige bit
			for(int i = 0; i < prestigeSaveData.HighestDifficultyAvailable.Length; i++)
			{
				if(prestigeSaveData.HighestDifficultyAvailable[i] > 0)
				{
					hasProgressedPastPrestige = true;
					break;
				}
			}
			
			// Checks run from the highest bit down and the first match wins. For example, bit 11
			// set with bits 16, 18 and 24 clear yields CreateFilledBitLong(13), which is 16383. No
			// match yields 0.
			if ((tutorialData >> 24 & 1) == 1 || hasProgressedPastPrestige)
			{
				return CreateFilledBitLong(35);
			}
			
			if ((tutorialData >> 18 & 1) == 1)
			{
				return CreateFilledBitLong(27);
			}
							
			if ((tutorialData >> 16 & 1) == 1)
			{
				return CreateFilledBitLong(25);
			}
			
			if ((tutorialData >> 11 & 1) == 1)
			{
				return CreateFilledBitLong(13);
			}
			
			if ((tutorialData >> 5 & 1) == 1)
			{
				return CreateFilledBitLong(7);
			}
			
			return 0;
		}
		
		private long CreateFilledBitLong(int endNumber)
		{
			long filledLong = 0;
				
			// Sets bits 0 through endNumber, giving 2^(endNumber+1)-1; endNumber 7 gives 255.
			for (int i = 0; i <= endNumber; i++)
			{
				// Calculate current bit 
				long currentBit = (long)System.Math.Pow(2, i);
				
				filledLong = filledLong + currentBit;
			}

            // Results from endNumber 18 upward also get bit 62, so 25 gives bits 0-25 plus bit 62.
            if (endNumber >= 18)
				{
					long bit62 = (long)System.Math.Pow(2, 62);
					
					filledLong = filledLong + bit62;
				}
				
			return filledLong;
		}
	}
}
