/*
 * Decides whether a zone is locked and, if so, fills ZoneLockedPageView with the conditions that
 * unlock it. A zone counts as unlocked when the player's inventory holds any zone key whose
 * ZoneIndex matches. Otherwise every catalog key for that zone with exactly two unlock sub-types
 * becomes one condition naming a zone and a node.
 */
using Inventory;
using Inventory.ZoneKeys;
using System.Collections.Generic;
using World;
using World.Zones;

using CatalogModel = Inventory.CatalogModel;
using DIFramework;
using Player;

namespace UI.WorldMap.ZoneDetails.Pages
{
	public class ZoneLockedPageController
	{
		private ZoneLockedPageView zoneLockedPageView;

		private InventoryModel playerInventoryModel;
		private CatalogModel catalogModel;
		private WorldModel worldModel;

        private List<string> unlockConditionNodes = new List<string>();
        private List<string> unlockConditionZoneNames = new List<string>();

		public ZoneLockedPageController(ZoneLockedPageView zoneLockedPageView)
		{
			this.zoneLockedPageView = zoneLockedPageView;
			this.playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			this.catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			this.worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
		}

		public bool CheckZoneLocked(ZoneModel zoneModel)
		{
			List<ItemModel> playerKeys = this.playerInventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();
			int zoneIndex = zoneModel.GetZoneIndexFromID();
			bool unlocked = false;
			for (int i = 0; i < playerKeys.Count; i++)
			{
				if ((playerKeys[i] as ZoneKeyItemModel).ZoneIndex == zoneIndex)
				{
					unlocked = true;
					break;
				}
			}

			// Returns early without touching the view, so the locked page keeps its last
			// conditions.
			if (unlocked)
				return false;

            // The lists are fields reused across calls and are cleared here so conditions from a
            // previous zone do not carry over.
            unlockConditionNodes.Clear();
            unlockConditionZoneNames.Clear();

			List<ItemModel> zoneKeys = this.catalogModel.GetAllItemsOfType<ZoneKeyItemModel>();
			for (int i = 0; i < zoneKeys.Count; i++)
			{
                ZoneKeyItemModel keyModel = zoneKeys[i] as ZoneKeyItemModel;
				if (keyModel.ZoneIndex == zoneIndex
                    && keyModel.UnlockCondition.UnlockConditionSubTypes != null
                    && keyModel.UnlockCondition.UnlockConditionSubTypes.Length == 2)
				{
                    // The first sub-type is a zone number looked up as zone plus that number, e.g.
                    // 2 gives zone2; the second is a zero-based node number shown one higher, e.g.
                    // 4 shows as 5. int.Parse throws on non-numeric text.
                    int zoneID = int.Parse(keyModel.UnlockCondition.UnlockConditionSubTypes[0].RawVal);
                    unlockConditionZoneNames.Add(this.worldModel.GetZoneModelByID("zone" + zoneID).zoneTitle);
                    unlockConditionNodes.Add((int.Parse(keyModel.UnlockCondition.UnlockConditionSubTypes[1].RawVal) + 1).ToString());
				}
			}

            this.zoneLockedPageView.AddConditionsFromKeys(unlockConditionNodes, unlockConditionZoneNames);
			return true;
		}
	}
}
