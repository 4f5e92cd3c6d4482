/*
 * Validates iOS App Store purchases with PlayFab for the Unity purchasing flow, and is active only
 * on iOS device builds.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;

namespace Platforms.Store
{
	public class IosStore : UnityPurchasingStore
	{
        public override int EnabledForPlatform(PlatformType type)
        {
            return (type == PlatformType.Ios && !Application.isEditor) ? 10 : -1;
        }

        public override void ValidateReceipt(PurchaseEventArgs e, Action onSuccess, Action<PlayFabError> onError)
        {
            // The Unity receipt is a JSON object, and only its Payload field is sent. The currency
            // code goes with it, along with the price in hundredths: a price of 0.99 becomes 99
            // after rounding.
            Dictionary<string, object> receipt = JsonWrapper.DeserializeObject<Dictionary<string, object>>(e.purchasedProduct.receipt);
            string payload = receipt["Payload"].ToString();

            playFab.ValidateIOSReceipt(payload, e.purchasedProduct.metadata.isoCurrencyCode, Convert.ToInt32(e.purchasedProduct.metadata.localizedPrice * 100), (result) =>
            {
                onSuccess();
            }, onError);
        }
	}
}
