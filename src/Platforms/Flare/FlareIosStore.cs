/*
 * Apple store variant: EnabledForPlatform returns -1 except on an iOS device outside the editor,
 * where it returns 11. Each receipt's Payload is validated with PlayFab and also reported to the
 * IFlareSdk service.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using Platforms;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using DIFramework;
using System.Collections.Generic;
using Lanralio;

namespace Platforms.Flare
{
    public class FlareIosStore : FlareUnityPurchasingStore
    {
        public override int EnabledForPlatform(PlatformType type)
        {
            if (type != PlatformType.Ios || Application.isEditor)
                return -1;

            return 11;
        }

        public override void ValidateReceipt(PurchaseEventArgs e, Action onSuccess, Action<PlayFabError> onError)
        {
            var receiptDict = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, object>>(e.purchasedProduct.receipt);
            var receiptStr = receiptDict["Payload"].ToString();
            // PlayFab receives the price in minor units, so a localized price of 4.99 is sent as
            // 499.
            playFab.ValidateIOSReceipt(receiptStr, e.purchasedProduct.metadata.isoCurrencyCode, Convert.ToInt32(e.purchasedProduct.metadata.localizedPrice * 100), (ValidateIOSReceiptResult result) => onSuccess(), onError);

            var id = e.purchasedProduct.definition.id;
            var currency = e.purchasedProduct.metadata.isoCurrencyCode;
            // Flare gets the same receipt string with an empty signature and is called without
            // waiting for PlayFab's answer.
            AppContext.Container.GetRegisteredInstance<IFlareSdk>().ValidateReceipt(id, currency, receiptStr, string.Empty);
        }
    }
}
