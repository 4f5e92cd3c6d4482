/*
 * Maps buff enums to localization tokens and display symbols, and maps label strings back to
 * effect types.
 */
using System.Collections.Generic;

namespace Inventory.Buffs
{
    public static class BuffConstants
    {
        public static string GetTokenForBuffEffectType(BuffEffectType buffEffectType)
        {
            // The token is the enum name lowercased, so MaxHitPoints yields
            // "buffeffecttype.maxhitpoints".
            return "buffeffecttype." + buffEffectType.ToString().ToLower();
        }

        public static string GetShortTokenForBuffEffectType(BuffEffectType buffEffectType)
        {
            // Same naming with a short segment added, e.g. "buffeffecttype.short.maxhitpoints".
            return "buffeffecttype.short." + buffEffectType.ToString().ToLower();
        }

        /// <summary>
        /// Multiplicative and Percent share "x"; indexing with any type not listed throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<BuffApplicationType, string> BUFF_APPLICATION_TYPE_TO_SYMBOL = new Dictionary<BuffApplicationType, string>()
        {
            { BuffApplicationType.Additive, "+" },
            { BuffApplicationType.Multiplicative, "x" },
            { BuffApplicationType.Percent, "x" }
        };

        /// <summary>
        /// Keys are matched case-sensitively with the default comparer, so "max hp" does not find
        /// MaxHitPoints.
        /// </summary>
        public static readonly Dictionary<string, BuffEffectType> BUFF_EFFECT_LABEL_TO_ENUM_MAP = new Dictionary<string, BuffEffectType>()
        {
            { "All Buff Targets", BuffEffectType.Default },
            { "Attack", BuffEffectType.Attack },
            { "Defense", BuffEffectType.Defense },
            { "Explore", BuffEffectType.Explore },
            { "Heal", BuffEffectType.Heal },
            { "Max HP", BuffEffectType.MaxHitPoints },
            { "Gold", BuffEffectType.GoldCurrency },
            { "Speed", BuffEffectType.Speed },
            { "Damage", BuffEffectType.DirectDamage },
            { "Experience", BuffEffectType.Experience }
        };
    }
}
