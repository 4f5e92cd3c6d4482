/*
 * Defines an additive ability with a Default buff effect type whose amount scales with player
 * level. Clone copies its numbers to a new owner model.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class ExploreAllAbility : GuildianAbilityBase
    {
        public ExploreAllAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Explore All"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.ExploreAll; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Additive; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // The amount grows linearly with level. Example: amount 2, scale 0.5 and level 30 give
            // 2 + 15 = 17; level 0 returns the bare amount.
            return amount + (AmountLevelScale * playerLevel);
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            return new ExploreAllAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
