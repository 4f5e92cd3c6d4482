/*
 * Google Play store variant: EnabledForPlatform returns -1 except on an Android device outside the
 * editor, where it returns 11. Each purchase receipt is validated with PlayFab and reported to the
 * IFlareSdk service.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using Platforms;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using DIFramework;
using Lanralio;

namespace Platforms.Flare
{
    public class FlareAndroidStore : FlareUnityPurchasingStore
	{
        public override int EnabledForPlatform(PlatformType type)
        {
            if (type != PlatformType.Android || Application.isEditor)
                return -1;

            return 11;
        }

        public override void ValidateReceipt(PurchaseEventArgs e, Action onSuccess, Action<PlayFabError> onError)
        {
            // The receipt is JSON whose Payload field is itself a JSON string holding json and
            // signature; a missing key throws KeyNotFoundException.
            var receiptDict = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, object>>(e.purchasedProduct.receipt);
            var payload = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>((string)receiptDict["Payload"]);
            playFab.ValidateGooglePlayPurchase(payload["json"], payload["signature"], (ValidateGooglePlayPurchaseResult result) => onSuccess(), onError);

            var id = e.purchasedProduct.definition.id;
            var currency = e.purchasedProduct.metadata.isoCurrencyCode;
            // Flare is told at once, whatever PlayFab later decides; onSuccess runs only after
            // PlayFab accepts.
            AppContext.Container.GetRegisteredInstance<IFlareSdk>().ValidateReceipt(id, currency, payload["json"], payload["signature"]);
        }
    }
}
