/*
 * Starts a quest on a quest node. The quest model is reset and set as the node's current quest at
 * level 0 with the node's zone prestige multipliers. Its InitialCost is then taken from the
 * player's gold and the purchase sound plays.
 */
using System;
using Prestige;
using Player;
using World.Zones.Quests;
using World;
using Sounds;
using DIFramework;

namespace UI.Commands
{
	public class PurchaseQuestCMD
	{
		private QuestNodeModel questNodeModel;
		private QuestModel questModel;

		public PurchaseQuestCMD (QuestNodeModel questNodeModel, QuestModel questModel)
		{
			this.questNodeModel = questNodeModel;
			this.questModel = questModel;
		}

		public void Execute ()
		{
			questModel.Reset ();
			questNodeModel.CurrentQuestModel = questModel;
			questNodeModel.CurrentQuestModel.SetLevelAndPrestigeMultipliersSet (0, questNodeModel.ZonePrestigeMultipliersSet);

			AppContext.Container.GetRegisteredInstance<PlayerModel> ().InventoryModel.GoldCurrencyAmount -= questModel.InitialCost;
			
			SoundController.PlaySoundClip ("Cash Spent");
		}
	}
}
