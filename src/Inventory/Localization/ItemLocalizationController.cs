/*
 * Fills in item names and descriptions from per-type localisation strategies, which are found by
 * reflection when the controller is constructed. A model with no matching strategy keeps its
 * current text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Inventory.Localization
{
    public class ItemLocalizationController
    {
        private Dictionary<Type, ItemLocalizationStrat> itemTypeToLocalizationStrategy = new Dictionary<Type, ItemLocalizationStrat>();
        
        public ItemLocalizationController()
        {
            setupStrategies();
        }
        
        private void setupStrategies()
        {
            // Scans only the assembly that declares ItemLocalizationStrat. Each concrete subclass
            // needs a parameterless constructor, and two strategies reporting the same Type make
            // Dictionary.Add throw.
            var strategies = Assembly.GetAssembly(typeof(ItemLocalizationStrat)).GetTypes();
            foreach (var t in strategies)
            {
                if (t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(ItemLocalizationStrat)))
                {
                    var strategy = Activator.CreateInstance(t) as ItemLocalizationStrat;
                    itemTypeToLocalizationStrategy.Add(strategy.Type, strategy);
                }
            }
        }
        
        public void LocalizeItemModels(List<ItemModel> itemModels)
        {
            if (itemModels == null)
                return;
            
            for (int i = 0; i < itemModels.Count; i++)
            {
                LocalizeItemModel(itemModels[i]);
            }
        }

        public void LocalizeItemModel(ItemModel itemModel)
        {
            ItemLocalizationStrat itemLocalizationStrat;
            
            // Matches on the exact runtime type, so a subclass of a registered type is skipped
            // rather than handled by its parent's strategy.
            if (!itemTypeToLocalizationStrategy.TryGetValue(itemModel.GetType(), out itemLocalizationStrat))
                return;
            
            itemModel.Name = itemLocalizationStrat.GetLocalizedName(itemModel);
            itemModel.Description = itemLocalizationStrat.GetLocalizedDescription(itemModel);
        }
    }
}
