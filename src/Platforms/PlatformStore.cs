using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;

namespace Platforms
{
	/// <summary>
	/// The game's store. Once the player is logged in it loads the store (StoreConfig.StoreId) and
	/// its catalog from PlayFab, hands the items to the platform's store extension, and then
	/// emits them once on Ready (late subscribers get them too). Purchases priced in virtual
	/// currency go to PlayFab; real-money purchases go through the store extension, which
	/// validates the receipt with PlayFab.
	/// </summary>
	public class PlatformStore
	{
		/// <summary>A store entry with its catalog item; Metadata is the platform store's product data (real money only).</summary>
		public class CatalogStoreItem
		{
			public string ItemId { get; private set; }
			public StoreItem StoreItem { get; private set; }
			public CatalogItem CatalogItem { get; private set; }
			public ProductMetadata Metadata { get; set; }

			public CatalogStoreItem(StoreItem storeItem, CatalogItem catalogItem)
			{
				ItemId = storeItem.ItemId;
				StoreItem = storeItem;
				CatalogItem = catalogItem;
			}
		}

		/// <summary>
		/// The outcome of a purchase: PurchaseItemResult for a virtual-currency purchase, Product
		/// for a real-money one, Error when it failed.
		/// </summary>
		public class PurchaseEvent
		{
			public CatalogStoreItem Item { get; private set; }
			public string CurrencyCode { get; private set; }
			public PurchaseItemResult PurchaseItemResult { get; private set; }
			public Product Product { get; private set; }
			public PlayFabError Error { get; private set; }

			public PurchaseEvent(CatalogStoreItem item, string currencyCode, PurchaseItemResult purchaseItemResult)
			{
				Item = item;
				CurrencyCode = currencyCode;
				PurchaseItemResult = purchaseItemResult;
			}

			public PurchaseEvent(CatalogStoreItem item, string currencyCode, Product product)
			{
				Item = item;
				CurrencyCode = currencyCode;
				Product = product;
			}

			public PurchaseEvent(CatalogStoreItem item, string currencyCode, PlayFabError error)
			{
				Item = item;
				CurrencyCode = currencyCode;
				Error = error;
			}

			public PurchaseEvent(CatalogStoreItem item, string currencyCode, Product product, PlayFabError error)
			{
				Item = item;
				CurrencyCode = currencyCode;
				Product = product;
				Error = error;
			}
		}

		private class PendingPurchase
		{
			public Action<PurchaseEvent> OnSuccess;
			public Action<PurchaseEvent> OnError;
		}

		/// <summary>Continues once an IObservable&lt;Unit&gt; step gives a value or completes, or fails once.</summary>
		private class StepObserver : IObserver<Unit>
		{
			private readonly Action onDone;
			private readonly Action<Exception> onFailed;
			private bool finished;

			public StepObserver(Action onDone, Action<Exception> onFailed)
			{
				this.onDone = onDone;
				this.onFailed = onFailed;
			}

			public void OnNext(Unit value)
			{
				OnCompleted();
			}

			public void OnCompleted()
			{
				if (finished) return;
				finished = true;
				onDone();
			}

			public void OnError(Exception error)
			{
				if (finished) return;
				finished = true;
				onFailed(error);
			}
		}

		private readonly ReplaySubject<List<CatalogStoreItem>> ready = new ReplaySubject<List<CatalogStoreItem>>();
		private readonly IPlatformStoreExtension extension;
		private readonly Platforms.Logger.Logger logger;
		private readonly Dictionary<string, PendingPurchase> pendingPurchases = new Dictionary<string, PendingPurchase>();
		private List<CatalogStoreItem> storeItems;
		private bool loading;
		private bool loaded;
		private bool extensionReady;

		/// <summary>
		/// extension may be null when the platform has no store of its own; then only
		/// virtual-currency purchases work.
		/// </summary>
		internal PlatformStore(string storeId, PlatformAccount account, IPlatformStoreExtension extension)
		{
			logger = Platforms.Logger.Logger.GetLogger(this);
			StoreConfig = new StoreConfig(storeId);
			StoreMap = new Dictionary<string, CatalogStoreItem>();
			PlayFab = account.PlayFab;
			this.extension = extension;

			if (extension != null)
			{
				extension.PurchaseSuccess += OnExtensionPurchaseSuccess;
				extension.PurchaseFail += OnExtensionPurchaseFail;
			}

			account.LoggedIn += OnLoggedIn;
			if (account.LoginResult != null)
			{
				OnLoggedIn(account.LoginResult);
			}
		}

		/// <summary>Emits the store's items once they are loaded.</summary>
		public IObservable<List<CatalogStoreItem>> Ready
		{
			get
			{
				return ready;
			}
		}

		/// <summary>Every item of the store's catalog, sold in the store or not.</summary>
		public List<CatalogItem> Catalog { get; private set; }

		/// <summary>The store's items by item ID.</summary>
		public Dictionary<string, CatalogStoreItem> StoreMap { get; private set; }

		public StoreConfig StoreConfig { get; private set; }

		public PlayFabWrapper PlayFab { get; private set; }

		/// <summary>
		/// Buys the item at its price in currencyCode. Exactly one of the callbacks is called with
		/// the outcome.
		/// </summary>
		public void Purchase(CatalogStoreItem item, string currencyCode, Action<PurchaseEvent> onSuccess, Action<PurchaseEvent> onError)
		{
			if (Currency.GetCurrencyDataByCode(currencyCode).IsRealMoney)
			{
				PurchaseWithRealMoney(item, currencyCode, onSuccess, onError);
			}
			else
			{
				PurchaseWithVirtualCurrency(item, currencyCode, onSuccess, onError);
			}
		}

		#region Loading

		private void OnLoggedIn(LoginResult result)
		{
			// The store and catalog are the title's, not the player's: loaded once. A failed load
			// is tried again on the next login.
			if (loading || loaded)
			{
				return;
			}

			loading = true;

			if (extension == null)
			{
				LoadStore();
				return;
			}

			extension.OnLogin(this, result).Subscribe(new StepObserver(LoadStore, ex =>
			{
				logger.Error("Store extension login failed: [{0}]", ex.Message);
				LoadStore();
			}));
		}

		private void LoadStore()
		{
			PlayFab.GetStoreItems(StoreConfig.StoreId, storeResult =>
			{
				StoreConfig.CatalogVersion = storeResult.CatalogVersion;

				PlayFab.GetCatalogItems(StoreConfig.CatalogVersion, catalogResult => OnStoreLoaded(storeResult.Store, catalogResult.Catalog), OnLoadFailed);
			}, OnLoadFailed);
		}

		private void OnLoadFailed(PlayFabError error)
		{
			loading = false;
			logger.Error("Loading store [{0}] failed: [{1}] {2}", StoreConfig.StoreId, error.Error, error.ErrorMessage);
		}

		private void OnStoreLoaded(List<StoreItem> store, List<CatalogItem> catalog)
		{
			Catalog = catalog;

			Dictionary<string, CatalogItem> catalogById = new Dictionary<string, CatalogItem>();
			for (int i = 0; i < catalog.Count; i++)
			{
				catalogById[catalog[i].ItemId] = catalog[i];
			}

			storeItems = new List<CatalogStoreItem>();
			for (int i = 0; i < store.Count; i++)
			{
				CatalogItem catalogItem;
				if (!catalogById.TryGetValue(store[i].ItemId, out catalogItem))
				{
					logger.Warning("Store [{0}] sells [{1}], which catalog [{2}] lacks. Ignoring.", StoreConfig.StoreId, store[i].ItemId, StoreConfig.CatalogVersion);
					continue;
				}

				CatalogStoreItem item = new CatalogStoreItem(store[i], catalogItem);
				storeItems.Add(item);
				StoreMap[item.ItemId] = item;
			}

			if (extension == null)
			{
				OnReady();
				return;
			}

			// The store is usable without the platform store (virtual currency); a real-money
			// purchase tries to set it up again.
			extension.ProcessCatalog(storeItems).Subscribe(new StepObserver(() =>
			{
				extensionReady = true;
				OnReady();
			}, ex =>
			{
				logger.Error("Platform store setup failed: [{0}]", ex.Message);
				OnReady();
			}));
		}

		private void OnReady()
		{
			loading = false;
			loaded = true;

			ready.OnNext(storeItems);
			ready.OnCompleted();
		}

		#endregion

		#region Purchases

		private void PurchaseWithVirtualCurrency(CatalogStoreItem item, string currencyCode, Action<PurchaseEvent> onSuccess, Action<PurchaseEvent> onError)
		{
			uint price;
			if (!item.StoreItem.VirtualCurrencyPrices.TryGetValue(currencyCode, out price))
			{
				Fail(item, currencyCode, "The item is not sold for " + currencyCode + ".", onError);
				return;
			}

			PlayFab.PurchaseItem(item.ItemId, currencyCode, (int)price, StoreConfig.CatalogVersion, StoreConfig.StoreId, result =>
			{
				if (onSuccess != null) onSuccess(new PurchaseEvent(item, currencyCode, result));
			}, error =>
			{
				logger.Warning("Purchase of [{0}] for [{1}] failed: [{2}] {3}", item.ItemId, currencyCode, error.Error, error.ErrorMessage);
				if (onError != null) onError(new PurchaseEvent(item, currencyCode, error));
			});
		}

		private void PurchaseWithRealMoney(CatalogStoreItem item, string currencyCode, Action<PurchaseEvent> onSuccess, Action<PurchaseEvent> onError)
		{
			if (extension == null || extension.CurrencyType != CurrencyType.Real || storeItems == null)
			{
				Fail(item, currencyCode, "No store sells for real money here.", onError);
				return;
			}

			// The extension answers through its events; the waiting callbacks are found by item.
			pendingPurchases[item.ItemId] = new PendingPurchase() { OnSuccess = onSuccess, OnError = onError };

			if (extensionReady)
			{
				extension.Purchase(item, currencyCode);
				return;
			}

			extension.ProcessCatalog(storeItems).Subscribe(new StepObserver(() =>
			{
				extensionReady = true;
				extension.Purchase(item, currencyCode);
			}, ex =>
			{
				pendingPurchases.Remove(item.ItemId);
				Fail(item, currencyCode, "The platform store is not available: " + ex.Message, onError);
			}));
		}

		private void OnExtensionPurchaseSuccess(PurchaseEvent purchaseEvent)
		{
			PendingPurchase pending = TakePending(purchaseEvent);
			if (pending != null && pending.OnSuccess != null) pending.OnSuccess(purchaseEvent);
		}

		private void OnExtensionPurchaseFail(PurchaseEvent purchaseEvent)
		{
			PendingPurchase pending = TakePending(purchaseEvent);
			if (pending != null && pending.OnError != null) pending.OnError(purchaseEvent);
		}

		private PendingPurchase TakePending(PurchaseEvent purchaseEvent)
		{
			PendingPurchase pending;
			if (!pendingPurchases.TryGetValue(purchaseEvent.Item.ItemId, out pending))
			{
				// e.g. a purchase left unfinished in an earlier session, delivered again at start.
				logger.Info("Purchase result for [{0}] with no purchase waiting for it.", purchaseEvent.Item.ItemId);
				return null;
			}

			pendingPurchases.Remove(purchaseEvent.Item.ItemId);
			return pending;
		}

		private void Fail(CatalogStoreItem item, string currencyCode, string message, Action<PurchaseEvent> onError)
		{
			logger.Warning("Purchase of [{0}] for [{1}] failed: {2}", item.ItemId, currencyCode, message);

			PlayFabError error = new PlayFabError() { Error = PlayFabErrorCode.UnknownError, ErrorMessage = message };
			if (onError != null) onError(new PurchaseEvent(item, currencyCode, error));
		}

		#endregion
	}
}
