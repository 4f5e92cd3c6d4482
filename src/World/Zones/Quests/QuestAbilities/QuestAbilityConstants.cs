/*
 * Maps each QuestAbilityType to its controller class and returns a new instance on every call, so
 * two quests using the same ability never share controller state. Any enum value without a case
 * throws, so each new ability type needs a matching case here.
 */
using System;

namespace World.Zones.Quests.QuestAbilities {
    public static class QuestAbilityConstants {

        public static QuestAbilityControllerBase GetQuestAbilityControllerFromType (QuestAbilityType questAbilityType) {
            switch (questAbilityType) {
                case QuestAbilityType.NoGuildianRegenPercentageAbility:
                    return new NoGuildianRegenPercentAbilityController();
                case QuestAbilityType.AlwaysRegenPercentageAbility:
                    return new AlwaysRegenPercentAbilityController();
                case QuestAbilityType.PoisonGuildianAbilityController:
                    return new PoisonGuildianAbilityController();
                case QuestAbilityType.DisableGuildianAbilities:
                    return new DisableGuildiansAbilityController();
                case QuestAbilityType.HealAllGuildians:
                    return new HealAllGuildiansController();
                case QuestAbilityType.RallyPoint:
                    return new RallyPointController();
                default:
                    // Also reached for integers cast to QuestAbilityType that match no named
                    // value.
                    throw new Exception("Unhandled quest ability type: " + questAbilityType);
            }
        }
    }
}
