/*
 * Defines the "Money Bags" proc ability with a Default buff effect type. GetLeveledAmount reports
 * its fixed base amount at any player level, and Clone makes a copy tied to another owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class MultiplyFinalNodeGoldAbility : GuildianAbilityBase
    {
        public MultiplyFinalNodeGoldAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Money Bags"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.MultFinalNodeGold; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Proc; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // No level term is added: an amount of 2 returns 2 at level 1 and at level 80.
            return amount;
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // The clone starts with BuffedAndLeveledAmount at 0.
            return new MultiplyFinalNodeGoldAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
