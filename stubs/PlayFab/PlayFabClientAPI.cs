// Stand-in for the PlayFab client SDK's PlayFabClientAPI: the calls the game makes, with the SDK's
// names and callback form. No network: each call is answered by the in-memory server stand-in
// (Server/*.cs) from the title's data file and the stored players, and the answer reaches the
// callback on the next engine frame.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
	/// <summary>
	/// The SDK's calls also take optional customData and extraHeaders arguments, while here only
	/// GetTitleData and WritePlayerEvent take customData and none take extraHeaders.
	/// </summary>
	public static class PlayFabClientAPI
	{
		// Accounts

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.Login(request.TitleId, "CustomId", request.CustomId, request.CreateAccount), resultCallback, errorCallback);
		}

		public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.Login(request.TitleId, "AndroidDeviceId", request.AndroidDeviceId, request.CreateAccount), resultCallback, errorCallback);
		}

		/// <summary>The stand-in takes the server auth code as the Google account's identity.</summary>
		public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.Login(request.TitleId, "Google", request.ServerAuthCode, request.CreateAccount), resultCallback, errorCallback);
		}

		public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => { Server.Link("AndroidDeviceId", request.AndroidDeviceId, request.ForceLink); return new LinkAndroidDeviceIDResult(); }, resultCallback, errorCallback);
		}

		public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => { Server.Unlink("AndroidDeviceId", request.AndroidDeviceId); return new UnlinkAndroidDeviceIDResult(); }, resultCallback, errorCallback);
		}

		public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => { Server.Link("IOSDeviceId", request.DeviceId, request.ForceLink); return new LinkIOSDeviceIDResult(); }, resultCallback, errorCallback);
		}

		public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => { Server.Link("Google", request.ServerAuthCode, request.ForceLink); return new LinkGoogleAccountResult(); }, resultCallback, errorCallback);
		}

		public static void UnlinkGoogleAccount(UnlinkGoogleAccountRequest request, Action<UnlinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => { Server.Unlink("Google", null); return new UnlinkGoogleAccountResult(); }, resultCallback, errorCallback);
		}

		/// <summary>The stand-in takes the Steam ticket as the Steam account's identity.</summary>
		public static void LinkSteamAccount(LinkSteamAccountRequest request, Action<LinkSteamAccountResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => { Server.Link("Steam", request.SteamTicket, request.ForceLink); return new LinkSteamAccountResult(); }, resultCallback, errorCallback);
		}

		public static void UnlinkKongregate(UnlinkKongregateAccountRequest request, Action<UnlinkKongregateAccountResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => { Server.Unlink("Kongregate", null); return new UnlinkKongregateAccountResult(); }, resultCallback, errorCallback);
		}

		// Title and player data

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			// customData is ignored here, while the SDK hands it back on the result's CustomData,
			// which these result models lack.
			Server.Call(() => Server.GetTitleData(request.Keys), resultCallback, errorCallback);
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.GetUserData(request.Keys, false), resultCallback, errorCallback);
		}

		/// <summary>Data that only the server (CloudScript) writes, such as the daily reward progress.</summary>
		public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.GetUserData(request.Keys, true), resultCallback, errorCallback);
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.UpdateUserData(request), resultCallback, errorCallback);
		}

		public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// The time is this machine's UTC clock shifted by Server.ClockOffset, not PlayFab's
			// own clock.
			Server.Call(() => { Server.Session(); return new GetTimeResult { Time = DateTime.UtcNow + Server.ClockOffset }; }, resultCallback, errorCallback);
		}

		/// <summary>The event is kept with the stored player (its Events list).</summary>
		public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Server.Call(() => Server.WritePlayerEvent(request), resultCallback, errorCallback);
		}

		// Catalog, stores and inventory

		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.GetCatalogItems(request.CatalogVersion), resultCallback, errorCallback);
		}

		public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.GetStoreItems(request.StoreId), resultCallback, errorCallback);
		}

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(Server.GetUserInventory, resultCallback, errorCallback);
		}

		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.PurchaseItem(request), resultCallback, errorCallback);
		}

		public static void UnlockContainerInstance(UnlockContainerInstanceRequest request, Action<UnlockContainerItemResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.UnlockContainer(Server.Session().Owned(request.ContainerItemInstanceId), request.CatalogVersion), resultCallback, errorCallback);
		}

		public static void UnlockContainerItem(UnlockContainerItemRequest request, Action<UnlockContainerItemResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.UnlockContainer(Server.Session().OwnedItem(request.ContainerItemId), request.CatalogVersion), resultCallback, errorCallback);
		}

		// Receipts

		/// <summary>Grants the receipt's product (its "productId") once; the signature must be present.</summary>
		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() =>
			{
				// The signature is not checked against the title's Google Play key as PlayFab
				// does; an empty one is passed on as null.
				Server.ValidateReceipt(request.ReceiptJson, Server.ReceiptField(request.ReceiptJson, "productId"), string.IsNullOrEmpty(request.Signature) ? null : request.Signature);
				return new ValidateGooglePlayPurchaseResult();
			}, resultCallback, errorCallback);
		}

		/// <summary>Grants the receipt's product (its "productId", the receipt being JSON) once.</summary>
		public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() =>
			{
				// The receipt is not checked with Apple here, and CurrencyCode and PurchasePrice,
				// which PlayFab requires, are not passed on.
				Server.ValidateReceipt(request.ReceiptData, Server.ReceiptField(request.ReceiptData, "productId"), "");
				return new ValidateIOSReceiptResult();
			}, resultCallback, errorCallback);
		}

		// CloudScript

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Server.Call(() => Server.ExecuteCloudScript(request), resultCallback, errorCallback);
		}
	}
}
