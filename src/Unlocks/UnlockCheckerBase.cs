/*
 * Holds the registered conditions of one unlock type and reports them when they are met.
 * Subclasses read unlockConditions, collect matches and call
 * unregisterAndDispatchCompletedUnlocks. That method flags each match, drops it from the list and
 * raises UnlocksCompleted once with the whole batch.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using World;
using World.Zones;
using World.Zones.Guildians;

namespace Unlocks
{
	public abstract class UnlockCheckerBase
	{
		public event Action<List<UnlockCondition>> UnlocksCompleted;

		public UnlockType UnlockType { get; private set; }

		protected List<UnlockCondition> unlockConditions = new List<UnlockCondition>();

		protected UnlockCheckerBase(UnlockType unlockType)
		{
			UnlockType = unlockType;
		}

		public void RegisterUnlockCondition(UnlockCondition unlockCondition)
		{
			if(unlockCondition.UnlockType != UnlockType)
			{
				throw new Exception("Invalid UnlockCondition specified.  Must be of type: " + UnlockType.ToString());
			}
			// IndexOf compares with Equals, which UnlockCondition does not override, so only the
			// same instance counts as a duplicate.
			if(unlockConditions.IndexOf(unlockCondition) != -1)
			{
				throw new Exception("Unlock already registered.");
			}
			unlockConditions.Add(unlockCondition);
		}

		private void unregisterUnlockCondition(UnlockCondition unlockCondition)
		{
			if (unlockCondition.UnlockType != UnlockType)
			{
				throw new Exception("Invalid UnlockCondition specified.  Must be of type: " + UnlockType.ToString());
			}
			unlockConditions.Remove(unlockCondition);
		}

		protected void unregisterAndDispatchCompletedUnlocks(List<UnlockCondition> completedunlocks)
		{
			for (int i = 0; i < completedunlocks.Count; i++)
			{
				// IsUnlocked is set before removal, so event subscribers see every condition in
				// the batch already flagged.
				completedunlocks[i].IsUnlocked = true;
				unregisterUnlockCondition(completedunlocks[i]);
			}
			if (UnlocksCompleted != null)
			{
				UnlocksCompleted.Invoke(completedunlocks);
			}
		}

		public abstract void ForceUnlocksCheck();
	}
}
