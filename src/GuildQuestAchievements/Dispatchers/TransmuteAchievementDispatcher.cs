/*
 * Completes transmute achievements when the forge service grants a forged item. It looks up the
 * granted item in the catalog and completes every uncompleted TransmuteCard model whose Requrement
 * matches the item's rarity. It has no forced check.
 */
using System;
using Inventory;
using Net.Services.Inventory;
using DIFramework;
namespace GuildQuestAchievements.Dispatchers
{
	public class TransmuteAchievementDispatcher : GuildQuestAchievementDispatcherBase
	{
		public override string DataResourceSubFolder { get{ return "Transmute/"; } }

		public override void ForceCheckAchievements () {}
		private CatalogModel catalogModel;

		public TransmuteAchievementDispatcher()
		{
			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			ForgeService forgeService = AppContext.Container.GetRegisteredInstance<ForgeService>();
			forgeService.ForgedItemGranted += OnTransmuteSuccess;
		}

		public void OnTransmuteSuccess(string transmutedItemID, string transmutedItemInstanceID)
		{
			ItemModel transmutedItem = catalogModel.GetItemByID(transmutedItemID);
			for(int i = 0; i < AchievementModels.Count; i++)
			{
				// Requrement holds a rarity as an int. Only models whose value equals the granted
				// item's RarityType cast to int are completed.
				if(!AchievementModels[i].completed && AchievementModels[i].AchievementActionType == AchievementActionType.TransmuteCard &&
					AchievementModels[i].Requrement == (int)transmutedItem.RarityType)
				{
					dispatchUpdate(AchievementModels[i]);
					AchievementModels[i].completed = true;
				}
			}
		}
	}
}
