/*
 * Defines a proc ability with a Default buff effect type whose amount does not change with player
 * level. Clone copies the amount and level scale onto a new owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class CriticalAttackAbility : GuildianAbilityBase
    {
        public CriticalAttackAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Critical Strike"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.CriticalAttack; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Proc; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // The level argument plays no part: an amount of 0.2 returns 0.2 at level 1 or at
            // level 50.
            return amount;
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // The clone's BuffedAndLeveledAmount starts at 0, since the constructor does not copy
            // it.
            return new CriticalAttackAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
