/*
 * Finds the zones directly linked to the current zone through zone keys that are unlocked by
 * completing a quest. It adds a quick-navigation entry for each of these zones, starts the reveal
 * tween, and passes the created entries to the completion callback. The links come from all zone
 * keys in the catalog, while each entry's locked flag depends on whether the player's inventory
 * holds that zone's key. Execute runs synchronously and calls the callback once, even when it
 * creates no entries.
 */
using DIFramework;
using Inventory;
using Inventory.ZoneKeys;
using Player;
using System;
using System.Collections.Generic;
using UnityEngine;
using Unlocks;
using World;
using World.Zones;

namespace UI.Zone.Commands
{
	public class SetupAndRevealQuickNavCMD
	{
		private ZoneQuickNavView zoneQuickNavView;
		private ZoneModel currentZoneModel;
		private Action<List<ZoneQuickNavListElemView>> onCompleteHandler;

		private WorldModel worldModel;
		private CatalogModel catalogModel;
		private InventoryModel playerInventoryModel;

		public SetupAndRevealQuickNavCMD(ZoneQuickNavView zoneQuickNavView, ZoneModel currentZoneModel, Action<List<ZoneQuickNavListElemView>> onCompleteHandler) //Dependency(zoneQuickNavView), Argument(currentZone)
		{
			this.zoneQuickNavView = zoneQuickNavView;
			this.currentZoneModel = currentZoneModel;
			this.onCompleteHandler = onCompleteHandler;

			worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		}

		public void Execute()
		{
			// Every zone key in the catalog defines a link, whether or not the player owns it.
			List<ItemModel> zoneKeyItems = catalogModel.GetAllItemsOfType<ZoneKeyItemModel>();
			List<ItemModel> playerOwnedZoneKeyItems = playerInventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();

			int currentZoneIndex = currentZoneModel.GetZoneIndexFromID();

			List<ZoneQuickNavListElemView> zoneQuickNavElemViews = new List<ZoneQuickNavListElemView>();

			Dictionary<string, ZoneModel> zoneModelLookup = new Dictionary<string, ZoneModel>();

			for (int i = 0; i < zoneKeyItems.Count; i++)
			{
				ZoneKeyItemModel zoneKeyItemModel = zoneKeyItems[i] as ZoneKeyItemModel;

				// Keys with no unlock condition, or with one other than QuestCompleted, are
				// skipped.
				if (zoneKeyItemModel.UnlockCondition == null 
					|| zoneKeyItemModel.UnlockCondition.UnlockType != UnlockType.QuestCompleted)
					continue;

				// The raw value of the first sub-type serves both as a zone ID suffix and, through
				// int.Parse, as a zone index.
				string questID = zoneKeyItemModel.UnlockCondition.UnlockConditionSubTypes[0].RawVal;

				// A key for the current zone points to the zone named by its raw value. For
				// example, if the current index is 2, a key with ZoneIndex 2 and value "3" adds
				// "zone3".
				if (zoneKeyItemModel.ZoneIndex == currentZoneIndex)
				{
					ZoneModel nextZoneModel = worldModel.GetZoneModelByID("zone" + questID);
					
					// The lookup keeps each zone to a single entry when several keys lead to it.
					if (!zoneModelLookup.ContainsKey(nextZoneModel.ID))
					{
						zoneModelLookup.Add(nextZoneModel.ID, nextZoneModel);

						bool playerOwnsKeyToZone = doesPlayerOwnKeyToZone(nextZoneModel.GetZoneIndexFromID(), playerOwnedZoneKeyItems);
						bool zoneLocked = !playerOwnsKeyToZone;
						// The displayed number is the zero-based list index plus one, so the first
						// zone in the list shows as 1.
						zoneQuickNavElemViews.Add(zoneQuickNavView.AddView(nextZoneModel.ZeroBasedListIndex + 1, nextZoneModel.zoneTitle, nextZoneModel.ID, Vector2.one, false, zoneLocked));
					}
				}
				else if (int.Parse(questID) == currentZoneIndex)
				{
					// Otherwise, a key whose value parses to the current index points back to the
					// key's own zone. For example, if the current index is 3, a key with ZoneIndex
					// 2 and value "3" adds "zone2". A value that is not an integer makes int.Parse
					// throw FormatException.
					ZoneModel prevZoneModel = worldModel.GetZoneModelByID("zone" + zoneKeyItemModel.ZoneIndex);

					if (prevZoneModel != null && !zoneModelLookup.ContainsKey(prevZoneModel.ID))
					{
						zoneModelLookup.Add(prevZoneModel.ID, prevZoneModel);

						bool playerOwnsKeyToZone = doesPlayerOwnKeyToZone(prevZoneModel.GetZoneIndexFromID(), playerOwnedZoneKeyItems);
						bool zoneLocked = !playerOwnsKeyToZone;
						zoneQuickNavElemViews.Add(zoneQuickNavView.AddView(prevZoneModel.ZeroBasedListIndex + 1, prevZoneModel.zoneTitle, prevZoneModel.ID, Vector2.one, true, zoneLocked));
					}
				}
			}

			zoneQuickNavView.PlayRevealTweenAfterDelay();

			// Runs after the reveal tween has been started, and the list may be empty.
			onCompleteHandler(zoneQuickNavElemViews);
		}

		private bool doesPlayerOwnKeyToZone(int zoneIndex, List<ItemModel> allPlayerOwnedZoneKeyItemModels)
		{
			// Ownership is decided only by a matching ZoneIndex, found with a linear scan of the
			// owned keys.
			for (int i = 0; i < allPlayerOwnedZoneKeyItemModels.Count; i++)
				if ((allPlayerOwnedZoneKeyItemModels[i] as ZoneKeyItemModel).ZoneIndex == zoneIndex)
					return true;

			return false;
		}

		private struct ZoneQuickNavElemSetupData
		{
			public bool IsNextZone;
			public bool IsLocked;
			public string ZoneID;
			public string ZoneName;
			public Vector2 Direction;
		}
	}
}
