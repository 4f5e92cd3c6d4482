/*
 * Defines the "Battle DMG." additive ability with an Attack buff effect type. Its leveled amount
 * is the owner model's leveled, star-point attack plus its own linear level bonus. Clone copies
 * every constructor argument onto a new owner.
 */
using Inventory.Guildians;

namespace Inventory.Cards.Guildians.Abilities
{
    public class NonBossAttackAbility : GuildianAbilityBase
    {
        /// <summary>
        /// Only passed back through Clone; the amount formula reads attack from the owner model.
        /// </summary>
        double guildianAttack;
        float guildianAttackLevelScale;

        public NonBossAttackAbility(double amount, float amountLevelScale, double guildianAttack, float guildianAttackLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
            this.guildianAttack = guildianAttack;
            this.guildianAttackLevelScale = guildianAttackLevelScale;
        }

        public override string Name { get { return "Battle DMG."; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Attack; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.NonBossAttack; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Additive; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // Example: owner attack 100, amount 5, scale 0.5 and level 10 give 100 + 5 + 5 = 110.
            // The owner must not be null here.
            return ownerGuildianItemModel.GetLeveledAndStarPointAttack(playerLevel) + (amount + (AmountLevelScale * playerLevel));
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            return new NonBossAttackAbility(this.amount, this.AmountLevelScale, this.guildianAttack, this.guildianAttackLevelScale, newOwnerGuildianItemModel);
        }
    }
}
