/*
 * Defines a multiplicative ability with a Default buff effect type whose amount rises linearly
 * with player level. Clone binds an equal copy to another owner model.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class NodeXpBoostAbility : GuildianAbilityBase
    {
        public NodeXpBoostAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "XP Boost"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.XpBoost; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Multiplicative; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // Example: amount 1, scale 0.5 and level 4 give 1 + 2 = 3.
            return amount + (AmountLevelScale * playerLevel);
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // The copy keeps this ability's current amount and public AmountLevelScale.
            return new NodeXpBoostAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
