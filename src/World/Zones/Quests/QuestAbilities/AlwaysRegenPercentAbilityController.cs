/*
 * A pre-turn quest ability that, on each non-recharging tick, pushes the quest's progress back by
 * AbilityAmount percent of its total progress while progress is below 1.
 */
using World.Zones.Guildians;
using UnityEngine;

namespace World.Zones.Quests.QuestAbilities
{
    public class AlwaysRegenPercentAbilityController : QuestAbilityControllerBase
    {
        /// <summary>
        /// Negative, so ApplyProgress moves progress backwards. For example, TotalProgress 500 with
        /// AbilityAmount 2 applies -0.01 × 500 × 2 = -10.
        /// </summary>
        private const double PERCENTAGE_MULTIPLY_AMOUNT = -0.01;

        public AlwaysRegenPercentAbilityController() : base()
        {
            QuestAbilityTurnType = QuestAbilityTurnType.Pre;
        }

        public override string Name
        {
            get { return "Regen"; }
        }

        public override string Description
        {
            get { return "Regens " + QuestAbilityParams.AbilityAmount + "% HP per tick."; }
        }

        public override Color Color
        {
            get { return new Color(1f, 0.5f, 0.5f, 1f); }
        }

        public override bool DoAbilityProgress(GuildianZoneController guildianZoneController)
        {
            // Skipped once progress is exactly 1, so a finished quest is not pulled back.
            if(QuestModel.GetNormalizedProgress() != 1f)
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
