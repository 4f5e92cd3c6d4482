/*
 * Walks the keys of CardUpgradeDictionary.CARD_TO_UPGRADED_CARD and takes each one still present
 * out of the catalog, then calls onComplete synchronously.
 */
using Inventory;
using DIFramework;

namespace CardCollection.Commands
{
    //remove versions of cards that we are replacing with new versions
    public class RemoveUpdatedCardsFromCatalogCMD
    {
        private CatalogModel catalogModel;

        private System.Action onComplete;

        public RemoveUpdatedCardsFromCatalogCMD(System.Action onComplete)
        {
            this.onComplete = onComplete;

            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
        }

        public void Execute()
        {
            foreach (var item in CardUpgradeDictionary.CARD_TO_UPGRADED_CARD)
            {
                ItemModel catalogItem = catalogModel.GetItemByID(item.Key);

                // Keys already missing from the catalog are skipped, so a repeated run does not
                // fail on them.
                if (catalogItem != null)
                {
                    catalogModel.RemoveItem(catalogItem, true);
                }
            }

            onComplete();
        }
    }
}
