/*
 * A pre-turn quest ability that sets GuildianAbilitiesDisabled on each registered guildian of the
 * configured GuildianType, or on every guildian when the type is All. GuildianCollection's ability
 * queries then skip those guildians, and its KillAtIndex and RemoveAll clear the flag again.
 */
using Inventory.Guildians;
using World.Zones.Guildians;
using UnityEngine;

namespace World.Zones.Quests.QuestAbilities
{
    public class DisableGuildiansAbilityController : QuestAbilityControllerBase
    {
        public DisableGuildiansAbilityController() : base()
        {
            QuestAbilityTurnType = QuestAbilityTurnType.Pre;
        }

        public override string Name
        {
            get { return "Disable Abilities"; }
        }

        public override string Description
        {
            get { return "Disables a Guildian's abilities (" + QuestAbilityParams.GuildianType.ToString() + ")."; }
        }

        public override Color Color
        {
            get { return new Color(0.5f, 0.6f, 1f, 1f); }
        }

        /// <summary>
        /// Ignores the passed controller and rescans the whole collection on each tick, so
        /// guildians added later get disabled on the next tick.
        /// </summary>
        public override bool DoAbilityProgress(GuildianZoneController guildianZoneController)
        {
            for (int i = 0; i < GuildianCollection.NumGuildiansRegistered; ++i)
            {
                GuildianZoneController currentGuildianZoneController = GuildianCollection.Get(i);
                // Despawned guildians are not skipped here, only empty slots and missing models.
                if (currentGuildianZoneController == null || currentGuildianZoneController.GuildianZoneModel == null)
                    continue;

                GuildianZoneModel guildianZoneModel = currentGuildianZoneController.GuildianZoneModel;
                if (guildianZoneModel.GuildianItemModel.GuildianType == QuestAbilityParams.GuildianType || 
                    QuestAbilityParams.GuildianType == GuildianType.All)
                {
                    guildianZoneModel.GuildianAbilitiesDisabled = true;
                }
            }

            // No guildian dies from this ability, so it always returns false.
            return false;
        }

        public override void DoAbilityRecharge(GuildianZoneController guildianZoneController)
        {

        }

        public override bool IsAbilityCompleted()
        {
            // Reports not completed while no guildians are registered.
            if (GuildianCollection.NumGuildiansRegistered == 0)
                return false;

            return true;
        }
    }
}
