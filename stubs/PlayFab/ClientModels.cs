// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels), with the
// SDK's names: only the models and fields that the game sends or reads, plus the few catalog
// fields that the server stand-in needs to answer as PlayFab does (IsStackable, result tables).
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	/// <summary>
	/// The SDK's enum also holds Latest and Specific; only Live exists here.
	/// </summary>
	public enum CloudScriptRevisionOption { Live }

	// Accounts

	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool? CreateAccount;
	}

	public class LoginWithAndroidDeviceIDRequest
	{
		public string TitleId;
		public string AndroidDeviceId;
		public string AndroidDevice;
		public bool? CreateAccount;
	}

	public class LoginWithGoogleAccountRequest
	{
		public string TitleId;
		public string ServerAuthCode;
		public bool? CreateAccount;
	}

	/// <summary>
	/// The SDK's login result carries more, such as the entity token and last login time; only
	/// these three fields exist here.
	/// </summary>
	public class LoginResult
	{
		public string PlayFabId;
		public string SessionTicket;
		public bool NewlyCreated;
	}

	public class LinkAndroidDeviceIDRequest
	{
		public string AndroidDeviceId;
		public string AndroidDevice;
		public bool? ForceLink;
	}

	public class LinkAndroidDeviceIDResult { }

	public class UnlinkAndroidDeviceIDRequest
	{
		public string AndroidDeviceId;
	}

	public class UnlinkAndroidDeviceIDResult { }

	public class LinkIOSDeviceIDRequest
	{
		public string DeviceId;
		public bool? ForceLink;
	}

	public class LinkIOSDeviceIDResult { }

	public class LinkGoogleAccountRequest
	{
		public string ServerAuthCode;
		public bool? ForceLink;
	}

	public class LinkGoogleAccountResult { }

	public class UnlinkGoogleAccountRequest { }

	public class UnlinkGoogleAccountResult { }

	public class LinkSteamAccountRequest
	{
		public string SteamTicket;
		public bool? ForceLink;
	}

	public class LinkSteamAccountResult { }

	public class UnlinkKongregateAccountRequest { }

	public class UnlinkKongregateAccountResult { }

	// Title and player data

	public class GetTitleDataRequest
	{
		public List<string> Keys;
	}

	public class GetTitleDataResult
	{
		public Dictionary<string, string> Data;
	}

	public class GetUserDataRequest
	{
		public List<string> Keys;
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult { }

	public class GetTimeRequest { }

	public class GetTimeResult
	{
		/// <summary>The server's time, in UTC.</summary>
		public DateTime Time;
	}

	public class WriteClientPlayerEventRequest
	{
		public string EventName;
		public Dictionary<string, object> Body;
	}

	public class WriteEventResponse
	{
		public string EventId;
	}

	// Catalog, stores and inventory

	public class CatalogItem
	{
		public string ItemId;
		public string ItemClass;
		public string CatalogVersion;
		public string DisplayName;
		public string Description;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public string CustomData;
		public bool IsStackable;
		public CatalogItemConsumableInfo Consumable;
		public CatalogItemContainerInfo Container;
		public CatalogItemBundleInfo Bundle;
	}

	public class CatalogItemConsumableInfo
	{
		public uint? UsageCount;
		public uint? UsagePeriod;
	}

	public class CatalogItemContainerInfo
	{
		public List<string> ItemContents;
		public List<string> ResultTableContents;
		public Dictionary<string, uint> VirtualCurrencyContents;
	}

	public class CatalogItemBundleInfo
	{
		public List<string> BundledItems;
		public List<string> BundledResultTables;
		public Dictionary<string, uint> BundledVirtualCurrencies;
	}

	public class StoreItem
	{
		public string ItemId;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public object CustomData;
	}

	public class ItemInstance
	{
		public string ItemId;
		public string ItemInstanceId;
		public string ItemClass;
		public string DisplayName;
		public string CatalogVersion;
		public DateTime? Expiration;
		public int? RemainingUses;
		public int? UsesIncrementedBy;
		public Dictionary<string, string> CustomData;
	}

	public class GetCatalogItemsRequest
	{
		public string CatalogVersion;
	}

	public class GetCatalogItemsResult
	{
		public List<CatalogItem> Catalog;
	}

	public class GetStoreItemsRequest
	{
		public string StoreId;
	}

	public class GetStoreItemsResult
	{
		public string CatalogVersion;
		public List<StoreItem> Store;
	}

	public class GetUserInventoryRequest { }

	public class GetUserInventoryResult
	{
		public List<ItemInstance> Inventory;
		public Dictionary<string, int> VirtualCurrency;
	}

	public class PurchaseItemRequest
	{
		public string ItemId;
		public string VirtualCurrency;
		public int Price;
		public string CatalogVersion;
		public string StoreId;
	}

	public class PurchaseItemResult
	{
		public List<ItemInstance> Items;
	}

	public class UnlockContainerInstanceRequest
	{
		public string ContainerItemInstanceId;
		public string CatalogVersion;
	}

	public class UnlockContainerItemRequest
	{
		public string ContainerItemId;
		public string CatalogVersion;
	}

	/// <summary>
	/// The SDK's result also names the unlocked container and key instances, which this stub leaves
	/// out.
	/// </summary>
	public class UnlockContainerItemResult
	{
		public List<ItemInstance> GrantedItems;
		/// <summary>The virtual currency the container granted (not the new balances).</summary>
		public Dictionary<string, uint> VirtualCurrency;
	}

	// Receipts

	public class ValidateGooglePlayPurchaseRequest
	{
		/// <summary>
		/// The SDK's request also takes CurrencyCode and PurchasePrice, which this stub leaves out.
		/// </summary>
		public string ReceiptJson;
		public string Signature;
	}

	public class ValidateGooglePlayPurchaseResult { }

	public class ValidateIOSReceiptRequest
	{
		public string ReceiptData;
		public string CurrencyCode;
		public int PurchasePrice;
	}

	public class ValidateIOSReceiptResult { }

	// CloudScript

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		public object FunctionParameter;
		/// <summary>
		/// The SDK's request also has SpecificRevision, which goes with the Specific option that
		/// this stub lacks.
		/// </summary>
		public CloudScriptRevisionOption? RevisionSelection;
		public bool? GeneratePlayStreamEvent;
	}

	public class ExecuteCloudScriptResult
	{
		/// <summary>What the function returned: a PlayFab.Json.JsonObject for a JavaScript object.</summary>
		public object FunctionResult;
		/// <summary>Set when the function threw or does not exist; FunctionResult is then null.</summary>
		public ScriptExecutionError Error;
	}

	/// <summary>
	/// The SDK's error also carries a StackTrace, absent here.
	/// </summary>
	public class ScriptExecutionError
	{
		public string Error;
		public string Message;
	}
}
