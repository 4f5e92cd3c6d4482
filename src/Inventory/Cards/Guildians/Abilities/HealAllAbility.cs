/*
 * Defines an additive ability with a Default buff effect type whose amount rises linearly with
 * player level. Clone gives another owner the same numbers.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class HealAllAbility : GuildianAbilityBase
    {
        public HealAllAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Heal All"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.HealAll; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Additive; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // Example: amount 20, scale 1.5 and level 10 give 20 + 15 = 35.
            return amount + (AmountLevelScale * playerLevel);
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // Builds a fresh instance, so later changes to this ability's public AmountLevelScale
            // do not reach the clone.
            return new HealAllAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
