/*
 * Groups guildian constants: ascension limits and resource naming, localization token prefixes for
 * ability names and descriptions, and per-stat tables of long-name tokens, short-name tokens and
 * inline sprite glyphs. It also has a helper that builds a guildian type's name token.
 */
using System.Collections.Generic;
using Inventory.Cards.Guildians.Abilities;
using UnityEngine;
using Utils;

namespace Inventory.Guildians
{
    public static class GuildianItemConstants
    {
        // Ascension Constants
        public const int ZERO_BASED_ASCENSION_STATES_MAX_INDEX = 4;
        public const int NUM_UPGRADES_PER_ASCENSION = 5;
        public const int ZERO_BASED_ASCENSION_CAP = 4;
        public const string ASCENSION_STATE_RESOURCE_PATH = "Guildians/";
        public const string ASCENSION_STATE_PREFIX = "ascstate";

        // Ability Name / Description Token Prefixes
        public const string GUILDIAN_ABILITY_NAME_TOKEN_PREFIX = "global.guildianability.name.";
        public const string GUILDIAN_ABILITY_DESCRIPTION_TOKEN_PREFIX = "global.guildianability.description.";

        /// <summary>
        /// Each table holds the same four stats, and Adventure maps to explore tokens. Indexing
        /// with a GuildianStat that is not listed throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<GuildianStat, string> GUILDIAN_STAT_TO_LONG_NAME_TOKEN = new Dictionary<GuildianStat, string>()
        {
            { GuildianStat.MaxHealth, "global.guildian.stats.maxhealth.long" },
            { GuildianStat.Attack, "global.guildian.stats.attack.long" },
            { GuildianStat.Defense, "global.guildian.stats.defense.long" },
            { GuildianStat.Adventure, "global.guildian.stats.explore.long" }
        };

        public static Dictionary<GuildianStat, string> GUILDIAN_STAT_TO_SHORT_NAME_TOKEN = new Dictionary<GuildianStat, string>()
        {
            { GuildianStat.MaxHealth, "global.guildian.stats.maxhealth.short" },
            { GuildianStat.Attack, "global.guildian.stats.attack.short" },
            { GuildianStat.Defense, "global.guildian.stats.defense.short" },
            { GuildianStat.Adventure, "global.guildian.stats.explore.short" }
        };

        /// <summary>
        /// The values are rich-text sprite tags, not localization tokens.
        /// </summary>
        public static Dictionary<GuildianStat, string> GUILDIAN_STAT_TO_GLYPH = new Dictionary<GuildianStat, string>()
        {
            { GuildianStat.MaxHealth, "<sprite name=MaxHitPoints>" },
            { GuildianStat.Attack, "<sprite name=Attack>" },
            { GuildianStat.Defense, "<sprite name=Defense>" },
            { GuildianStat.Adventure, "<sprite name=Explore>" }
        };

        public static string GetGuidianNameTokenFromType(GuildianType guildianType)
        {
            // Lowercases the enum name using the current culture, so a value named AbcDef gives
            // guildiantype.abcdef. Because ToLower depends on culture, the result can differ under
            // cultures such as Turkish.
            return "guildiantype." + guildianType.ToString().ToLower();
        }
    }
}
