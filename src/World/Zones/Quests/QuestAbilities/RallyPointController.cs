/*
 * Rally Point ability, marked as a Pre-turn ability. It does no per-turn progress or recharge
 * work. It counts as completed only by comparing the quest's level with the number of registered
 * guildians.
 */
using UnityEngine;
using World.Zones.Guildians;

namespace World.Zones.Quests.QuestAbilities {
    public class RallyPointController : QuestAbilityControllerBase {

        public RallyPointController() {
            QuestAbilityTurnType = QuestAbilityTurnType.Pre;
        }

        public override string Name {
            get { return "Rally Point"; }
        }

        public override string Description {
            get { return "Groups your guildians together."; }
        }

        public override Color Color {
            get { return new Color(0.5f, 0.6f, 1f, 1f); }
        }

        public override bool DoAbilityProgress (GuildianZoneController guildianZoneController) {
			// Always false, so progress steps never report anything for this ability.
			return false;
        }

        public override void DoAbilityRecharge (GuildianZoneController guildianZoneController) {}

        public override bool IsAbilityCompleted () {
            // Completed once registered guildians reach the quest level. For example, level 3
            // needs 3 or more, and level 0 is met by any count of 0 or more. QuestModel and
            // GuildianCollection must be assigned before this is called.
            return QuestModel.Level <= GuildianCollection.NumGuildiansRegistered;
        }
    }
}
