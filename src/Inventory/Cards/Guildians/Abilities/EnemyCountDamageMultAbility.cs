/*
 * Defines the "Chain Lightning" proc ability with a Default buff effect type. Its reported amount
 * is the fixed base amount, and Clone re-binds it to another owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class EnemyCountDamageMultAbility : GuildianAbilityBase
    {
        public EnemyCountDamageMultAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Chain Lightning"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.EnemyCountDamageMult; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Proc; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // The result does not depend on level: an amount of 1.5 is reported as 1.5 whatever
            // playerLevel is passed.
            return amount;
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // Only the amount, the level scale and the new owner carry over, so
            // BuffedAndLeveledAmount is left at 0 on the clone.
            return new EnemyCountDamageMultAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
