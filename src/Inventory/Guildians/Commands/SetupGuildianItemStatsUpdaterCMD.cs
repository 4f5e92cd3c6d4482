/*
 * Creates the guildian stats update controller, registers it in the app container, then runs a
 * first buff update.
 */
using DIFramework;
using UnityEngine;

namespace Inventory.Guildians.Commands
{
    public class SetupGuildianItemStatsUpdaterCMD
    {
        public SetupGuildianItemStatsUpdaterCMD()
        {
        }

        public void Execute()
        {
            GuildianItemStatsUpdateController statsUpdateController = new GuildianItemStatsUpdateController();
            AppContext.Container.RegisterInstance<GuildianItemStatsUpdateController>(statsUpdateController);
            // Registration comes first, so the instance is already in the container while this
            // update runs.
            statsUpdateController.UpdateBuffsForAllGuildianItemModels();
        }
    }
}
