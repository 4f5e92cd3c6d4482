/*
 * Grants skill points when a prestige boss is beaten. It listens to prestige progress on every
 * zone that is active at construction and on every zone activated later. When progress for the
 * zone's current difficulty reaches exactly 1, it asks the service to grant that difficulty's
 * SkillPointsOnCompletion. When the service reports a grant, it writes that number to the player's
 * TotalStarPointsCurrency.
 */
using DIFramework;
using Inventory;
using Net.Services.Inventory;
using Player;
using World;
using World.Zones;

namespace SkillPoints {
    public class SkillPointsController {

        WorldController worldController;
        InventoryModel playerInventoryModel;
        SkillPointsService skillPointsService;

        public SkillPointsController(WorldController worldController) {
            this.worldController = worldController;
            this.worldController.ZoneActivated += setupZonePretigeListener;

            this.playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            this.skillPointsService = AppContext.Container.GetRegisteredInstance<SkillPointsService>();
            this.skillPointsService.SkillPointsGranted += onSkillPointsGranted;

            setupZoneListeners();
        }

        private void setupZoneListeners() {
            for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++) {
                setupZonePretigeListener(worldController.ActiveZoneControllers[i]);
            }
        }

        private void setupZonePretigeListener(ZoneController zoneController) {
            zoneController.ZoneModel.PrestigeBossProgressUpdated += onPrestigeBossProgressUpdated;
        }


        private void onPrestigeBossProgressUpdated(ZoneModel zoneModel) {
            // Compares exactly with 1, so any progress short of full, or any value not exactly 1,
            // returns without a grant.
            if(zoneModel.GetNormalizedPrestigeBossProgressForDifficulty(zoneModel.PrestigeDifficultyType) != 1) {
                //was not a defeat
                return;
            }

            int numSkillPoints = zoneModel.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(zoneModel.PrestigeDifficultyType).SkillPointsOnCompletion;
            skillPointsService.GrantSkillPoints(numSkillPoints, zoneModel.ID);
        }

        private void onSkillPointsGranted(int numGrantedSkillPoints, string zoneID) {
            // Assigns the granted number instead of adding it, so the value reported by the
            // service replaces the previous total.
            playerInventoryModel.TotalStarPointsCurrency = numGrantedSkillPoints;
        }
    }
}
