/*
 * Pairs a catalog target with the legacy items a player owns that convert to it. The converter
 * uses reflection to create one instance of each concrete ItemConversionStrategy subclass in this
 * assembly, keyed by its Type. For each pair it picks the strategy for the catalog item's exact
 * runtime type and checks that every legacy item has that same type. Only then does it delegate;
 * otherwise it reports completion at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Inventory.Conversion
{
    public class CatalogItemToLegacyListPair
    {
        public ItemModel CatalogItemModel;
        public List<ItemModel> PlayerOwnedLegacyItems;
    }

    public class LegacyItemConverter
    {
        private Dictionary<Type, ItemConversionStrategy> itemTypeToConversionStrategy = new Dictionary<Type, ItemConversionStrategy>();

        public LegacyItemConverter()
        {
            setupStrategies();
        }

        private void setupStrategies()
        {
            // Activator.CreateInstance needs a public parameterless constructor on each strategy
            // class.
            var types = Assembly.GetAssembly(typeof(ItemConversionStrategy)).GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(ItemConversionStrategy)));

            foreach (var type in types)
            {
                ItemConversionStrategy conversionStrat = Activator.CreateInstance(type) as ItemConversionStrategy;
                // Dictionary.Add throws on a duplicate key, so two strategies reporting the same
                // Type make construction fail.
                itemTypeToConversionStrategy.Add(conversionStrat.Type, conversionStrat);
            }
        }

        public void ConvertItemAndUpdateInventory(CatalogItemToLegacyListPair catalogItemToLegacyListPair, InventoryModel playerInventoryModel, Action onConversionCompleteHandler)
        {
            ItemConversionStrategy currentStrategy = null;
            // The lookup matches the exact runtime type, so a subclass of a strategy's Type finds
            // no strategy.
            if(!itemTypeToConversionStrategy.TryGetValue(catalogItemToLegacyListPair.CatalogItemModel.GetType(), out currentStrategy))
            {
                // This early return, like the type check below, calls the completion
                // handler before leaving.
                onConversionCompleteHandler?.Invoke();
                return;
            }

            if(!validateTypes(catalogItemToLegacyListPair))
            {
                Debug.LogError("Destination and source ItemModels must be of same type!");
                onConversionCompleteHandler?.Invoke();
                return;
            }

            currentStrategy.ConvertItemAndUpdateInventory(catalogItemToLegacyListPair, playerInventoryModel, onConversionCompleteHandler);
        }

        private bool validateTypes(CatalogItemToLegacyListPair catalogItemToLegacyListPair)
        {
            Type destinationType = catalogItemToLegacyListPair.CatalogItemModel.GetType();
            for (int i = 0; i < catalogItemToLegacyListPair.PlayerOwnedLegacyItems.Count; i++)
            {
                // Type equality is exact, so a derived type fails the check. An empty list passes.
                if (catalogItemToLegacyListPair.PlayerOwnedLegacyItems[i].GetType() != destinationType)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
