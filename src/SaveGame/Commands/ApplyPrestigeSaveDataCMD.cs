/*
 * Restores each active zone's selected prestige difficulty and highest-difficulty records from
 * save data. It falls back to Normal when no saved entry exists.
 */
using DIFramework;
using World;
using World.Zones;
using Prestige;

namespace SaveGame.Commands
{
    public class ApplyPrestigeSaveDataCMD
    {
        private PrestigeSaveData prestigeSaveData;

        private WorldController worldController;

        public ApplyPrestigeSaveDataCMD(PrestigeSaveData prestigeSaveData)
        {
            this.prestigeSaveData = prestigeSaveData;

            worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
        }

        public void Execute()
        {
            for (int i = 0; i < worldController.WorldModel.ActiveZoneModels.Count; ++i)
            {
                ZoneModel zoneModel = worldController.WorldModel.ActiveZoneModels[i];

                // Zone models and controllers are paired by list position, and the controller's
                // zone index selects the slot in every saved array.
                int zoneIndex = (int)worldController.ActiveZoneControllers[i].ZoneIndex;

                // A null save, or a zone index past the saved array, leaves that zone on Normal
                // without touching its highest-difficulty fields.
                if (prestigeSaveData != null && zoneIndex < prestigeSaveData.SelectedDifficulty.Length)
                {
                    zoneModel.PrestigeDifficultyType = (PrestigeDifficultyType)prestigeSaveData.SelectedDifficulty[zoneIndex];
                    // A save without the mask array keeps the zone's current highest-difficulty
                    // values. When the mask is present, the other two arrays are read at the same
                    // index.
                    if (prestigeSaveData.HighestDifficultyBossDefeatedMask != null)
                    {
                        zoneModel.HighestDifficultyAvailable = (PrestigeDifficultyType)prestigeSaveData.HighestDifficultyAvailable[zoneIndex];
                        zoneModel.HighestDifficultyBossDefeatedMask = prestigeSaveData.HighestDifficultyBossDefeatedMask[zoneIndex];
                        zoneModel.HighestDifficultyAttempted = (PrestigeDifficultyType)prestigeSaveData.HighestDifficultyAttempted[zoneIndex];
                    }
                }
                else
                {
                    zoneModel.PrestigeDifficultyType = PrestigeDifficultyType.Normal;
                }
            }
        }
    }
}
