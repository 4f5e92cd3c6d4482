/*
 * Builds lookup tokens from quest types; for example, QuestType.Boss gives "questtype.boss".
 */
using System;

namespace World.Zones.Quests {
    public class QuestConstants {
		public QuestConstants() {}

        public static string GetTokenForQuestType (QuestType questType) {
            return "questtype." + questType.ToString().ToLower();
        }
    }
}
