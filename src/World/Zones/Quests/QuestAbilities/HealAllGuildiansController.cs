/*
 * A pre-turn quest ability that, on each non-recharging tick, heals each live registered guildian,
 * passing its full total hitpoints as the amount. Recharge does nothing, and it always reports
 * itself completed.
 */
using World.Zones.Guildians;
using UnityEngine;

namespace World.Zones.Quests.QuestAbilities
{
    public class HealAllGuildiansController : QuestAbilityControllerBase
    {
        public HealAllGuildiansController() : base()
        {
            QuestAbilityTurnType = QuestAbilityTurnType.Pre;
        }

        public override string Name
        {
            get { return "Heal All Guildians"; }
        }

        public override string Description
        {
            get { return "Heals all the guildians."; }
        }

        public override Color Color
        {
            get { return new Color(0.5f, 0.6f, 1f, 1f); }
        }

        public override bool DoAbilityProgress(GuildianZoneController guildianZoneController)
        {
            for (int i = 0; i < GuildianCollection.NumGuildiansRegistered; ++i)
            {
                GuildianZoneController currentGuildianZoneController = GuildianCollection.Get(i);
                // Empty slots, slots without a model and despawned guildians are skipped.
                if (currentGuildianZoneController == null || currentGuildianZoneController.GuildianZoneModel == null || currentGuildianZoneController.IsDespawned)
                    continue;

                GuildianZoneModel guildianZoneModel = currentGuildianZoneController.GuildianZoneModel;
                currentGuildianZoneController.ApplyHealing(guildianZoneModel.GetTotalHitpoints());
            }

            // Returns true, but DoPreAbilities ignores the return value of pre abilities.
            return true;
        }

        public override void DoAbilityRecharge(GuildianZoneController guildianZoneController)
        {

        }

        public override bool IsAbilityCompleted()
        {
            return true;
        }
    }
}
