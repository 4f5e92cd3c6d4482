/*
 * Pushes quest progress backwards like the always-on regen ability, but only while the guildian
 * collection has no registered guildians.
 */
using World.Zones.Guildians;
using UnityEngine;

namespace World.Zones.Quests.QuestAbilities
{
    public class NoGuildianRegenPercentAbilityController : QuestAbilityControllerBase
    {
        /// <summary>
        /// Negative, so progress falls. For example, TotalProgress 300 with AbilityAmount 5 applies
        /// -15.
        /// </summary>
        private const double PERCENTAGE_MULTIPLY_AMOUNT = -0.01;

        public NoGuildianRegenPercentAbilityController() : base()
        {
            QuestAbilityTurnType = QuestAbilityTurnType.Pre;
        }

        public override string Name
        {
            get { return "Idle Regen"; }
        }

        public override string Description
        {
            get { return "Regens " + QuestAbilityParams.AbilityAmount + "% HP per tick when idle."; }
        }

        public override Color Color
        {
            get { return new Color(1f, 0.5f, 0.5f, 1f); }
        }

        public override bool DoAbilityProgress(GuildianZoneController guildianZoneController)
        {
            // Dead guildians stay counted until RemoveAll, so a quest whose guildians all died
            // does not regen until the collection is cleared.
            if (QuestModel.GetNormalizedProgress() != 1f && GuildianCollection.NumGuildiansRegistered == 0)
                QuestModel.ApplyProgress(PERCENTAGE_MULTIPLY_AMOUNT * QuestModel.TotalProgress * QuestAbilityParams.AbilityAmount);

            return false;
        }

        public override void DoAbilityRecharge(GuildianZoneController guildianZoneController)
        {

        }

        /// <summary>
        /// Reports not completed once progress is exactly 1, and completed otherwise.
        /// </summary>
        public override bool IsAbilityCompleted()
        {
            if (QuestModel.GetNormalizedProgress() == 1f)
                return false;
            return true;
        }
    }
}
