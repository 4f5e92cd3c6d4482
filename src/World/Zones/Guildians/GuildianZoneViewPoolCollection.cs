/*
 * Builds one view pool per guildian type except All, all parented under a single collection
 * GameObject. It then hands the pools out by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inventory.Guildians;
using UnityEngine;

namespace World.Zones.Guildians
{
    public class GuildianZoneViewPoolCollection
    {
        Dictionary<GuildianType, GuildianZoneViewPool> guildianTypeToPool = new Dictionary<GuildianType, GuildianZoneViewPool>();

        public GuildianZoneViewPoolCollection(Transform parentTransform)
        {
            GameObject collectionGO = new GameObject("GuildianZoneViewPoolCollection");
            collectionGO.transform.SetParent(parentTransform, false);
           
            foreach(GuildianType guildianType in Enum.GetValues(typeof(GuildianType)))
            {
                if (guildianType != GuildianType.All)
                {
                    guildianTypeToPool.Add(guildianType, new GuildianZoneViewPool(guildianType, collectionGO.transform));   
                }
            }
        }

        public GuildianZoneViewPool GetPoolByType(GuildianType guildianType)
        {
            // Asking for All, or any type without a pool, throws KeyNotFoundException.
            return guildianTypeToPool[guildianType];
        }
    }
}
