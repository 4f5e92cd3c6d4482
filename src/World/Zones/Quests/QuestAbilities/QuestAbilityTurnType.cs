/*
 * Turn phases are valued Pre 0, Post 1, During 2, so During is numerically last.
 */
namespace World.Zones.Quests.QuestAbilities
{
    public enum QuestAbilityTurnType
    {
        Pre,
        Post,
        During
    }
}
