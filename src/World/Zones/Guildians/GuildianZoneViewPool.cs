/*
 * Pools guildian zone views of a single type under a root GameObject named after the type. New
 * instances are built on a new GameObject through the factory and parented under that root.
 * Getting activates a view and resets its health bar, and freeing hides the bar and deactivates
 * the object.
 */
using System;
using System.Linq;

using UnityEngine;
using Utils;
using Inventory.Guildians;
using World.Zones.Guildians;

namespace World.Zones.Guildians
{
    public class GuildianZoneViewPool : ObjectPool<GuildianZoneView>
    {
        public GuildianType GuildianType;
        
        Transform poolRootTransform;
        GuildianZoneViewFactory guildianZoneViewFactory;
        public GuildianZoneViewPool(GuildianType guildianType, Transform collectionParent)
        {
            GuildianType = guildianType;
            GameObject rootGO = new GameObject(guildianType.ToString());
            rootGO.transform.SetParent(collectionParent, false);
            poolRootTransform = rootGO.transform;

            guildianZoneViewFactory = DIFramework.AppContext.Container.GetRegisteredInstance<GuildianZoneViewFactory>();
        }

        protected override void onGet(GuildianZoneView instance)
        {
            instance.gameObject.SetActive(true);
            // A reused view starts at full health with the bar hidden.
            instance.GuildianBarsShaderView.NormalizedHealth = 1f;
            instance.GuildianBarsShaderView.IsHealthBarVisible = false;
        }
        protected override GuildianZoneView instantiate()
        {
            GameObject go = new GameObject(GuildianType.ToString()+instances.Count);
            // The GameObject is new, so the factory takes its InitializeComponents path, which
            // adds the GuildianZoneView read on the next line.
            guildianZoneViewFactory.Initialize(go, GuildianType, false);
            GuildianZoneView instance = go.GetComponent<GuildianZoneView>();
            instance.transform.SetParent(poolRootTransform, false);;
            return instance;
        }
        protected override void onFreed(GuildianZoneView instance)
        {
            instance.GuildianBarsShaderView.IsHealthBarVisible = false;
            instance.gameObject.SetActive(false);
        }
        
    }
}
