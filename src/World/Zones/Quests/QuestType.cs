/*
 * Quest categories; All is explicitly zero, the default, and MiniBoss is last at five.
 */
namespace World.Zones.Quests
{
    public enum QuestType
    {
        All = 0,
        Battle,
        Boss,
        Explore,
        Special,
        MiniBoss,
    }
}
