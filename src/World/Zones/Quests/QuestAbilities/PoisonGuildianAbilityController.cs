/*
 * A during-turn quest ability that damages the guildian acting this turn by AbilityAmount percent
 * of its total hitpoints. It passes the player's level and true to ApplyDamage and returns whether
 * that guildian died. DoDuringAbilty stops running further during-turn abilities once this returns
 * true.
 */
using World.Zones.Guildians;
using UnityEngine;

namespace World.Zones.Quests.QuestAbilities
{
    public class PoisonGuildianAbilityController : QuestAbilityControllerBase
    {

        /// <summary>
        /// Positive here, unlike the regen abilities. For example, 400 total HP with AbilityAmount
        /// 5 gives 400 × 5 × 0.01 = 20 damage.
        /// </summary>
        private const double PERCENTAGE_MULTIPLY_AMOUNT = 0.01;

        Player.PlayerModel playerModel;

        public PoisonGuildianAbilityController() : base()
        {
            QuestAbilityTurnType = QuestAbilityTurnType.During;
            // The model is resolved once, but the level is read on each tick, so damage follows
            // the player's current level.
            playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<Player.PlayerModel>();
        }

        public override string Name
        {
            get { return "Poison Damage"; }
        }

        public override string Description
        {
            get { return "Deals damage to all guildians ignoring defense. (-" + QuestAbilityParams.AbilityAmount + "% HP per tick)"; }
        }

        public override Color Color
        {
            get { return new Color(0.5f, 1f, 0.5f, 1f); }
        }

        public override bool DoAbilityProgress(GuildianZoneController guildianZoneController)
        {
            GuildianZoneModel guildianZoneModel = guildianZoneController.GuildianZoneModel;
            // Needs a non-null controller with a model; DoDuringAbilty hands on whatever
            // controller its caller gives it.
            bool isGuildianDead = guildianZoneController.ApplyDamage(guildianZoneModel.GetTotalHitpoints() * QuestAbilityParams.AbilityAmount * PERCENTAGE_MULTIPLY_AMOUNT, playerModel.PlayerLevelModel.Level, true);
            return isGuildianDead;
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
