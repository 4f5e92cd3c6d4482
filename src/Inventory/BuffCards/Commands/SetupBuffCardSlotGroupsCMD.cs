/*
 * Links catalog buff card slots to their slot groups. It indexes every catalog slot by ID. Then,
 * for each group, it copies the group's target zone IDs onto each listed slot and builds the
 * group's BuffTargetTypes as the union of its slots' accepted types. Group queries such as
 * AcceptsBuffTargetType depend on this having run.
 */
using DIFramework;
using System.Collections.Generic;
using UnityEngine;

namespace Inventory.BuffCards.Commands
{
    public class SetupBuffCardSlotGroupsCMD
    {
        private CatalogModel catalogModel;

        public SetupBuffCardSlotGroupsCMD()
        {
            catalogModel = AppContext.Instance.DependencyContainer.GetRegisteredInstance<CatalogModel>();
        }

        public void Execute()
        {
            List<ItemModel> slotItemModels = catalogModel.GetAllItemsOfType<BuffCardSlotItemModel>();
            List<ItemModel> slotGroupItemModels = catalogModel.GetAllItemsOfType<BuffCardSlotGroupItemModel>();

            Dictionary<string, BuffCardSlotItemModel> idToBuffCardSlotItemMapping = new Dictionary<string, BuffCardSlotItemModel>();

            for (int i = 0; i < slotItemModels.Count; i++)
            {
                // Dictionary.Add throws if two catalog slots share an ID.
                idToBuffCardSlotItemMapping.Add(slotItemModels[i].ID, slotItemModels[i] as BuffCardSlotItemModel);
            }

            for (int i = 0; i < slotGroupItemModels.Count; i++)
            {
                BuffCardSlotGroupItemModel slotGroupItemModel = (BuffCardSlotGroupItemModel)slotGroupItemModels[i];
                List<Buffs.BuffTargetType> aggregatedBuffTargetTypes = new List<Buffs.BuffTargetType>();

                for (int j = 0; j < slotGroupItemModel.CardSlotIDs.Length; j++)
                {
                    if (!idToBuffCardSlotItemMapping.ContainsKey(slotGroupItemModel.CardSlotIDs[j]))
                    {
                        Debug.LogWarning("Slot group " + slotGroupItemModel.ID + " refers to invalid slot: " + slotGroupItemModel.CardSlotIDs[j] + ". Ignoring.");
                        continue;
                    }

                    BuffCardSlotItemModel slotItemModel = idToBuffCardSlotItemMapping[slotGroupItemModel.CardSlotIDs[j]];

                    // A slot listed in several groups keeps the zone IDs of the last group
                    // processed.
                    slotItemModel.TargetZoneIDs = slotGroupItemModel.TargetZoneIDs;

                    // The union keeps first-seen order, e.g. slots accepting [Node, QuestType] and
                    // [QuestType, GuildianType] give [Node, QuestType, GuildianType].
                    for (int k = 0; k < slotItemModel.BuffTargetTypes.Length; k++)
                    {
                        if (aggregatedBuffTargetTypes.IndexOf(slotItemModel.BuffTargetTypes[k]) == -1)
                        {
                            aggregatedBuffTargetTypes.Add(slotItemModel.BuffTargetTypes[k]);
                        }
                    }
                }

                slotGroupItemModel.BuffTargetTypes = aggregatedBuffTargetTypes.ToArray();
            }
        }
    }
}
