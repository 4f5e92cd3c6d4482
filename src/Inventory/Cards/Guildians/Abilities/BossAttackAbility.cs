/*
 * Defines an additive attack ability whose buff effect type is Attack. Its leveled amount adds the
 * owning guildian model's leveled, star-point attack to its own level-scaled bonus. Clone rebuilds
 * it with the same numbers for another owner.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class BossAttackAbility : GuildianAbilityBase
    {
        /// <summary>
        /// Set by the constructor and passed on unchanged by Clone; GetLeveledAmount takes its
        /// attack from the owner model instead.
        /// </summary>
        double guildianAttack;
        float guildianAttackLevelScale;

        public BossAttackAbility(double amount, float amountLevelScale, double guildianAttack, float guildianAttackLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
            this.guildianAttack = guildianAttack;
            this.guildianAttackLevelScale = guildianAttackLevelScale;
        }

        public override string Name { get { return "Boss DMG."; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Attack; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.BossAttack; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Additive; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // Example: amount 10, AmountLevelScale 0.5 and level 20 give the owner's attack + 20.
            // A null owner makes this call throw.
            return ownerGuildianItemModel.GetLeveledAndStarPointAttack(playerLevel) + (amount + (AmountLevelScale * playerLevel));
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            return new BossAttackAbility(this.amount, this.AmountLevelScale, this.guildianAttack, this.guildianAttackLevelScale, newOwnerGuildianItemModel);
        }
    }
}
