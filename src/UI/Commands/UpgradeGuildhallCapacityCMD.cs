/*
 * Buys more guildhall capacity. While capacity is below its maximum, it rises by the buy-multiple
 * multiplier, the given cost is taken from the player's gold, and a purchase sound plays.
 */
using BuyMultiple;
using DIFramework;
using Player;
using Sounds;
using World.Zones.Guildhalls;

namespace UI.Commands
{
	public class UpgradeGuildhallCapacityCMD
	{
		private GuildhallModel guildhallModel;
		private double cost;
		private BuyMultipleController buyMultipleController;

		public UpgradeGuildhallCapacityCMD(GuildhallModel guildhallModel, double cost)
		{
			this.guildhallModel = guildhallModel;
			this.cost = cost;

			// Read once here, so later Execute calls use this same multiplier instance.
			buyMultipleController = AppContext.Container.GetRegisteredInstance<BuyMultipleController>();
		}

		public void Execute()
		{
			if (guildhallModel.CurrentCapacity < guildhallModel.MaxCapacity)
			{
				guildhallModel.CurrentCapacity += buyMultipleController.Multiplier;
				AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel.GoldCurrencyAmount -= cost;

				SoundController.PlaySoundClip("Cash Spent");
			}
		}
	}
}
