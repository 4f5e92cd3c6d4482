/*
 * Defines a proc ability with a Default buff effect type that reports a flat amount at any level
 * and can be cloned onto another owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class DeflectAllDamage : GuildianAbilityBase
    {
        public DeflectAllDamage(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Deflect"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.DeflectAllDamage; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Proc; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // Returns the constructor's amount as is, so level 1 and level 99 give the same value.
            return amount;
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // Passes the current AmountLevelScale, which is a public field, so a value changed
            // after construction is the one the clone receives.
            return new DeflectAllDamage(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
