/*
 * Builds a Resources path from the chest's rarity, optionally the zone variant of it, then loads
 * and instantiates that ChestView prefab. It optionally moves the whole hierarchy to a named
 * layer, then hands the instance and the model to the callback. Everything runs synchronously
 * inside Execute.
 */
using UnityEngine;

namespace Inventory.Chests.Commands
{
    public class SpawnChestViewCMD
    {
        private const string CHEST_RESOURCES_PATH = "Chests/";
        private const string CHEST_ZONE_SUFFIX = "_zone";

        private ChestItemModel chestItemModel;
        private System.Action<ChestView, ChestItemModel> onCompleteHandler;
        private string renderLayer;
        private bool useZoneMesh;

        public SpawnChestViewCMD(ChestItemModel chestItemModel, bool useZoneMesh, System.Action<ChestView, ChestItemModel> onCompleteHandler, string renderLayer = null)
        {
            this.chestItemModel = chestItemModel;
            this.useZoneMesh = useZoneMesh;
            this.onCompleteHandler = onCompleteHandler;
            this.renderLayer = renderLayer;
        }

        public void Execute()
        {
            // Uses the rarity's numeric enum value. For example, value 2 gives "Chests/chest2",
            // and with useZoneMesh it gives "Chests/chest2_zone".
            string prefabName = CHEST_RESOURCES_PATH + ChestItemModel.CHEST_PREFIX + (int)chestItemModel.RarityType;
            if(useZoneMesh)
            {
                prefabName = prefabName + CHEST_ZONE_SUFFIX;
            }
            ChestView chestPrefab = Resources.Load<ChestView>(prefabName);
            ChestView chestVieWInstance = Object.Instantiate(chestPrefab);

            // A null or empty renderLayer leaves the prefab's layers unchanged.
            if (!string.IsNullOrEmpty(renderLayer))
            {
                Utils.LayerUtils.SetLayerRecursively(chestVieWInstance.gameObject, LayerMask.NameToLayer(renderLayer));
            }

            // The callback runs before Execute returns.
            onCompleteHandler.Invoke(chestVieWInstance, chestItemModel);
        }
    }
}
