/*
 * Removes expired item buffs about every 0.3 seconds of unscaled time, by hooking the shared
 * UpdateDispatcher's Updated event at construction.
 */
using DIFramework;
using UnityEngine;
using UpdateDispatch;

namespace Player
{
	public class BuffTimersController
	{
		private const float UPDATE_FREQ_SEC = 0.3f;

		private PlayerModel playerModel;
		private UpdateDispatcher updateDispatcher;
		private float updateTimeElapsed = 0;

		public BuffTimersController(PlayerModel playerModel)
		{
			this.playerModel = playerModel;
			this.updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
			this.updateDispatcher.Updated += onUpDated;
		}

		private void onUpDated()
		{
			this.updateTimeElapsed += Time.unscaledDeltaTime;

			if(this.updateTimeElapsed < UPDATE_FREQ_SEC)
			{
				return;
			}

			// Subtracting keeps the overshoot, so a 0.5-second frame leaves 0.2 toward the next
			// check instead of resetting to zero.
			this.updateTimeElapsed -= UPDATE_FREQ_SEC;

			this.playerModel.ActiveItemBuffsCollection.RemoveExpired();
		}
	}
}
