/*
 * Completes level-type unlock conditions once the player's level reaches the level each condition
 * names. It checks on every level update and on a forced check. All newly met conditions are
 * collected and passed together to the base class for removal and dispatch.
 */
namespace Unlocks.Player
{
	using System.Collections.Generic;
	using DIFramework;
	using global::Player;
	using Unlocks;

	public class PlayerLevelUnlockChecker : UnlockCheckerBase
    {
        private PlayerModel playerModel;

        public PlayerLevelUnlockChecker() : base(UnlockType.Level)
        {
            this.playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            this.playerModel.PlayerLevelModel.LevelUpdated += this.checkUnlocks;
        }

        public override void ForceUnlocksCheck()
        {
            this.checkUnlocks(this.playerModel.PlayerLevelModel.Level);
        }

        void checkUnlocks(double newLevel)
        {
            // The list is created only when something completes, so a check with no new unlocks
            // allocates nothing and dispatches nothing.
            List<UnlockCondition> completedUnlocks = null;

            for (int i = 0; i < this.unlockConditions.Count; i++)
            {
                UnlockCondition unlockCondition = this.unlockConditions[i];

                if (unlockCondition.IsUnlocked)
                {
                    continue;
                }

                int levelDefinedInCondition = (int)unlockCondition.UnlockAmount - 1;    // "UnlockAmount" defines the level as 1 we need it as zero based.
                
                // UnlockAmount 5 gives a threshold of 4, so the condition completes once the
                // zero-based level reaches 4 or more.
                if (newLevel >= levelDefinedInCondition)
                {
                    if (completedUnlocks == null)
                    {
                        completedUnlocks = new List<UnlockCondition>();
                    }

                    completedUnlocks.Add(unlockCondition);
                }
            }

            if (completedUnlocks != null)
            {
                this.unregisterAndDispatchCompletedUnlocks(completedUnlocks);
            }
        }
    }
}
