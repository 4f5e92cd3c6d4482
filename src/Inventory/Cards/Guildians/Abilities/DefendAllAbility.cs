/*
 * Defines an additive ability with a Default buff effect type whose amount grows linearly with
 * player level. Clone builds an identical ability bound to another owner model.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class DefendAllAbility : GuildianAbilityBase
    {
        public DefendAllAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Defend All"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.DefendAll; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Additive; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // The float product is widened to double before the add. Example: amount 5, scale 0.25
            // and level 40 give 5 + 10 = 15.
            return amount + (AmountLevelScale * playerLevel);
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            return new DefendAllAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
