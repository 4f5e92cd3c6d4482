/*
 * Dispatches on the model's runtime type to the matching spawn command and funnels each typed
 * callback into a single Action<GameObject, ItemModel>. Card models get parentTransform through
 * their spawn command, while chests and keys are reparented here in their callbacks. A model of
 * any other type throws.
 */
using Inventory.BuffCards;
using Inventory.BuffCards.Commands;
using Inventory.Chests;
using Inventory.Chests.Commands;
using Inventory.Guildians;
using Inventory.Guildians.Commands;
using Inventory.ZoneKeys;
using Inventory.ZoneKeys.Commands;
using System;
using UnityEngine;

namespace Inventory.Commands
{
    public class SpawnItemViewFromTypeCMD
    {
        ItemModel itemModel;
        private string renderLayer;
        Action<GameObject, ItemModel> onCompleteHandler;
        Transform parentTransform;

        public SpawnItemViewFromTypeCMD(ItemModel itemModel, string renderLayer, Action<GameObject, ItemModel> onCompleteHandler, Transform parentTransform=null)
        {
            this.itemModel = itemModel;
            this.renderLayer = renderLayer;
            this.onCompleteHandler = onCompleteHandler;
            this.parentTransform = parentTransform;
        }

        public void Execute()
        {
            // The first matching is-check wins, so if one model type derives from another, the
            // order of these branches decides which spawner runs.
            if (itemModel is BuffCardItemModel)
            {
                new SpawnBuffCardViewCMD(itemModel as BuffCardItemModel, renderLayer, 0f, parentTransform, onCardSpawned).Execute();
            }
            else if (itemModel is GuildianItemModel)
            {
                new SpawnGuildianCardViewCMD(itemModel as GuildianItemModel, renderLayer, 0f, parentTransform, onCardSpawned).Execute();
            }
            else if (itemModel is ChestItemModel)
            {
                
                // false selects the normal chest mesh rather than the zone variant.
                new SpawnChestViewCMD(itemModel as ChestItemModel, false, onChestSpawned, renderLayer).Execute();
            }
            else if (itemModel is ZoneKeyItemModel)
            {
                new SpawnZoneKeyViewCMD(itemModel as ZoneKeyItemModel, renderLayer, onKeySpawned).Execute();
            }
            else
            {
                throw (new Exception("Unhandled ItemModel Sub Class"));
            }
        }

        private void onChestSpawned(ChestView chestView, ChestItemModel itemModel)
        {
            if (parentTransform != null)
            {
                // worldPositionStays is false, so the prefab's local position, rotation and scale
                // are kept relative to the new parent.
                chestView.transform.SetParent(parentTransform, false);
            }
            onCompleteHandler(chestView.gameObject, itemModel);
        }

        private void onKeySpawned(ZoneKeyView zoneKeyView, ItemModel itemModel)
        {
            if (parentTransform != null)
            {
                zoneKeyView.transform.SetParent(parentTransform, false);
            }
            onCompleteHandler(zoneKeyView.gameObject, itemModel);
        }

        private void onCardSpawned(ItemCardView itemCardView, ItemModel itemModel)
        {
            // Cards already received parentTransform through their spawn command, so this only
            // forwards the result.
            onCompleteHandler(itemCardView.gameObject, itemModel);
        }
    }
}
