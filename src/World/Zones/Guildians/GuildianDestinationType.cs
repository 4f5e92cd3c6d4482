/*
 * Guildian destination kinds; None is zero, so it is the default value.
 */
namespace World.Zones.Guildians
{
    public enum GuildianDestinationType
    {
        None,
        GuildHall,
        City,
        QuestNode,
    }
}
