/*
 * Opens loot containers (chests) and melts chests through the PlayFab client API, reporting
 * outcomes only through events instead of return values. The two single-unlock calls use PlayFab's
 * container-unlock requests and share one success and one failure callback, so subscribers get the
 * same ContainerOpened or ContainerOpenFailed signal either way. The ten-chest, consume and melt
 * calls run named CloudScript functions with the revision and catalog version given to the
 * constructor. The ten-chest path needs CatalogModel to be assigned first, because it builds items
 * by catalog ID from the script's text reply.
 */
using System.Collections.Generic;
using System;

using Inventory;
using Net.Connection; 

namespace Net.Services.Inventory
{
    public class VaultService
    {
        public event Action<List<ItemModel>, CurrencyCollection> ContainerOpened;
        public event Action<VaultServiceError> ContainerOpenFailed;
        public event Action<int> ChestsMelted;
        public event Action<VaultServiceError> ChestsMeltingFailed;

        /// <summary>
        /// Only UnlockTenContainers and its success callback use this catalog, to turn item IDs
        /// returned by the script into ItemModel clones.
        /// </summary>
        public CatalogModel CatalogModel;
        private PlayFabConnection connection;

        private PlayFab.ClientModels.CloudScriptRevisionOption cloudScriptRevision;
        private string catalogVersion;
        /// <summary>
        /// The revision option and catalog version are stored once and sent with every request this
        /// service makes.
        /// </summary>
        public VaultService(PlayFabConnection connection, PlayFab.ClientModels.CloudScriptRevisionOption cloudScriptRevision, string catalogVersion)
        {
            this.connection = connection;
            this.cloudScriptRevision = cloudScriptRevision;
            this.catalogVersion = catalogVersion;
        }

        /// <summary>
        /// Unlocks one specific owned container instance; the result arrives later via
        /// onContainerUnlocked or onContainerUnlockFailed.
        /// </summary>
        public void UnlockContainerByInstanceID(string instanceID)
        {
            PlayFab.ClientModels.UnlockContainerInstanceRequest containerRequest = new PlayFab.ClientModels.UnlockContainerInstanceRequest();
            containerRequest.ContainerItemInstanceId = instanceID;
            containerRequest.CatalogVersion = catalogVersion;

            PlayFab.PlayFabClientAPI.UnlockContainerInstance(
                containerRequest,
                onContainerUnlocked,
                onContainerUnlockFailed);
        }

        /// <summary>
        /// Unlocks a container by its catalog item ID rather than by instance, leaving PlayFab to
        /// choose which owned instance to open.
        /// </summary>
        public void UnlockContainerByItemID(string containerItemID)
        {
            PlayFab.ClientModels.UnlockContainerItemRequest containerRequest = new PlayFab.ClientModels.UnlockContainerItemRequest();
            containerRequest.ContainerItemId = containerItemID;
            containerRequest.CatalogVersion = catalogVersion;

            PlayFab.PlayFabClientAPI.UnlockContainerItem(
                containerRequest,
                onContainerUnlocked,
                onContainerUnlockFailed);
        }

        /// <summary>
        /// Turns PlayFab's granted currencies and items into game models; a missing currency
        /// dictionary or key yields 0 for that currency.
        /// </summary>
        private void onContainerUnlocked(PlayFab.ClientModels.UnlockContainerItemResult result)
        {
            int gmCurrency = 0;
            if (result.VirtualCurrency != null && result.VirtualCurrency.ContainsKey("GM"))
                gmCurrency = (int)result.VirtualCurrency["GM"];


            int xpCurrency = 0;
            if (result.VirtualCurrency != null && result.VirtualCurrency.ContainsKey("XP"))
                xpCurrency = (int)result.VirtualCurrency["XP"];


            int gcCurrency = 0;
            if (result.VirtualCurrency != null && result.VirtualCurrency.ContainsKey("GC"))
                gcCurrency = (int)result.VirtualCurrency["GC"];


            int spCurrency = 0;
            if (result.VirtualCurrency != null && result.VirtualCurrency.ContainsKey("SP"))
                spCurrency = (int)result.VirtualCurrency["SP"];


            // Arguments go in GC, XP, GM, SP order, which differs from the order the values were
            // read above.
            CurrencyCollection currency = new CurrencyCollection(gcCurrency, xpCurrency, gmCurrency, spCurrency);

            List<ItemModel> items = new List<ItemModel>();

            if (result.GrantedItems != null && result.GrantedItems.Count > 0)
            {
                for(int j = 0; j < result.GrantedItems.Count; j++)
                {
                    ItemModel newItem = InventoryNetUtils.ParsePlayerOwnedItemByType(result.GrantedItems[j]);
                    // Null counts default to 1, so an item granted without RemainingUses or
                    // UsesIncrementedBy is treated as a single use and a stack of one.
                    newItem.PlayfabRemainingUses = result.GrantedItems[j].RemainingUses ?? 1;
                    newItem.StackedCount = result.GrantedItems[j].UsesIncrementedBy ?? 1;
                    items.Add(newItem);
                }
            }
            // Items and currency are built even with no subscriber, but the event is raised only
            // when someone listens.
            if (ContainerOpened != null)
            {
                ContainerOpened(items, currency);
            }
        }

        
        /// <summary>
        /// Maps any PlayFab failure to a VaultServiceError: ItemNotOwned becomes ContainerNotOwned,
        /// every other code becomes InternalServerError.
        /// </summary>
        private void onContainerUnlockFailed(PlayFab.PlayFabError playFabError)
        {
            if(ContainerOpenFailed != null)
            {
                VaultServiceError error = VaultServiceError.InternalServerError;
                if (playFabError.Error == PlayFab.PlayFabErrorCode.ItemNotOwned)
                {
                    error = VaultServiceError.ContainerNotOwned;
                }
                ContainerOpenFailed(error);
            }
        }

        /// <summary>
        /// Opens ten chests in one CloudScript call; throws at once, before any request is sent, if
        /// CatalogModel is unset.
        /// </summary>
        public void UnlockTenContainers(string containerItemID)
        {
            if (CatalogModel == null)
                throw new Exception("Must set CatalogModel dependency before calling UnlockTenContainers");

            PlayFab.ClientModels.ExecuteCloudScriptRequest options = new PlayFab.ClientModels.ExecuteCloudScriptRequest()
            {
                FunctionName = "openTenChests",
                FunctionParameter = new { containerItemID = containerItemID, catalogVersion = catalogVersion },
                GeneratePlayStreamEvent = true,
                RevisionSelection = cloudScriptRevision
            };
            
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(options, onTenContainersUnlocked, onTentContainersUnlockFailed);
        }
        /// <summary>
        /// Ignores the incoming error (it may be null) and forwards a synthetic ItemNotOwned, so
        /// listeners of this path always receive ContainerNotOwned.
        /// </summary>
        private void onTentContainersUnlockFailed(PlayFab.PlayFabError playfabError)
        {
            PlayFab.PlayFabError err = new PlayFab.PlayFabError();
            err.Error = PlayFab.PlayFabErrorCode.ItemNotOwned;
            onContainerUnlockFailed(err);
        }
        /// <summary>
        /// Parses the script's reply only when ContainerOpened has a subscriber; a null reply after
        /// trimming is reported as a failure.
        /// </summary>
        private void onTenContainersUnlocked(PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            if (ContainerOpened != null)
            {
                string cloudScriptResult = InventoryNetUtils.ParseCloudScriptResult(result)?.Trim();
                if (cloudScriptResult == null)
                {
                    onTentContainersUnlockFailed(null);
                    return;
                }
                //example - 9e7e06de-37fc-4e55-92ec-cdf1b59a7040:QUW558J3MNKVP46:1:0, ...
                string[] chestResults = cloudScriptResult.Split(',');

                List<ItemModel> itemsList = new List<ItemModel>();
                // Each comma-separated entry must have at least four colon-separated fields:
                // catalog item ID, instance ID, stacked count and remaining uses, in that order.
                for (int i = 0; i < chestResults.Length; i++)
                {
                    // Fewer than four fields throws IndexOutOfRangeException, and a non-numeric
                    // count makes int.Parse throw, both inside the callback.
                    string[] itemSomethingPieces = chestResults[i].Split(':');
                    string resultFirst = itemSomethingPieces[0];
                    string resultItemInstanceID = itemSomethingPieces[1];
                    string resultStackedCount = itemSomethingPieces[2];
                    string resultRemainingUses = itemSomethingPieces[3];

                    //resultFirst = 9e7e06de-37fc-4e55-92ec-cdf1b59a7040
                    //resultItemInstanceID = QUW558J3MNKVP46

                    ItemModel item = CatalogModel.GetItemByID(resultFirst).Clone();
                    item.InstanceID = resultItemInstanceID;
                    // Cloning the catalog item keeps the shared catalog entry untouched while its
                    // instance ID and counts are overwritten here.
                    item.StackedCount = int.Parse(resultStackedCount);
                    item.PlayfabRemainingUses = int.Parse(resultRemainingUses);

                    itemsList.Add(item);
                }
                // The ten-chest path reports no currency, so listeners receive a default
                // CurrencyCollection alongside the items.
                ContainerOpened(itemsList, new CurrencyCollection());
            }
        }


        /// <summary>
        /// Runs the consumeTenChests script for one item instance; its success and failure
        /// callbacks do nothing, so callers get no event either way.
        /// </summary>
        public void ConsumeTenContainers(string itemInstanceID)
        {
            PlayFab.ClientModels.ExecuteCloudScriptRequest options = new PlayFab.ClientModels.ExecuteCloudScriptRequest()
            {
                FunctionName = "consumeTenChests",
                FunctionParameter = new { itemInstanceID = itemInstanceID, catalogVersion = catalogVersion },
                GeneratePlayStreamEvent = true,
                RevisionSelection = cloudScriptRevision
            };

            PlayFab.PlayFabClientAPI.ExecuteCloudScript(options, onTenContainersConsumed, onTentContainersConsumeFailed);
        }
        private void onTentContainersConsumeFailed(PlayFab.PlayFabError obj)
        {

        }
        private void onTenContainersConsumed(PlayFab.ClientModels.ExecuteCloudScriptResult obj)
        {
        }

        /// <summary>
        /// Runs the meltChests script with the chest's catalog ID and instance ID; results come
        /// back through ChestsMelted or ChestsMeltingFailed.
        /// </summary>
        public void MeltChests(string chestItemID, string chestInstanceID)
        {
            PlayFab.ClientModels.ExecuteCloudScriptRequest options = new PlayFab.ClientModels.ExecuteCloudScriptRequest()
            {
                FunctionName = "meltChests",
                FunctionParameter = new { chestItemID = chestItemID, chestInstanceID = chestInstanceID, catalogVersion = catalogVersion },
                GeneratePlayStreamEvent = true,
                RevisionSelection = cloudScriptRevision
            };

            PlayFab.PlayFabClientAPI.ExecuteCloudScript(options, onChestsMelted, onChestsMeltingFailed);
        }

        /// <summary>
        /// The PlayFab error is not inspected, which is why onChestsMelted can pass null here;
        /// every failure becomes ChestMeltingFailed.
        /// </summary>
        private void onChestsMeltingFailed(PlayFab.PlayFabError playFabError)
        {
            if(ChestsMeltingFailed != null)
            {
                ChestsMeltingFailed(VaultServiceError.ChestMeltingFailed);
            }
        }

        private void onChestsMelted(PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            if(ChestsMelted != null)
            {
                // The trimmed reply is expected to be just the awarded XP as an integer, for
                // example "150" gives 150.
                string ouput = InventoryNetUtils.ParseCloudScriptResult(result)?.Trim();

                if (ouput == null)
                {
                    onChestsMeltingFailed(null);
                    return;
                }

                // A reply that is not a plain integer makes int.Parse throw rather than raising
                // ChestsMeltingFailed.
                int xpAwarded = int.Parse(ouput);

                ChestsMelted(xpAwarded);
            }
        }
    }

}
