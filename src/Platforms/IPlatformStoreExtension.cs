using System;
using System.Collections.Generic;
using UniRx;
using PlayFab.ClientModels;

namespace Platforms
{
	/// <summary>
	/// The platform's own store (real-money billing) behind PlatformStore. Helper picks the one
	/// with the highest EnabledForPlatform for the running platform (-1 means not used there).
	/// </summary>
	public interface IPlatformStoreExtension
	{
		/// <summary>Raised when a purchase started with Purchase (or delivered late) is paid and validated.</summary>
		event Action<PlatformStore.PurchaseEvent> PurchaseSuccess;

		/// <summary>Raised when a purchase fails, is cancelled or its receipt is refused.</summary>
		event Action<PlatformStore.PurchaseEvent> PurchaseFail;

		CurrencyType CurrencyType { get; }

		int EnabledForPlatform(PlatformType type);

		/// <summary>Called once the player is logged in; completes when the extension is set up.</summary>
		IObservable<Unit> OnLogin(PlatformStore platformStore, LoginResult result);

		/// <summary>
		/// Called with the store's items once they are loaded from PlayFab; completes when the
		/// platform store can sell them, errors if it cannot. Subscribing again retries.
		/// </summary>
		IObservable<Unit> ProcessCatalog(List<PlatformStore.CatalogStoreItem> catalog);

		/// <summary>Starts a purchase; the result comes through PurchaseSuccess or PurchaseFail.</summary>
		void Purchase(PlatformStore.CatalogStoreItem item, string currencyCode);
	}
}
