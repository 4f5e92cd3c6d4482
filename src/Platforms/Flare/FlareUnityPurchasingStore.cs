/*
 * Base for the store variants that reports every processed purchase to the IFlareSdk service with
 * its price, currency code, product id and a quantity of 1, then returns whatever the base store's
 * ProcessPurchase decides.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine.Purchasing;
using DIFramework;
using Lanralio;

namespace Platforms.Flare
{
	public abstract class FlareUnityPurchasingStore : UnityPurchasingStore
	{
        public override PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseDetails)
        {
            var metadata = purchaseDetails.purchasedProduct.metadata;
            var sdk = AppContext.Instance.DependencyContainer.GetRegisteredInstance<IFlareSdk>();
            sdk.TrackPurchase((double)metadata.localizedPrice, metadata.isoCurrencyCode, purchaseDetails.purchasedProduct.definition.id, 1);

            return base.ProcessPurchase(purchaseDetails);
        }
    }
}
