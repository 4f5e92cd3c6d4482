namespace Unlocks
{
    public enum UnlockType
    {
        /// <summary>
        /// None is -1 so the first real type, GoldPurchase, keeps value zero.
        /// </summary>
        None = -1,
        GoldPurchase,
        GoldInBank,
        QuestNodeLevel,    // Must be level n in the quest node x.
        Level,              // Player must be Level N
        QuestCompleted,     // Must've completed some x number of quests.
        Tutorial,
    }
}
