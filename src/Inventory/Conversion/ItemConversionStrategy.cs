/*
 * Base for per-item-type legacy conversion. Type is the key LegacyItemConverter files each
 * strategy under, and the conversion queue moves on only when the completion handler is called.
 */
using System;

namespace Inventory.Conversion
{
    public abstract class ItemConversionStrategy
    {
        public abstract Type Type { get; }

        public abstract void ConvertItemAndUpdateInventory(CatalogItemToLegacyListPair catalogItemToLegacyListPair, InventoryModel playerInventoryModel, Action onConversionCompleteHandler);
    }
}
