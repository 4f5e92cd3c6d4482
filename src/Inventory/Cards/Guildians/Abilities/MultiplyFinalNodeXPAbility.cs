/*
 * Defines the "Encore" proc ability with a Default buff effect type. GetLeveledAmount reports the
 * fixed base amount whatever the player level, and Clone makes a copy tied to another owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class MultiplyFinalNodeXPAbility : GuildianAbilityBase
    {
        public MultiplyFinalNodeXPAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Encore"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.MultFinalNodeXP; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Proc; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // There is no level term: an amount of 3 returns 3 at level 5 and at level 60.
            return amount;
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // The clone receives the same amount and scale but a new owner.
            return new MultiplyFinalNodeXPAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
