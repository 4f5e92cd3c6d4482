/*
 * Loads and instantiates a zone key's view prefab on the shared coroutine runner, then hands the
 * result to a callback. Execute returns at once. The callback runs at least a frame later, after
 * the view has been moved onto the requested render layer.
 */
using System;
using System.Collections;
using CoRoutine;
using DIFramework;
using UI;
using UnityEngine;
using Utils;

namespace Inventory.ZoneKeys.Commands
{
    public class SpawnZoneKeyViewCMD
    {
        private ZoneKeyItemModel zoneKeyItemModel;
        private string renderLayerName;
        private Action<ZoneKeyView, ItemModel> onCompleteHandler;
        private CoRoutineRunner coRoutineRunner;

        public SpawnZoneKeyViewCMD(ZoneKeyItemModel zoneKeyItemModel, string renderLayerName, Action<ZoneKeyView, ItemModel> onCompleteHandler)
        {
            this.zoneKeyItemModel = zoneKeyItemModel;
            this.renderLayerName = renderLayerName;
            this.onCompleteHandler = onCompleteHandler;

            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
        }
        
        public void Execute()
        {
            coRoutineRunner.StartCoroutine(loadView());
        }
        
        private IEnumerator loadView()
        {
            // Waits one frame before loading, so the callback never runs inside the Execute call.
            yield return null;

            // The prefab path comes from the model ID: ID "k1" loads "Keys/k1".
            var zoneKeyViewRes = Resources.Load<ZoneKeyView>("Keys/" + zoneKeyItemModel.ID);
            var zoneKeyViewInstance = UnityEngine.Object.Instantiate(zoneKeyViewRes);
            LayerUtils.SetLayerRecursively(zoneKeyViewInstance.gameObject, LayerMask.NameToLayer(renderLayerName));
            
            onCompleteHandler.Invoke(zoneKeyViewInstance, zoneKeyItemModel);
        }
    }
}
