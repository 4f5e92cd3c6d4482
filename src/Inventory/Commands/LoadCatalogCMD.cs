/*
 * Subscribes to InventoryService.CatalogReceived and requests the catalog. On receipt it localizes
 * the items, unsubscribes, hands the catalog to VaultService, registers it in the container and
 * signals completion.
 */
using DIFramework;
using Inventory.Localization;
using Net.Services.Inventory;
using Player;
using UnityEngine;

namespace Inventory.Commands
{
    public class LoadCatalogCMD
    {
        private System.Action onCompleteHandler;
        private InventoryService inventoryService;
        private ItemLocalizationController itemLocalizationController;
    

        public LoadCatalogCMD(System.Action onCompleteHandler)
        {
            this.onCompleteHandler = onCompleteHandler;
        }

        public void Execute()
        {
            inventoryService = AppContext.Instance.DependencyContainer.GetRegisteredInstance<InventoryService>();
            inventoryService.CatalogReceived += onCatalogReceived;
            inventoryService.GetCatalog();
            // This is fetched after GetCatalog is called, so onCatalogReceived has it only if the
            // event fires after this line runs.
            itemLocalizationController = AppContext.Container.GetRegisteredInstance<ItemLocalizationController>();
        }

        private void onCatalogReceived(CatalogModel catalogModel)
        {
            itemLocalizationController.LocalizeItemModels(catalogModel.AllItems);
            // Unsubscribing here stops a later CatalogReceived from running this handler again.
            inventoryService.CatalogReceived -= onCatalogReceived;
            AppContext.Container.GetRegisteredInstance<VaultService>().CatalogModel = catalogModel;
            // Registration is what lets ConvertLegacyItemsCMD and UpdateItemsFromCatalogCMD fetch
            // the CatalogModel.
            AppContext.Instance.DependencyContainer.RegisterInstance<CatalogModel>(catalogModel);
            onCompleteHandler();
        }
    }
}
