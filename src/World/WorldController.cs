/*
 * Builds the active zones of a world. The constructor loads one ZoneModel per distinct zone index
 * found among the catalog's zone key items and stores them in WorldModel. It then builds a zone
 * for each zone key the player already owns. Keys added to the inventory later build further zones
 * through the same path. Each build runs BuildZoneCMD, whose callback marks the model active and
 * registers the controller. ZoneActivated is held back while the owned keys are replayed in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using Inventory.ZoneKeys;
using Player;
using UnityEngine;
using World.Zones;

namespace World
{
    public class WorldController
    {
        public event Action<ZoneController> ZoneActivated;

        public WorldModel WorldModel;

        public List<ZoneController> ActiveZoneControllers = new List<ZoneController>();

        private CatalogModel catalogModel;
        private InventoryModel playerInventoryModel;
        private bool dispatchZoneControllerAdded;
        public ZoneController VisibleZoneController;

        public WorldController(WorldModel worldModel)
        {
            WorldModel = worldModel;

            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            // Subscribed up front so that keys gained later also build zones;
            // buildZoneFromItemModel ignores items that are not zone keys.
            playerInventoryModel.ItemAdded += buildZoneFromItemModel;

            // Order matters: zone models must be loaded before any build, because
            // buildZoneFromItemModel looks them up by ID.
            determineAllZoneModels();
            buildActiveZonesFromPlayerOwnedKeys();
        }

        private void determineAllZoneModels()
        {
            List<ItemModel> zoneKeyItemModels = catalogModel.GetAllItemsOfType<ZoneKeyItemModel>();
            List<ZoneModel> allZoneModels = new List<ZoneModel>();

            // The array is sized by the number of key items but indexed by ZoneIndex, so every
            // ZoneIndex must be below that count. A second key with an index already seen is
            // skipped, which gives one model per zone; for indexes 0, 1, 1 the third key is
            // skipped.
            bool[] addedZoneKeys = new bool[zoneKeyItemModels.Count];
            for (int i = 0; i < zoneKeyItemModels.Count; i++)
            {
                int zoneIndex = (zoneKeyItemModels[i] as ZoneKeyItemModel).ZoneIndex;
                if (addedZoneKeys[zoneIndex])
                {
                    continue;
                }
                addedZoneKeys[zoneIndex] = true;

                string resourcePath = "zone" + zoneIndex;
                // For example, zone index 3 loads the Resources asset "zone3_ZoneEditorData". A
                // missing asset is logged and skipped, and that zone then has no model, so its
                // keys never build anything.
                ZoneEditorData zoneEditorData = Resources.Load<ZoneEditorData>(resourcePath + "_ZoneEditorData");
                if (zoneEditorData == null)
                {
                    Debug.LogWarning("No zone editor data for zone - " + resourcePath + " -- Skipping");
                    continue;
                }
                allZoneModels.Add(zoneEditorData.ZoneModel);
            }

            WorldModel.AllZoneModels = allZoneModels.ToArray();
        }

        private void buildActiveZonesFromPlayerOwnedKeys()
        {
            // Keeps AddActiveZoneController from raising ZoneActivated while the player's existing
            // keys are replayed.
            dispatchZoneControllerAdded = false;

            List<ItemModel> zoneKeyItemModels = playerInventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();
            if (zoneKeyItemModels != null)
            {
                for (var i = 0; i < zoneKeyItemModels.Count; i++)
                {
                    buildZoneFromItemModel(zoneKeyItemModels[i]);
                }
            }

            dispatchZoneControllerAdded = true;
        }

        private void buildZoneFromItemModel(ItemModel itemModel)
        {
            ZoneKeyItemModel zoneKeyItemModel = itemModel as ZoneKeyItemModel;
            if (zoneKeyItemModel == null)
            {
                return;
            }

            // The ID "zone" plus the index must match a ZoneModel.ID. An unknown zone or one that
            // is already active returns silently, so duplicate keys never build a zone twice.
            string zoneID = "zone" + zoneKeyItemModel.ZoneIndex;
            ZoneModel zoneModel = WorldModel.GetZoneModelByID(zoneID);
            if (zoneModel == null || WorldModel.IsZoneModelActive(zoneModel))
            {
                return;
            }

            // The zone only becomes active in onZoneBuilt, when the command calls back.
            new Commands.BuildZoneCMD(zoneModel, onZoneBuilt).Execute();
        }

        private void onZoneBuilt(ZoneModel zoneModel, ZoneController zoneController)
        {
            WorldModel.AddActiveZoneModel(zoneModel);
            AddActiveZoneController(zoneController);
        }

        /// <summary>
        /// Adding the same controller twice throws. The event fires only when dispatch is enabled
        /// and something is subscribed.
        /// </summary>
        public void AddActiveZoneController(ZoneController zoneController)
        {
            if (ActiveZoneControllers.Contains(zoneController))
            {
                throw new Exception("WorldController already contains active ZoneController with ID " + zoneController.ID);
            }
            ActiveZoneControllers.Add(zoneController);

            if (dispatchZoneControllerAdded && ZoneActivated != null)
            {
                ZoneActivated(zoneController);
            }
        }

        /// <summary>
        /// Linear search over the active controllers; returns null when no ID matches.
        /// </summary>
        public ZoneController GetZoneControllerByID(string ID)
        {
            for (int i = 0; i < ActiveZoneControllers.Count; i++)
            {
                if (ActiveZoneControllers[i].ID == ID)
                {
                    return ActiveZoneControllers[i];
                }
            }

            return null;
        }
    }
}
