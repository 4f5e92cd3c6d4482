/*
 * Holds one guildian's data entirely as strings: hit points, attack, defense and exploration, each
 * with a level-scale field, plus the ability list, the amounts and the amount scales. Every field
 * must be parsed before use.
 */
namespace Inventory.Guildians
{
    public class GuildianItemModelRaw
    {
        public string GuildianType;
        public string HitPoints;
        public string HitPointsLevelScale;
        public string Attack;
        public string AttackLevelScale;
        public string Defense;
        public string DefenseLevelScale;
        public string Exploration;
        public string ExplorationLevelScale;
        public string GuildianAbilities;
        public string AbilityAmounts;
        public string AbilityAmountLevelScales;
    }
}
