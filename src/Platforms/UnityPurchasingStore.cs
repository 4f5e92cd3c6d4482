/*
 * Connects Unity IAP to the PlayFab-backed PlatformStore for real-money items. OnLogin must run
 * first to store the logger, the PlatformStore and the PlayFab wrapper. ProcessCatalog then keeps
 * the catalog and returns an observable; subscribing to it starts Unity purchasing, and
 * OnInitialized or OnInitializeFailed notifies the waiting observers. Purchases start in Purchase,
 * and Unity then calls ProcessPurchase, which passes the receipt to the subclass's ValidateReceipt
 * and raises PurchaseSuccess or PurchaseFail from its callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;
using Platforms.Logger;

namespace Platforms
{
    public abstract class UnityPurchasingStore : IPlatformStoreExtension, IStoreListener
    {
        /// <summary>
        /// Raised after a receipt validates, with the currency code "RM".
        /// </summary>
        public event Action<PlatformStore.PurchaseEvent> PurchaseSuccess;
        /// <summary>
        /// Raised when Unity reports a failed purchase, or when receipt validation fails.
        /// </summary>
        public event Action<PlatformStore.PurchaseEvent> PurchaseFail;

        #region Non-IPlatform

        protected Platforms.Logger.Logger logger;
        protected PlatformStore platformStore;
        protected PlayFabWrapper playFab;
        protected IStoreController storeController;
        /// <summary>
        /// True only between the start of Unity purchasing initialization and its success or
        /// failure callback. Subscribers who arrive in that window wait instead of starting another
        /// initialization.
        /// </summary>
        protected bool initializingUnityPurchasing;

        /// <summary>
        /// Subscribers waiting for the current initialization. Each one is removed again when its
        /// subscription is disposed.
        /// </summary>
        private List<IObserver<Unit>> initializeObservers = new List<IObserver<Unit>>();
        private ConfigurationBuilder configurationBuilder;
        private List<PlatformStore.CatalogStoreItem> catalog;

        public void Dispose()
        {

        }

        #endregion

        public abstract int EnabledForPlatform(PlatformType type);

        /// <summary>
        /// Gets the currency type this store sells for.
        /// </summary>
        public CurrencyType CurrencyType
        {
            get
            {
                return Platforms.CurrencyType.Real;
            }
        }

        /// <summary>
        /// Set up the logger interface, wrappers, and simple callback event handlers.
        /// </summary>
        public IObservable<Unit> OnLogin(PlatformStore platformStore, LoginResult result)
        {
            logger = Platforms.Logger.Logger.GetLogger(this);
            this.platformStore = platformStore;
            this.playFab = platformStore.PlayFab;

            return Observable.ReturnUnit();          
        }

        #region Store Operations
        /// <summary>
        /// Called by PlatformStore when the catalog has been downloaded. Use this to create any needed store items for 
        /// any subsequent storefront interaction.
        /// </summary>
        public IObservable<Unit> ProcessCatalog(List<PlatformStore.CatalogStoreItem> catalog)
        {
            this.catalog = catalog;

            // Nothing runs until someone subscribes, although the catalog is stored when
            // ProcessCatalog is called. Each subscriber joins the waiting list, and only a
            // subscriber who arrives while no initialization is in progress starts one. So a new
            // subscription made after an initialization has finished starts Unity purchasing
            // again.
            return Observable.Create<Unit>(observer =>
            {
                initializeObservers.Add(observer);

                if (initializingUnityPurchasing)
                {
                    return Disposable.Create(() =>
                    {
                        initializeObservers.Remove(observer);
                    });
                }

                initializingUnityPurchasing = true;
                InitializeUnityPurchasing();

                return Disposable.Create(() =>
                {
                    initializeObservers.Remove(observer);
                });
            });            
        }

        /// <summary>
        /// Processes virtual currency purchases via the platform store. ONLY intended for virtual currency purchases, callers
        /// should use PlatformStore to process all other purchases or else PlayFab inventory will be out of sync.
        /// 
        /// Raises PurchaseSuccess or PurchaseFail with a PlatformStore.PurchaseEvent once complete
        /// </summary>
        /// <param name="item">The item to purchase</param>
        /// <param name="currencyCode">Should always be "RM".</param>
        public  void Purchase(PlatformStore.CatalogStoreItem item, string currencyCode)
        {
            // Needs storeController, which is set only in OnInitialized, and looks the product up
            // by the catalog ItemId.
            storeController.InitiatePurchase(storeController.products.WithID(item.ItemId));
        }

        #endregion

        #region IStoreListener

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            initializingUnityPurchasing = false;

            // Copies and clears the list before notifying, so disposals triggered by OnError
            // cannot change the list being iterated.
            List<IObserver<Unit>> cachedInitializeObservers = new List<IObserver<Unit>>(initializeObservers);
            initializeObservers.Clear();

            for (int i = 0; i < cachedInitializeObservers.Count; i++)
            {
                cachedInitializeObservers[i].OnError(new Exception(string.Format("UnityPurchasingStore exception: [{0}]", error)));
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            initializingUnityPurchasing = false;

            storeController = controller;

            // Copies each product's localized metadata onto the catalog entry with the same
            // ItemId.
            Product[] products = controller.products.all;

            for (int i = 0; i < products.Length; i++)
            {
                catalog.Find(v => v.ItemId == products[i].definition.id).Metadata = products[i].metadata;
            }
            
            // Iterates a copy, because disposing a subscription removes its observer from
            // initializeObservers during the calls.
            List<IObserver<Unit>> cachedInitializeObservers = new List<IObserver<Unit>>(initializeObservers);

            for (int i = cachedInitializeObservers.Count - 1; i >= 0; i--)
            {
                cachedInitializeObservers[i].OnNext(Unit.Default);
                cachedInitializeObservers[i].OnCompleted();
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            logger.Warning("OnPurchaseFailed for product [{0}]: [{1}]", product.definition.id, failureReason.ToString());

            // Turns the Unity failure reason into a PlayFabError with the code UnknownError,
            // keeping the reason text as the message.
            PlatformStore.CatalogStoreItem storeItem = platformStore.StoreMap[product.definition.id];
            PlayFabError playFabError = new PlayFabError()
            {
                Error = PlayFabErrorCode.UnknownError,
                ErrorMessage = failureReason.ToString()
            };

            if (PurchaseFail != null)
            {
                PurchaseFail(new PlatformStore.PurchaseEvent(storeItem, "RM", playFabError));
            }
        }

        /// <summary>
        /// Returns Pending so Unity keeps the transaction open. Both validation callbacks then call
        /// ConfirmPendingPurchase, so the transaction is closed whether PlayFab accepts the receipt
        /// or not; only the raised event differs.
        /// </summary>
        public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseDetails)
        {
            // find the store item this product corresponds to
            PlatformStore.CatalogStoreItem storeItem = platformStore.StoreMap[purchaseDetails.purchasedProduct.definition.id];

            ValidateReceipt(purchaseDetails, () =>
            {
                logger.Warning("ProcessPurchase Validated Success: [{0}]", purchaseDetails.purchasedProduct.transactionID);

                storeController.ConfirmPendingPurchase(purchaseDetails.purchasedProduct);

                if (PurchaseSuccess != null)
                {
                    PurchaseSuccess(new PlatformStore.PurchaseEvent(storeItem, "RM", purchaseDetails.purchasedProduct));
                }
            }, error =>
            {
                logger.Warning("ProcessPurchase Validated Fail: [{0}]", purchaseDetails.purchasedProduct.transactionID);

                storeController.ConfirmPendingPurchase(purchaseDetails.purchasedProduct);

                if (PurchaseFail != null)
                {
                    PurchaseFail(new PlatformStore.PurchaseEvent(storeItem, "RM", purchaseDetails.purchasedProduct, error));
                }
            });

            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Each store implements this to send the receipt to PlayFab. The purchase is confirmed
        /// only when one of the two callbacks is called.
        /// </summary>
        public abstract void ValidateReceipt(PurchaseEventArgs e, Action onSuccess, Action<PlayFabError> onError);      

        #endregion

        private void InitializeUnityPurchasing()
        {
            // The builder is made once, from the catalog present at the first initialization, and
            // later initializations reuse it.
            configurationBuilder = configurationBuilder ?? CreateConfigurationBuilder(catalog);

            UnityPurchasing.Initialize(this, configurationBuilder);
        }

        private ConfigurationBuilder CreateConfigurationBuilder(List<PlatformStore.CatalogStoreItem> storeItems)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Only catalog items that have an "RM" price are registered with Unity.
            var storeTypes = storeItems.Where(i => i.StoreItem.VirtualCurrencyPrices.ContainsKey("RM"));

            foreach (var item in storeTypes)
            {
                // An item is Consumable when it has consumable data with a non-null, nonzero
                // UsageCount or UsagePeriod. For example, UsageCount 1 gives Consumable, while
                // UsageCount 0 with UsagePeriod null gives NonConsumable.
                bool consumable = item.CatalogItem.Consumable != null && (item.CatalogItem.Consumable.UsageCount != null && item.CatalogItem.Consumable.UsageCount != 0 || item.CatalogItem.Consumable.UsagePeriod != null && item.CatalogItem.Consumable.UsagePeriod != 0);
                builder.AddProduct(item.ItemId, (consumable) ? ProductType.Consumable : ProductType.NonConsumable);
            }

            return builder;
        }
    }
}
