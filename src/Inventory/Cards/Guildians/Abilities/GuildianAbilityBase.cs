/*
 * Abstract base for every guildian ability. It holds the base amount, its per-level scale and the
 * owning guildian model. Each subclass supplies the name, the ability type, the application type,
 * the buff effect type, the leveled-amount formula and a Clone for a new owner.
 */
using Inventory.Buffs;
using Inventory.Guildians;

namespace Inventory.Cards.Guildians.Abilities
{
    public abstract class GuildianAbilityBase
    {
        /// <summary>
        /// Nothing in this class assigns this field, so it stays 0 until other code writes to it.
        /// </summary>
        public double BuffedAndLeveledAmount;
        protected double amount;
        public float AmountLevelScale;
        protected GuildianItemModel ownerGuildianItemModel;

        public abstract string Name { get; }
        public abstract GuildianAbilityType GuildianAbilityType { get; }
        public abstract GuildianAbilityApplicationType GuildianAbilityApplicationType { get; }
        public abstract BuffEffectType BuffEffectType { get; }

        public GuildianAbilityBase(double amount, float amountLevelScale, GuildianItemModel ownerGuildianItemModel)
        {
            this.amount = amount;
            this.AmountLevelScale = amountLevelScale;
            this.ownerGuildianItemModel = ownerGuildianItemModel;
        }

        public abstract double GetLeveledAmount(int playerLevel);

        public abstract GuildianAbilityBase Clone(GuildianItemModel newOwnerGuildianItemModel);
    }
}
