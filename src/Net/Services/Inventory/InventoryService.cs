/*
 * Inventory service over PlayFab that loads the store catalog and the player's inventory and
 * currencies, spends gems, grants items through cloud script functions, and reports outcomes
 * through events. Call GetCatalog before GetInventory, because inventory parsing looks up item
 * names in the catalog model that the catalog handler stores. Item grants either go out at once
 * or, when batching is on, are queued and sent from a per-frame update callback in groups of up to
 * twenty, with timers spacing the requests. Each granted item in a reply is raised separately
 * through ItemGranted.
 */
using System;

using UnityEngine;
using System.Collections.Generic;
using Net.Connection;
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.Json;
using System.ComponentModel;
using Inventory;
using Platforms;
using UniRx;

namespace Net.Services.Inventory
{
	/// <summary>
	/// One granted item as decoded from the grantItems reply, with fields in the order the server
	/// writes them.
	/// </summary>
	public struct RawGrantedItem
	{
		public string ItemID;
		public string InstanceID;
		public int UsesIncrementedBy;
        public int RemainingUses;

		public RawGrantedItem(string itemID, string instanceID, int usesIncrementedBy, int remainingUses)
		{
			ItemID = itemID;
			InstanceID = instanceID;
			UsesIncrementedBy = usesIncrementedBy;
            RemainingUses = remainingUses;
		}
	}

	public class InventoryService
	{
		/// <summary>
		/// Batching timers, in unscaled seconds: a partial batch waits up to one second for more
		/// items, and after a reply the next send is held off for half a second.
		/// </summary>
		private const float GRANT_ITEMS_DELAY_SEC = 1f;
		private const float POST_ITEM_RESPONSE_DELAY_SEC = 0.5f;

		/// <summary>
		/// Largest number of items one grantItems call carries; a queue of this size is sent
		/// without waiting for the timer.
		/// </summary>
		private const int ITEM_BATCH_SIZE = 20;

		#region Events

		public event Action<CatalogModel> CatalogReceived;
		public event Action<InventoryServiceError> CatalogFailed;

		public event Action<InventoryModel> InventoryReceived;
		public event Action<InventoryServiceError> InventoryFailed;

		public event Action<RawGrantedItem> ItemGranted;

		#endregion Events

		/// <summary>
		/// Item IDs waiting to be sent when batching is on, oldest first.
		/// </summary>
		private Queue<string> 			queuedItems = new Queue<string>();
		private Connection.PlayFabConnection 	connection;
		private CloudScriptRevisionOption 		cloudScriptRevision;
		private PlatformStore platform;
		private UpdateDispatch.UpdateDispatcher updateDispatcher;
		/// <summary>
		/// Seconds since the first item of the current batch was queued.
		/// </summary>
		private float itemsQueueTimeElapsed;
		/// <summary>
		/// Set when a send left items in the queue; it blocks further sends until onItemsGranted
		/// clears it.
		/// </summary>
		private bool isWaitingForGrantItemsResponse;
		/// <summary>
		/// Set after each batched send; the next send waits until postResponseTimeElapsed reaches
		/// POST_ITEM_RESPONSE_DELAY_SEC.
		/// </summary>
		private bool isWaitingPostResponse;
		private float postResponseTimeElapsed;

        private bool batchGrantedItems;

		public InventoryService(Connection.PlayFabConnection connection, CloudScriptRevisionOption cloudScriptRevision, PlatformStore platform, bool batchGrantedItems)
		{
            this.connection = connection;
            this.cloudScriptRevision = cloudScriptRevision;
			this.platform = platform;
            this.batchGrantedItems = batchGrantedItems;

			// The update dispatcher comes from the DI container, and its Updated event drives
			// onUpdated, which sends batched grants.
			updateDispatcher = DIFramework.AppContext.Container.GetRegisteredInstance<UpdateDispatch.UpdateDispatcher>();
			updateDispatcher.Updated += onUpdated;
		}

		//GetCatalog from the platform store
		public void GetCatalog()
		{
            // The catalog is taken from the platform store rather than requested here; the handler
            // runs when the store's Ready stream emits.
            platform.Ready.Subscribe(onCatalogItemsReceived);
		}
        /// <summary>
        /// Most recently built catalog. onInventoryReceived reads item names from it, so it has to
        /// be set before an inventory arrives.
        /// </summary>
        private CatalogModel catalogModel;
		private void onCatalogItemsReceived(List<PlatformStore.CatalogStoreItem> catalogStoreItems)
		{
            // Nothing is built without a listener.
            if (CatalogReceived == null)
			{
				return;
			}

            catalogModel = new CatalogModel();
            catalogModel.LastUpdatedTime = System.DateTime.Now.Ticks;
            for (int i = 0; i < platform.Catalog.Count; i++)
            {
                CatalogItem pfCatalogItem = platform.Catalog[i];

                // Entries without an ItemClass can't pick a model type, so they are skipped with a
                // warning.
                if (string.IsNullOrEmpty(pfCatalogItem.ItemClass))
                {
                    Debug.LogWarningFormat("Item with ID [{0}] ItemClass was not specified. Ignoring.", pfCatalogItem.ItemId);
                    continue;
                }

                // Enum.Parse throws here on an ItemClass that names no ItemType.
                ItemType itemMetadataType = (ItemType)System.Enum.Parse(typeof(ItemType), pfCatalogItem.ItemClass);
                // Catalog custom data holds metadata JSON; JsonUtility maps it onto ItemModelRaw,
                // whose fields are strings and are parsed below.
                ItemModelRaw itemMetadata = JsonUtility.FromJson<ItemModelRaw>(pfCatalogItem.CustomData);

                Rarity.RarityType rarityType = Rarity.RarityType.None;
                string[] firstTimeRewardIDs = null;
                bool showFirstTimeReward = false;

                // Bundles and entries without metadata keep rarity None, no first-time rewards and
                // the show flag off.
                if(itemMetadataType != ItemType.Bundle && itemMetadata != null)
                {
                    // Rarity is stored as the enum's integer value in text form.
                    rarityType = (Rarity.RarityType)int.Parse(itemMetadata.RarityType);

                    if (!string.IsNullOrEmpty(itemMetadata.FirstTimeRewardIDs))
                    {
                        // The reward list is comma separated, so "a,b" becomes two IDs; a missing
                        // list gives an empty array rather than null.
                        firstTimeRewardIDs = itemMetadata.FirstTimeRewardIDs.Trim().Split(',');
                    }
                    else
                    {
                        firstTimeRewardIDs = new string[0];
                    }

                    if (!string.IsNullOrEmpty(itemMetadata.ShowFirstTimeReward))
                    {
                        // Only a value that parses to 1 turns the flag on.
                        showFirstTimeReward = int.Parse(itemMetadata.ShowFirstTimeReward) == 1;
                    }
                }

                // Catalog models get zero remaining uses and no instance data; the raw custom data
                // and the bundle contents are passed through.
                ItemModel itemModel = InventoryNetUtils.ParseItemModelFromType(itemMetadataType,
                                                                                pfCatalogItem.ItemId,
                                                                                pfCatalogItem.DisplayName,
                                                                                pfCatalogItem.Description,
                                                                                rarityType,
                                                                                0,
                                                                                firstTimeRewardIDs,
                                                                                showFirstTimeReward,
                                                                                pfCatalogItem.CustomData,
                                                                                null,
                                                                                pfCatalogItem.Bundle);
                if (itemMetadata != null)
                {
                    itemModel.IsLegacy = !string.IsNullOrEmpty(itemMetadata.IsLegacy) ? int.Parse(itemMetadata.IsLegacy) == 1 : false;
                    // A replacement ID is kept only for legacy items that name one.
                    itemModel.NonLegacyID = itemModel.IsLegacy && !string.IsNullOrEmpty(itemMetadata.NonLegacyID) ? itemMetadata.NonLegacyID : null;
                }
                itemModel.IsCatalogItem = true;

                catalogModel.AddItem(itemModel);
            }

            CatalogReceived(catalogModel);
		}

		/// <summary>
		/// Maps any PlayFab failure to GetCatalogInvalidParams.
		/// </summary>
		private void onCatalogItemsFailed(PlayFabError playFabError)
		{
			Debug.LogError ("Failed to get catalog from PlayFab.");
			if(CatalogFailed != null)
			{
				CatalogFailed(InventoryServiceError.GetCatalogInvalidParams);
			}
		}

		//GetUserInventory from PlayFabApi
		public void GetInventory()
		{
			GetUserInventoryRequest request = new GetUserInventoryRequest();
			PlayFabClientAPI.GetUserInventory (request, onInventoryReceived, onInventoryFailed);
		}

		/// <summary>
		/// Builds the inventory model from PlayFab's inventory result, one model per item instance,
		/// then copies three virtual currencies.
		/// </summary>
		private void onInventoryReceived(GetUserInventoryResult getUserInventoryResult)
		{
			if(InventoryReceived == null)
			{
				return;
			}

			InventoryModel inm = new InventoryModel ();

            for (int i = 0; i < getUserInventoryResult.Inventory.Count; i++)
            {
                ItemInstance pfItemInstance = getUserInventoryResult.Inventory[i];
                ItemModel itemModel = InventoryNetUtils.ParsePlayerOwnedItemByType(pfItemInstance);
                // Looks up the catalog entry by item ID so its name can replace the instance's
                // name.
                ItemModel catalogItemModel = catalogModel.GetItemByID(itemModel.ID);
                if (catalogItemModel != null && catalogItemModel.Name != itemModel.Name)
                {
                    // Switch name on item model to catalog item name, in case the mutated item has a one-time name.
                    itemModel.Name = catalogItemModel.Name;
                }

                // Expiration is converted to local time and expressed in whole seconds counted
                // from DateTime's zero point (year 1); items with no expiry get 0.
                itemModel.PurchaseExpirySec = (pfItemInstance.Expiration != null) ? (uint)(((DateTime)pfItemInstance.Expiration).ToLocalTime().Ticks / TimeSpan.TicksPerSecond) : 0;
                inm.AddItemWithStackCount(itemModel);
            }

			// Currency codes GM, SP and SL fill gems, total star points and star point purchase
			// level; a missing code leaves that field at its default.
			if(getUserInventoryResult.VirtualCurrency.ContainsKey("GM"))
			{
				inm.GemsCurrencyAmount = getUserInventoryResult.VirtualCurrency["GM"];
			}
			
			// Star Points
			if(getUserInventoryResult.VirtualCurrency.ContainsKey("SP"))
			{
                inm.TotalStarPointsCurrency = getUserInventoryResult.VirtualCurrency["SP"];
			}

			// Star Points level
            if(getUserInventoryResult.VirtualCurrency.ContainsKey("SL"))
            {
                inm.StarPointsPurchaseLevelAmount = getUserInventoryResult.VirtualCurrency["SL"];
            }

            InventoryReceived (inm);
		}

        private void onInventoryFailed(PlayFabError playFabError)
		{
			Debug.LogError ("Failed to get user Inventory from PlayFab");
			if(InventoryFailed != null)
			{
				InventoryFailed(InventoryServiceError.GetInventoryInvalidParams);
			}
        }
		/// <summary>
		/// Fire-and-forget: no callbacks are attached, so neither success nor failure is reported.
		/// </summary>
		public void ConsumeGems(int consumeCount)
		{
			var request = new ExecuteCloudScriptRequest ()
			{
				FunctionName = "consumeGems",
				FunctionParameter = new
				{
					val = consumeCount
				},
				RevisionSelection = cloudScriptRevision, 
				GeneratePlayStreamEvent = true
			};

			PlayFabClientAPI.ExecuteCloudScript (request, null, null);
		}

		/// <summary>
		/// With batching off, the item goes out in its own cloud script call. Otherwise it is
		/// queued, and the batch timer restarts when it is the only item in the queue.
		/// </summary>
		public void GrantItem(string itemID)
		{
            if(batchGrantedItems)
            {
                queuedItems.Enqueue(itemID);
                if (queuedItems.Count == 1)
                {
                    itemsQueueTimeElapsed = 0f;
                }
            }
            else
            {
                execGrantItemsCloudScript(new string[] { itemID });
            }
		}

		/// <summary>
		/// Sends at most one batch per call. With 5 items queued and nothing pending, they go after
		/// one second of unscaled time. With 45 queued, 20 go now and the busy flag holds the rest
		/// until the reply. Half a second after that reply the timer already stands at its
		/// one-second limit, so the next 20 go on the following frame.
		/// </summary>
		private void onUpdated()
		{
            if(!batchGrantedItems || isWaitingForGrantItemsResponse || queuedItems.Count == 0)
            {
                return;
            }

            if(isWaitingPostResponse)
            {
                // Unscaled time keeps Time.timeScale changes from stretching or stalling the grant
                // timers.
                postResponseTimeElapsed += Time.unscaledDeltaTime;
                if(postResponseTimeElapsed < POST_ITEM_RESPONSE_DELAY_SEC)
                {
                    return;
                }

                postResponseTimeElapsed = 0f;
                isWaitingPostResponse = false;
            }

			itemsQueueTimeElapsed += Time.unscaledDeltaTime;
            if(queuedItems.Count < ITEM_BATCH_SIZE && itemsQueueTimeElapsed < GRANT_ITEMS_DELAY_SEC)
            {
                return;
            }

            // Takes the oldest items, up to ITEM_BATCH_SIZE.
            string[] items = new string[queuedItems.Count >= ITEM_BATCH_SIZE ? ITEM_BATCH_SIZE : queuedItems.Count];
            for(int i = 0; i < items.Length; i++)
            {
                items[i] = queuedItems.Dequeue();
            }

            // The service waits for the reply only when items remain. The timer is preset to its
            // limit so the remainder goes out without a fresh one-second wait.
            if(queuedItems.Count > 0)
            {
                isWaitingForGrantItemsResponse = true;
                itemsQueueTimeElapsed = GRANT_ITEMS_DELAY_SEC;
            }
            else
            {
                isWaitingForGrantItemsResponse = false;
                itemsQueueTimeElapsed = 0f;
            }

            isWaitingPostResponse = true;
            postResponseTimeElapsed = 0f;
			execGrantItemsCloudScript(items);
		}

        /// <summary>
        /// Sends the item IDs together with the store's catalog version to the grantItems function.
        /// </summary>
        private void execGrantItemsCloudScript(string[] itemIDs)
        {
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "grantItems",
                FunctionParameter = new
                {
                    val = itemIDs,
                    catalogVersion = platform.StoreConfig.CatalogVersion
                },
                RevisionSelection = cloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, onItemsGranted, onItemsGrantFailed);
        }

        private void onItemsGranted(ExecuteCloudScriptResult result)
        {
            // Clears the busy flag so onUpdated can send the next batch; the reply is parsed only
            // when a listener is attached.
            isWaitingForGrantItemsResponse = false;
            if (ItemGranted != null)
            {
                RawGrantedItem[] grantedItems = InventoryNetUtils.ParseGrantedItems(result);
                if (grantedItems != null)
                {
                    for (int i = 0; i < grantedItems.Length; i++)
                    {
                        ItemGranted(grantedItems[i]);
                    }
                }
            }
        }

		private void onItemsGrantFailed(PlayFabError playFabError)
		{
		}
	}
}
