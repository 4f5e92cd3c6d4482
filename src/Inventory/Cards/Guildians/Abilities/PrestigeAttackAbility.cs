/*
 * Defines the "Prestige DMG." ability with an Attack buff effect type and PrestigeMultiplicative
 * application. Its leveled amount is just the owner model's leveled, star-point attack, and Clone
 * rebinds it to another owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class PrestigeAttackAbility : GuildianAbilityBase
    {
        double guildianAttack;
        float guildianAttackLevelScale;

        /// <summary>
        /// The base amount is fixed at 1.0 and the level scale at 0, so callers pass only attack
        /// values. Neither fixed value enters GetLeveledAmount.
        /// </summary>
        public PrestigeAttackAbility(double guildianAttack, float guildianAttackLevelScale, GuildianItemModel ownerGuildianItemModel) : base(1.0, 0.0f, ownerGuildianItemModel)
        {
            this.guildianAttack = guildianAttack;
            this.guildianAttackLevelScale = guildianAttackLevelScale;
        }

        public override string Name { get { return "Prestige DMG."; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Attack; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.PrestigeAttack; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.PrestigeMultiplicative; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            return ownerGuildianItemModel.GetLeveledAndStarPointAttack(playerLevel);
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // The constructor resets the base values, so a changed public AmountLevelScale is not
            // carried into the clone.
            return new PrestigeAttackAbility(guildianAttack, guildianAttackLevelScale, newOwnerGuildianItemModel);
        }
    }
}
