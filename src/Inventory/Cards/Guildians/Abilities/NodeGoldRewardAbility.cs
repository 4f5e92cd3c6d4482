/*
 * Defines a multiplicative ability with a Default buff effect type whose amount grows linearly
 * with player level. Clone binds an equal copy to another owner model.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class NodeGoldRewardAbility : GuildianAbilityBase
    {
        public NodeGoldRewardAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Gold Bonus"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.NodeGoldReward; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Multiplicative; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // Unlike the proc abilities, this one applies the level term. Example: amount 0.1,
            // scale 0.01 and level 50 give about 0.6, because the float product is widened to
            // double.
            return amount + (AmountLevelScale * playerLevel);
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            return new NodeGoldRewardAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
