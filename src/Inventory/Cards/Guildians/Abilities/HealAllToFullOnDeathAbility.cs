/*
 * Defines the "Dying Light" proc ability with a Default buff effect type. Its amount is fixed at
 * construction and does not scale with player level, and Clone reattaches it to another owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class HealAllToFullOnDeathAbility : GuildianAbilityBase
    {
        public HealAllToFullOnDeathAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Dying Light"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.HealAllToFullOnDeath; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Proc; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // The level passed in is ignored, so the result equals the constructor's amount at
            // every level.
            return amount;
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // Copies only the amount and the scale; the buffed amount on the clone starts at 0.
            return new HealAllToFullOnDeathAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
