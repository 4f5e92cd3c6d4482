/*
 * Defines the "Sidekick" ability with a Default buff effect type and a level-independent amount.
 * Among these abilities it is the only one with AlwaysAppliedInFull application. Clone copies it
 * to another owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class SidekickAbility : GuildianAbilityBase
    {
        public SidekickAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Sidekick"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.Sidekick; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.AlwaysAppliedInFull; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // The player level is not used: the constructor's amount is returned unchanged.
            return amount;
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // The clone's BuffedAndLeveledAmount begins at 0.
            return new SidekickAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
