/*
 * Loads and instantiates a currency prefab by code on the shared coroutine runner, then hands the
 * instance and its code to the completion handler.
 */
using CoRoutine;
using DIFramework;
using System.Collections;
using UnityEngine;
using Utils;

namespace Currency.Commands
{
	public class SpawnCurrencyViewCMD
	{
		private string currencyCode;
		private string renderLayer;

		private System.Action<CurrencyView, string> onCompleteHandler;
		private Transform parentTransform;

		private CoRoutineRunner coRoutineRunner;

		public SpawnCurrencyViewCMD(string currencyCode, string renderLayer, System.Action<CurrencyView, string> onCompleteHandler, Transform parentTransform = null)
		{
			this.currencyCode = currencyCode;
			this.renderLayer = renderLayer;

			this.onCompleteHandler = onCompleteHandler;
			this.parentTransform = parentTransform;

			coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
		}

		public void Execute()
		{
			coRoutineRunner.StartCoroutine(loadView());
		}

		private IEnumerator loadView()
		{
			// Delay the load of the model a frame, to ensure the caller has enough time to register for the onCompleteHandler
			yield return null;

			// The prefab path is the Currency resource folder plus the code, so the gold view
			// loads from Currency/GC.
			CurrencyView currencyViewRes = Resources.Load<CurrencyView>(CurrencyView.RESOURCE_PATH + currencyCode);
			CurrencyView currencyViewInstance = Object.Instantiate(currencyViewRes);

			// Every child gets the named layer, so cameras that cull by layer see the whole view.
			LayerUtils.SetLayerRecursively(currencyViewInstance.gameObject, LayerMask.NameToLayer(renderLayer));

			if (parentTransform != null)
			{
				// Passing false keeps the prefab's local position, rotation and scale under the
				// new parent.
				currencyViewInstance.transform.SetParent(parentTransform, false);
			}

			onCompleteHandler(currencyViewInstance, currencyCode);
		}
	}
}
