/*
 * Tracks which guildians the player did not own when watching began, and queues newly earned ones
 * for a details popup. StartInventoryWatch gives each catalog guildian missing from the inventory
 * an empty slot and subscribes to ItemAdded. The ItemAdded handler fills a slot when a matching
 * guildian arrives, and ForceAddGuildianDetailsToShow fills or creates a slot directly.
 * ShowNewGuildians opens details for each filled slot and then drops it.
 */
using UnityEngine;
using DIFramework;
using Inventory;
using Inventory.Guildians;
using System.Collections.Generic;
using UI.Commands;

namespace Inventory.Cards.Guildians {
	public class PlayerEarnedNewGuildianController {
		private InventoryModel playerInventoryModel;
		/// <summary>
		/// Keys are guildian types still to be announced. A null value means not yet earned; a
		/// non-null value means earned and waiting for ShowNewGuildians.
		/// </summary>
		private Dictionary<GuildianType, GuildianItemModel> missingPlayerItems = new Dictionary<GuildianType, GuildianItemModel>();

		public PlayerEarnedNewGuildianController() {
			
		}
		
		public void StartInventoryWatch (InventoryModel inventoryModel) {
			this.playerInventoryModel = inventoryModel;
			
			CatalogModel catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			List<ItemModel> guildianCatalogModels = catalogModel.GetAllItemsOfType<GuildianItemModel>();
			for (int i = 0; i < guildianCatalogModels.Count; i++) {
				// Each catalog guildian type must be unique here, because Dictionary.Add throws on
				// a repeated key.
				if (this.playerInventoryModel.GetItemByID(guildianCatalogModels[i].ID) == null) {
					GuildianItemModel guildianItemModel = guildianCatalogModels[i] as GuildianItemModel;
					this.missingPlayerItems.Add(guildianItemModel.GuildianType, null);
				}
			}
			
			this.playerInventoryModel.ItemAdded += this.OnPlayerInventoryItemAdded;
		}
		
		private void OnPlayerInventoryItemAdded (ItemModel newPlayerItem) {
			GuildianItemModel guildianItemModel = newPlayerItem as GuildianItemModel;
			// Types not in the dictionary are ignored: those owned at watch start and those
			// already shown.
			if (guildianItemModel != null && this.missingPlayerItems.ContainsKey(guildianItemModel.GuildianType)) {
				this.missingPlayerItems[guildianItemModel.GuildianType] = guildianItemModel;
			}
		}

		public void ForceAddGuildianDetailsToShow (GuildianItemModel guildianItemModel) {
			if (this.missingPlayerItems.ContainsKey(guildianItemModel.GuildianType)) {
				this.missingPlayerItems[guildianItemModel.GuildianType] = guildianItemModel;
			} else {
				this.missingPlayerItems.Add(guildianItemModel.GuildianType, guildianItemModel);
			}
		}
		
		public void ShowNewGuildians() {
			List<GuildianType> killList = new List<GuildianType>();
			foreach (KeyValuePair<GuildianType, GuildianItemModel> kvp in this.missingPlayerItems) {
				if (kvp.Value != null) {
					new ShowGuildianDetailsUICMD(kvp.Value, true).Execute();
					killList.Add(kvp.Key);
				}
			}
			
			// Keys are removed after the loop because removing from a dictionary while enumerating
			// it throws.
			for (int i = 0; i < killList.Count; i++) {
				this.missingPlayerItems.Remove(killList[i]);
			}
		}
	}
}
