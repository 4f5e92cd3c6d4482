/*
 * Two card categories, Guildians (0) and Quests (1).
 */
namespace CardCollection
{
    public enum CardCategoryType
    {
        Guildians,
        Quests
    }
}
