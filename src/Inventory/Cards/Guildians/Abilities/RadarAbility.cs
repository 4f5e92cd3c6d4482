/*
 * Defines the "Radar" proc ability with a Default buff effect type. Its amount is fixed at
 * construction and ignores player level, and Clone re-binds it to another owner model.
 */
using Inventory.Guildians;
using UnityEngine;

namespace Inventory.Cards.Guildians.Abilities
{
    public class RadarAbility : GuildianAbilityBase
    {
        public RadarAbility(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel) : base(amount, amountLevelScale, ownerGuildianItemModel)
        {
        }

        public override string Name { get { return "Radar"; } }

        public override Inventory.Buffs.BuffEffectType BuffEffectType { get { return Buffs.BuffEffectType.Default; } }
        public override GuildianAbilityType GuildianAbilityType { get { return GuildianAbilityType.Radar; } }
        public override GuildianAbilityApplicationType GuildianAbilityApplicationType { get { return GuildianAbilityApplicationType.Proc; } }

        public override double GetLeveledAmount(int playerLevel)
        {
            // Always returns the base amount: 1 at level 1 is still 1 at level 70.
            return amount;
        }

        public override GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel)
        {
            // Only the amount, the scale and the new owner are copied.
            return new RadarAbility(this.amount, this.AmountLevelScale, newOwnerGuildianItemModel);
        }
    }
}
