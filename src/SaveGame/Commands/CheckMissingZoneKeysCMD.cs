using System.Collections.Generic;
using Inventory;
using Inventory.ZoneKeys;
using Player;
using Unlocks;
using UnityEngine;
using World;
using World.Zones;

namespace SaveGame.Commands
{
	/// <summary>
	/// For each quest-unlocked zone key the player lacks, makes the unlocking quest ready again so
	/// the key can still be earned.
	/// </summary>
	public class CheckMissingZoneKeysCMD
	{
		private WorldModel worldModel;
		private InventoryModel playerInventoryModel;
		private CatalogModel catalogModel;
			
		public CheckMissingZoneKeysCMD()
		{
			worldModel = DIFramework.AppContext.Container.GetRegisteredInstance<WorldModel>();
			playerInventoryModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			catalogModel = DIFramework.AppContext.Container.GetRegisteredInstance<CatalogModel>();
		}

		public void Execute()
		{
			List<ItemModel> zoneKeyModels = catalogModel.GetAllItemsOfType<ZoneKeyItemModel>();

			for (int i = 0; i < zoneKeyModels.Count; i++)
			{
				ItemModel itemModel = zoneKeyModels[i];
                
				// Only keys absent from the inventory need a correction.
				if (playerInventoryModel.GetItemByID(itemModel.ID) == null)
				{
					ZoneKeyItemModel zoneKeyModel = itemModel as ZoneKeyItemModel;

					if (zoneKeyModel.UnlockCondition.UnlockType != UnlockType.QuestCompleted)
					{
						continue;
					}

					// Get zone index and quest index from Zone Key item
					int zoneIndex = int.Parse(zoneKeyModel.UnlockCondition.UnlockConditionSubTypes[0].RawVal);
					// The first two unlock sub-types hold the zone index and the quest index as
					// text; int.Parse throws if either is not a number.
					int questIndex = int.Parse(zoneKeyModel.UnlockCondition.UnlockConditionSubTypes[1].RawVal);

					// Go through Zones to find zone with index
					for (int j = 0; j < worldModel.ActiveZoneModels.Count; j++)
					{
						ZoneModel zone = worldModel.ActiveZoneModels[j];

						if (zone.ZeroBasedListIndex == zoneIndex)
						{
							// Found index of zone, find quest within zone
							for (int k = 0; k < zone.AllQuestNodeModelsInZone.Count; k++)
							{	
								World.Zones.Quests.QuestNodeModel nodeModel = zone.AllQuestNodeModelsInZone[k];

								if (nodeModel.ZoneBasedIndex == questIndex)
								{
									World.Zones.Quests.QuestModel quest = nodeModel.CurrentQuestModel;
									
									// Setting elapsed turns to the full recharge length finishes
									// the recharge; an empty node is left alone.
									if (quest != null && quest.IsRecharging)
									{
										// Make sure quest is set to ready and not actively recharging
										quest.SetRechargeTurnsElapsed(quest.RechargeTurns);
									}

									// Break out of quest loop
									break;
								}
							}

							// Break out of zone loop because we found match
							break;
						}
					}
				}
			}
		}
	}
}
