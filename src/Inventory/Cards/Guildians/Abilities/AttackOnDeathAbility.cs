/*
 * Defines a guildian ability with a fixed display name, the default buff effect type and full
 * application at all times.
 */
using Inventory.Guildians;
using Inventory.Buffs;

namespace Inventory.Cards.Guildians.Abilities
{
    public class AttackOnDeathAbility : GuildianAbilityBase
    {
        public AttackOnDeathAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name
        {
            get
            {
                return "Final Strike";
            }
        }

        public override BuffEffectType BuffEffectType
        {
            get
            {
                return BuffEffectType.Default;
            }
        }

        public override GuildianAbilityType GuildianAbilityType
        {
            get
            {
                return GuildianAbilityType.AttackOnDeath;
            }
        }

        public override GuildianAbilityApplicationType GuildianAbilityApplicationType
        {
            get
            {
                return GuildianAbilityApplicationType.AlwaysAppliedInFull;
            }
        }

        /// <summary>
        /// Ignores playerLevel and the level scale, returning the base amount unchanged at every
        /// level.
        /// </summary>
        public override double GetLeveledAmount(int playerLevel)
        {
            return amount;
        }

        /// <summary>
        /// Copies the amount and level scale into a new instance bound to the new owner.
        /// </summary>
        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            return new AttackOnDeathAbility(amount, AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
