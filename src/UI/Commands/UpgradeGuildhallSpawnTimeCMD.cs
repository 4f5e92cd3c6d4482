/*
 * Buys a shorter guildhall spawn time. While SpawnTurns is above its minimum, it drops by the
 * buy-multiple multiplier, the given cost is taken from the player's gold, and a purchase sound
 * plays.
 */
using BuyMultiple;
using DIFramework;
using Player;
using Sounds;
using World.Zones.Guildhalls;

namespace UI.Commands
{
	public class UpgradeGuildhallSpawnTimeCMD
	{
		private GuildhallModel guildhallModel;
		private double cost;
		private BuyMultipleController buyMultipleController;

		public UpgradeGuildhallSpawnTimeCMD(GuildhallModel guildhallModel, double cost)
		{
			this.guildhallModel = guildhallModel;
			this.cost = cost;

			buyMultipleController = AppContext.Container.GetRegisteredInstance<BuyMultipleController>();
		}

		public void Execute()
		{
			// Only the current value is compared with the minimum before subtracting the whole
			// multiplier.
			if (guildhallModel.SpawnTurns > guildhallModel.MinSpawnTurns)
			{
				guildhallModel.SpawnTurns -= buyMultipleController.Multiplier;
				AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel.GoldCurrencyAmount -= cost;

				SoundController.PlaySoundClip("Cash Spent");
			}
		}
	}
}
