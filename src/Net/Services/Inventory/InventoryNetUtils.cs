/*
 * Turns PlayFab data into game item models and decodes cloud script replies. Owned inventory
 * instances and catalog entries both go through ParseItemModelFromType, which picks the ItemModel
 * subclass from the ItemType and lets some subclasses read per-instance custom data.
 * ParseCloudScriptResult unwraps a cloud script reply into its "result" text, or returns null
 * after logging. ParseGrantedItems builds on it, splitting that text into a comma-separated list
 * of colon-separated item records. The members are static and keep no state.
 */
using Inventory;
using Inventory.AccountBuffs;
using Inventory.BuffCards;
using Inventory.Chests;
using Inventory.Guildians;
using Inventory.ZoneKeys;
using Inventory.Bundle;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Inventory.Transmutation;

namespace Net.Services.Inventory
{
    public static class InventoryNetUtils
    {
        /// <summary>
        /// Keys read from the JSON object a cloud script function returns. Text under "result"
        /// means success; otherwise the value under "error" is logged.
        /// </summary>
        private const string CLOUD_SCRIPT_RESULT_PROPERTY = "result";
        private const string CLOUD_SCRIPT_ERROR_PROPERTY  = "error";

		/// <summary>
		/// A grant reply looks like
		/// id:instance:increment:remaining,id:instance:increment:remaining, so these split it first
		/// into items and then into fields.
		/// </summary>
		private const char CLOUD_SCRIPT_ITEMS_SEPARATOR = ',';
		private const char CLOUD_SCRIPT_ITEM_PROPS_SEPARATOR = ':';

        /// <summary>
        /// Builds the model for one item the player owns. Rarity, first-time rewards and catalog
        /// custom data are left blank here; the inventory service later swaps in the catalog name
        /// where it differs.
        /// </summary>
        public static ItemModel ParsePlayerOwnedItemByType(ItemInstance itemInstance)
        {
            // The ItemClass selects the model type, so a missing one throws rather than falling
            // back.
            if(itemInstance.ItemClass == null)
            {
                throw new System.Exception("Inventory item with ID: " + itemInstance.ItemId + 
                                        " doesn't have an ItemClass defined.");
            }

            // An unknown class name maps to None, which ParseItemModelFromType rejects with an
            // exception, so an unrecognised class still fails, only one step later.
            ItemType itemType = (System.Enum.IsDefined(typeof(ItemType), itemInstance.ItemClass)) 
                                ? (ItemType)System.Enum.Parse(typeof(ItemType), itemInstance.ItemClass) 
                                : ItemType.None;
            // Items without RemainingUses count as a single use.
            int remainingUses = (itemInstance.RemainingUses != null) ? (int)itemInstance.RemainingUses : 1;

            Rarity.RarityType rarityType = Rarity.RarityType.None;
            string description = "TODO: insert description from catalog definition";

            // Passes the instance custom data so cards, card slots, guildians and zone keys can
            // read their per-instance state.
            ItemModel itemModel =  ParseItemModelFromType(itemType, itemInstance.ItemId, itemInstance.DisplayName, description, rarityType, remainingUses, null, false, null, itemInstance.CustomData);
            // The instance ID exists only for owned items, so it is set here rather than in the
            // shared factory.
            itemModel.InstanceID = itemInstance.ItemInstanceId;

            return itemModel;
        }

        /// <summary>
        /// Factory shared by catalog and inventory parsing: chooses the concrete model from
        /// itemType and hands every subclass the same common arguments. instanceCustomData may be
        /// null (the catalog passes null), and bundleInfo is only used for bundles.
        /// </summary>
        public static ItemModel ParseItemModelFromType(ItemType itemType, 
                                                       string ID, 
                                                       string displayName, 
                                                       string description, 
                                                       Rarity.RarityType rarityType, 
                                                       int remainingUses,
                                                       string[] firstTimeRewardIDs,
                                                       bool showFirstTimeReward,
                                                       string customData = null,
                                                       System.Collections.Generic.Dictionary<string, string> instanceCustomData = null,
                                                       CatalogItemBundleInfo bundleInfo = null)
        {
            ItemModel itemModel = null;
            switch (itemType)
            {
                case ItemType.AccountBuff:
                    itemModel = new AccountBuffItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData);
                    break;
                // Cards, card slots, guildians and zone keys also read extra state from
                // instanceCustomData right after construction.
                case ItemType.Card:
                    itemModel = new BuffCardItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData);
                    (itemModel as BuffCardItemModel).ParseCardBuffLevel(instanceCustomData);
                    break;
                case ItemType.CardSlot:
                    itemModel = new BuffCardSlotItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData);
                    (itemModel as BuffCardSlotItemModel).ParseActiveCard(instanceCustomData);
                    break;
                case ItemType.CardSlotGroup:
                    itemModel = new BuffCardSlotGroupItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData);
                    break;
                case ItemType.CardsContainer:
                    itemModel = new ChestItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData);
                    break;
                case ItemType.Guildian:
                    itemModel = new GuildianItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData);
                    (itemModel as GuildianItemModel).ParseStarPointsModel(instanceCustomData);
                    break;
                case ItemType.ZoneKey:
                    itemModel = new ZoneKeyItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData);
                    (itemModel as ZoneKeyItemModel).ParseGildingData(instanceCustomData);
                    break;
                case ItemType.Bundle:
                    itemModel = new BundleItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData, bundleInfo);
                    break;
                case ItemType.TransmuteRecipe:
                    itemModel = new TransmuteRecipeItemModel(ID, displayName, description, rarityType, remainingUses, firstTimeRewardIDs, showFirstTimeReward, customData);
                    break;
                // None and any type without a case throw, so callers never get a null model back.
                default:
                    throw new System.Exception("Unhandled ItemModel type found: " + itemType.ToString());
            }
            
            return itemModel;
        }

		/// <summary>
		/// Returns the string stored under "result" in a cloud script function's return object.
		/// Returns null after logging when the script raised an error or the result text is missing
		/// or empty; callers treat null as failure.
		/// </summary>
		public static string ParseCloudScriptResult(ExecuteCloudScriptResult result)
		{
			if(result.Error != null)
			{
				Debug.LogError("Cloud script javascript error.");
				return null;
			}
			
			// The function result is cast to a JSON object; TryGetValue leaves the out value null
			// when a key is absent.
			JsonObject cloudScriptResult = (JsonObject)result.FunctionResult;
			object resultMessage;
			cloudScriptResult.TryGetValue(CLOUD_SCRIPT_RESULT_PROPERTY, out resultMessage);
			string message = (resultMessage != null) ? resultMessage.ToString() : null;
			
			string errorMessage = string.Empty;
			// An empty result string also counts as failure. The "error" value is only read for
			// the log message and is not returned.
			if(string.IsNullOrEmpty(message))
			{
				object error;
				cloudScriptResult.TryGetValue(CLOUD_SCRIPT_ERROR_PROPERTY, out error);
				errorMessage = error as string;
				Debug.LogError ("Cloud script error: " + errorMessage);
				return null;
			}
			else
			{
				return message;
			}
		}


		/// <summary>
		/// Decodes a grant reply into raw records in the order the server wrote them. For
		/// "sword:ABC:1:3,shield:DEF:1:1" it yields two items, the first with ItemID sword,
		/// InstanceID ABC, UsesIncrementedBy 1 and RemainingUses 3.
		/// </summary>
		public static RawGrantedItem[] ParseGrantedItems(ExecuteCloudScriptResult result)
		{
			string msg = ParseCloudScriptResult(result);
			if(msg == null)
			{
				return null;
			}
			// Trimming removes surrounding whitespace so the last record's final field still
			// parses as an integer.
			msg = msg.Trim();
			string[] rawItems = msg.Split(CLOUD_SCRIPT_ITEMS_SEPARATOR);
            if(rawItems == null)
            {
                return null;
            }

			RawGrantedItem[] grantedItems = new RawGrantedItem[rawItems.Length];
			for(int i = 0; i < rawItems.Length; i++)
			{
				string[] rawItemProps = rawItems[i].Split(CLOUD_SCRIPT_ITEM_PROPS_SEPARATOR);
				// A record without exactly four fields is logged and skipped, which leaves its
				// array slot at the struct's default value.
				if(rawItemProps.Length != 4)
				{
					Debug.LogError("Invalid data: " + rawItems[i]);
					continue;
				}

                // The last two fields must be integers; int.Parse throws on anything else, which
                // aborts the whole parse.
                RawGrantedItem itm = new RawGrantedItem(rawItemProps[0],
                    rawItemProps[1],
                    int.Parse(rawItemProps[2]),
                    int.Parse(rawItemProps[3]));
				grantedItems[i] = itm;
			}

			return grantedItems;
		}
    }
}
