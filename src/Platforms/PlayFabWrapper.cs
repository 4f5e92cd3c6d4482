/*
 * Turns plain arguments into PlayFab client API requests and passes the caller's callbacks
 * straight through, with no retries or error translation. The constructor sets the process-wide
 * PlayFabSettings.TitleId, so building a wrapper picks the title for every later PlayFabClientAPI
 * call, while the two login requests also carry the stored title ID. Store calls depend on each
 * other in order: GetStoreItems yields the catalog version that GetCatalogItems and PurchaseItem
 * then need, and PlatformStore keeps that order.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

namespace Platforms
{
	/// <summary>
	/// The platform layer's calls to PlayFab: logins and links for the account extensions, the
	/// store and catalog loads, purchases and receipt validation. Each call builds its request and
	/// hands the callbacks to PlayFabClientAPI unchanged.
	/// </summary>
	public class PlayFabWrapper
	{
		private readonly string titleId;

		public PlayFabWrapper(string titleId)
		{
			this.titleId = titleId;
			// This setting is static, so a second wrapper built with another title ID switches all
			// later calls to that title.
			PlayFabSettings.TitleId = titleId;
		}

		#region Account

		public void LoginWithGoogleAccount(string serverAuthCode, Action<LoginResult> onResult, Action<PlayFabError> onError)
		{
			LoginWithGoogleAccountRequest request = new LoginWithGoogleAccountRequest();
			request.TitleId = titleId;
			request.ServerAuthCode = serverAuthCode;
			// With CreateAccount set, a first login with a Google account PlayFab has never seen
			// creates a new player instead of failing.
			request.CreateAccount = true;

			PlayFabClientAPI.LoginWithGoogleAccount(request, onResult, onError);
		}

		public void LinkGoogleAccount(string serverAuthCode, bool force, Action<LinkGoogleAccountResult> onResult, Action<PlayFabError> onError)
		{
			LinkGoogleAccountRequest request = new LinkGoogleAccountRequest();
			request.ServerAuthCode = serverAuthCode;
			// Without ForceLink, linking a Google account that already belongs to another player
			// fails; with it, the link moves to the logged-in player.
			request.ForceLink = force;

			PlayFabClientAPI.LinkGoogleAccount(request, onResult, onError);
		}

		public void UnlinkGoogleAccount(Action<UnlinkGoogleAccountResult> onResult, Action<PlayFabError> onError)
		{
			// The request has no fields because it removes whatever Google account is linked to
			// the logged-in player.
			PlayFabClientAPI.UnlinkGoogleAccount(new UnlinkGoogleAccountRequest(), onResult, onError);
		}

		public void LoginWithAndroidDeviceID(string deviceId, Action<LoginResult> onResult, Action<PlayFabError> onError)
		{
			LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest();
			request.TitleId = titleId;
			request.AndroidDeviceId = deviceId;
			request.AndroidDevice = SystemInfo.deviceModel;
			// Creating the account here lets the device-ID fallback sign-in work on a device's
			// first launch with no Google Play player.
			request.CreateAccount = true;

			PlayFabClientAPI.LoginWithAndroidDeviceID(request, onResult, onError);
		}

		public void LinkAndroidDeviceID(string deviceId, bool force, Action<LinkAndroidDeviceIDResult> onResult, Action<PlayFabError> onError)
		{
			LinkAndroidDeviceIDRequest request = new LinkAndroidDeviceIDRequest();
			request.AndroidDeviceId = deviceId;
			request.AndroidDevice = SystemInfo.deviceModel;
			request.ForceLink = force;

			PlayFabClientAPI.LinkAndroidDeviceID(request, onResult, onError);
		}

		public void UnlinkAndroidDeviceID(string deviceId, Action<UnlinkAndroidDeviceIDResult> onResult, Action<PlayFabError> onError)
		{
			UnlinkAndroidDeviceIDRequest request = new UnlinkAndroidDeviceIDRequest();
			// Only the ID is sent; it must be the same device ID that was linked, or the unlink
			// fails.
			request.AndroidDeviceId = deviceId;

			PlayFabClientAPI.UnlinkAndroidDeviceID(request, onResult, onError);
		}

		#endregion

		#region Store

		/// <summary>Loads a store of the title's primary catalog; the result names that catalog's version.</summary>
		public void GetStoreItems(string storeId, Action<GetStoreItemsResult> onResult, Action<PlayFabError> onError)
		{
			GetStoreItemsRequest request = new GetStoreItemsRequest();
			request.StoreId = storeId;

			PlayFabClientAPI.GetStoreItems(request, onResult, onError);
		}

		public void GetCatalogItems(string catalogVersion, Action<GetCatalogItemsResult> onResult, Action<PlayFabError> onError)
		{
			GetCatalogItemsRequest request = new GetCatalogItemsRequest();
			request.CatalogVersion = catalogVersion;

			PlayFabClientAPI.GetCatalogItems(request, onResult, onError);
		}

		/// <summary>Buys a store item with virtual currency at the given price.</summary>
		public void PurchaseItem(string itemId, string virtualCurrency, int price, string catalogVersion, string storeId, Action<PurchaseItemResult> onResult, Action<PlayFabError> onError)
		{
			PurchaseItemRequest request = new PurchaseItemRequest();
			request.ItemId = itemId;
			request.VirtualCurrency = virtualCurrency;
			request.Price = price;
			request.CatalogVersion = catalogVersion;
			// The price and store must agree with the loaded store's virtual-currency price and
			// catalog version; PlatformStore reads both from the loaded StoreItem and StoreConfig.
			request.StoreId = storeId;

			PlayFabClientAPI.PurchaseItem(request, onResult, onError);
		}

		public void ValidateGooglePlayPurchase(string receiptJson, string signature, Action<ValidateGooglePlayPurchaseResult> onResult, Action<PlayFabError> onError)
		{
			ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();
			request.ReceiptJson = receiptJson;
			// The receipt JSON and its signature are passed as received from Google Play billing,
			// so PlayFab can check the signature against them.
			request.Signature = signature;

			PlayFabClientAPI.ValidateGooglePlayPurchase(request, onResult, onError);
		}

		/// <summary>purchasePrice is in the currency's minor units (4.99 is 499).</summary>
		public void ValidateIOSReceipt(string receiptData, string currencyCode, int purchasePrice, Action<ValidateIOSReceiptResult> onResult, Action<PlayFabError> onError)
		{
			ValidateIOSReceiptRequest request = new ValidateIOSReceiptRequest();
			request.ReceiptData = receiptData;
			request.CurrencyCode = currencyCode;
			request.PurchasePrice = purchasePrice;

			PlayFabClientAPI.ValidateIOSReceipt(request, onResult, onError);
		}

		#endregion
	}
}
