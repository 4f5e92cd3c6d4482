/*
 * Raises an active quest by a given number of levels and charges a gold cost that the caller
 * supplies; this command works out no price of its own.
 */
using System;
using Prestige;
using Player;
using World.Zones.Quests;
using Inventory;
using Sounds;
using DIFramework;

namespace UI.Commands
{
	public class PurchaseQuestUpgradeCMD
	{
		private QuestModel questModel;

		private int levelsToAdd;
		private double cost;
		private PrestigeMultipliersSet zonePrestigeMultipliersSet;
		private InventoryModel playerInventoryModel;

		public PurchaseQuestUpgradeCMD (QuestModel questModel, int levelsToAdd, double cost, PrestigeMultipliersSet zonePrestigeMultipliersSet)
		{
			this.questModel = questModel;
			this.levelsToAdd = levelsToAdd;
			this.cost = cost;
			this.zonePrestigeMultipliersSet = zonePrestigeMultipliersSet;
			// The inventory is resolved when the command is built, not in Execute.
			playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		}

		public void Execute ()
		{
			// Example: at level 10 with levelsToAdd 5, the quest is set to level 15 and the zone
			// multipliers are applied again.
			questModel.SetLevelAndPrestigeMultipliersSet (questModel.Level + levelsToAdd, zonePrestigeMultipliersSet);
			playerInventoryModel.GoldCurrencyAmount -= cost;
			SoundController.PlaySoundClip ("Cash Spent");
		}
	}
}
