/*
 * Completes tutorial-type unlock conditions whose named step the player has finished. It checks on
 * each completed step and on forced checks, and passes all met conditions together to the base
 * class.
 */
namespace Unlocks.Player
{
	using DIFramework;
	using global::Player;
	using System.Collections.Generic;
	using Tutorial;
	using Unlocks;

	public class TutorialStepUnlockChecker : UnlockCheckerBase
	{
		private PlayerModel playerModel;

		public TutorialStepUnlockChecker() : base(UnlockType.Tutorial)
		{
			this.playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			this.playerModel.TutorialProgressData.CompletedStep += this.checkUnlocks;
		}

		public override void ForceUnlocksCheck()
		{
			this.checkUnlocks();
		}

		void checkUnlocks()
		{
			List<UnlockCondition> completedUnlocks = null;

			for (int i = 0; i < unlockConditions.Count; i++)
			{
				UnlockCondition unlockCondition = unlockConditions[i];

				if (unlockCondition.IsUnlocked)
				{
					continue;
				}

				// UnlockAmount holds the TutorialStep as a number, so it is cast to int and then
				// to the enum.
				int tutorialStepDefinedInCondition = (int)unlockCondition.UnlockAmount;

				if (playerModel.TutorialProgressData.IsStepComplete((TutorialStep) tutorialStepDefinedInCondition))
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
