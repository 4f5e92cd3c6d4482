/*
 * Switches a zone to a chosen prestige difficulty. Execute unloads the zone's view if it is on
 * screen and stores the difficulty. It hands the multipliers set for that difficulty to every
 * guildhall of every city and to every quest node in the zone. It charges the unlock cost in gold
 * only when the difficulty rises above the highest attempted, then saves and sends analytics. The
 * controllers and player model are taken from the DI container in the constructor.
 */
using GuildQuestAnalytics.Commands;
using UI.WorldMap.ZoneDetails.Pages.Prestige;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Guildhalls;
using World.Zones.Quests;
using World.Commands;

namespace UI.WorldMap.ZoneDetails.Pages.Prestige.Commands
{
    public class SetZonePrestigeDifficultyCMD
    {
        private ZoneModel zoneModel;
        private global::Prestige.PrestigeDifficultyType prestigeDifficultyType;

        private SaveGame.SaveGameController saveGameController;
        private World.WorldController worldController;
        private Player.PlayerModel playerModel;

        public SetZonePrestigeDifficultyCMD(
            ZoneModel zoneModel,
            global::Prestige.PrestigeDifficultyType prestigeDifficultyType,
            bool forceBossReset = false
        )
        {
            this.zoneModel = zoneModel;
            this.prestigeDifficultyType = prestigeDifficultyType;

            this.saveGameController = DIFramework.AppContext.Container.GetRegisteredInstance<SaveGame.SaveGameController>();
            this.worldController = DIFramework.AppContext.Container.GetRegisteredInstance<World.WorldController>();
            this.playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<Player.PlayerModel>();
        }

        public void Execute()
        {
            // Unload the zone view if it is the visible zone
            bool isActiveZone = ( worldController.VisibleZoneController != null && worldController.VisibleZoneController.ZoneIndex == zoneModel.GetZoneIndexFromID() );
            if ( isActiveZone == true )
            {
                new UnloadZoneViewCMD().Execute();
            }

            // Only a strictly higher difficulty counts as increasing: with the record at the
            // second level, choosing the third raises the record and later charges gold, while
            // choosing the first or second charges nothing and leaves the record as it is.
            bool isDifficultyIncreasing = false;
            if ( this.prestigeDifficultyType > zoneModel.HighestDifficultyAttempted )
            {
                isDifficultyIncreasing = true;
                zoneModel.HighestDifficultyAttempted = this.prestigeDifficultyType;
            }

            zoneModel.PrestigeDifficultyType = prestigeDifficultyType;

            // Fetched once for the new difficulty and handed to every guildhall and quest node
            // below.
            global::Prestige.PrestigeMultipliersSet prestigeMultipliersSetForZone = zoneModel.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(prestigeDifficultyType);

            // cities
            for(int i = 0; i < zoneModel.CityModels.Length; ++i)
            {
                CityModel cityModel = zoneModel.CityModels[i];

                for (int j = 0; j < cityModel.GuildhallModels.Length; ++j)
                {
                    GuildhallModel guildhallModel = cityModel.GuildhallModels[j];
                    guildhallModel.ZonePrestigeMultipliersSet = prestigeMultipliersSetForZone;

                    if (guildhallModel.GuildianItemModel != null)
                    {
                        // Sets the item to null and back to the same item after the new
                        // multipliers set is in place, so the property setter runs again with the
                        // new set already assigned.
                        Inventory.Guildians.GuildianItemModel tempCopy = guildhallModel.GuildianItemModel;
                        guildhallModel.GuildianItemModel = null;
                        guildhallModel.GuildianItemModel = tempCopy;
                    }
                }
            }

            // quests
            for (int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; ++i)
            {
                QuestNodeModel questNodeModel = zoneModel.AllQuestNodeModelsInZone[i];
                questNodeModel.ZonePrestigeMultipliersSet = prestigeMultipliersSetForZone;
            }

            if ( isDifficultyIncreasing == true )
            {
                // Uses the cost from the new difficulty's set, the same value PrestigeUIController
                // shows on the confirmation panel.
                playerModel.InventoryModel.GoldCurrencyAmount -= prestigeMultipliersSetForZone.PrestigeLevelUnlockCost;
            }

            this.saveGameController.SaveGame();

            new SendPrestigeAnalyticsCMD( zoneModel ).Execute();
        }
    }
}
