/*
 * Serializable pairing of a quest ability type with the parameters it uses.
 */
using System;

namespace World.Zones.Quests.QuestAbilities
{
    [Serializable]
    public struct QuestAbilityDataPair
    {
        public QuestAbilityType QuestAbilityType;
        public QuestAbilityParams QuestAbilityParams;
    }
}
