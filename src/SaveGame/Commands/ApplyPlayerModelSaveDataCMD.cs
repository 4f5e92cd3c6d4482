/*
 * Copies saved player values into the live PlayerModel. It then marks a boss tutorial step
 * complete when the already-loaded inventory holds the key for zone 1.
 */
using Player;
using Tutorial;
using DIFramework;
using System.Collections.Generic;
using Inventory;
using Inventory.ZoneKeys;

namespace SaveGame.Commands
{
    public class ApplyPlayerModelSaveDataCMD
    {
        private PlayerModelSaveData playerModelSaveData;

        private PlayerModel playerModel;

        public ApplyPlayerModelSaveDataCMD(PlayerModelSaveData playerModelSaveData)
        {
            this.playerModelSaveData = playerModelSaveData;

            this.playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
        }

        public void Execute()
        {
            playerModel.InventoryModel.GoldCurrencyAmount = playerModelSaveData.GoldCurrencyAmount;
            // Level is set before experience, so the saved amount is measured against the restored
            // level's requirement and may cause further level-ups. At the level cap it is dropped.
            playerModel.PlayerLevelModel.SetLevel(playerModelSaveData.Level);
            playerModel.PlayerLevelModel.AddExperience(playerModelSaveData.Experience);
            // The mask is restored before the zone-key check, so CompleteStep below adds to the
            // saved progress instead of being overwritten by it.
            playerModel.TutorialProgressData.ProgressMask = playerModelSaveData.TutorialProgressMask;

            int initialZone = 1;
            List<Inventory.ItemModel> zoneKeys = playerModel.InventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();
            bool zoneWillUnlock = false;
            for (int i = 0; i < zoneKeys.Count; ++i)
            {
                if ((zoneKeys[i] as ZoneKeyItemModel).ZoneIndex == initialZone)
                {
                    zoneWillUnlock = true;
                    break;
                }
            }

            if (zoneWillUnlock == true && playerModel.TutorialProgressData.IsStepComplete(TutorialStep.DEFEAT_BOSS_6) == false)
            {
                playerModel.TutorialProgressData.CompleteStep(TutorialStep.DEFEAT_BOSS_6);
            }
        }
    }
}
