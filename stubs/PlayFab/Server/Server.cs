// Part of the PlayFab server stand-in: what the server does for each client call. A call is
// served at once against the title (Title) and the signed-in player (Players); its answer reaches
// the client's callback on the next engine frame (Engine.Tick), like a network round trip. A call
// that fails leaves the stored players as they were; a player event is printed as it is kept. An
// engine reset forgets the session, the loaded title and players and the answers not yet delivered.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	internal class PlayFabException : Exception
	{
		public readonly PlayFabError Error;

		public PlayFabException(PlayFabError error) : base(error.ErrorMessage) { Error = error; }
	}

	internal static partial class Server
	{
		private static readonly List<Action> answers = new List<Action>();
		private static System.Random random = new System.Random();
		private static string sessionPlayFabId;
		private static bool changed;

		/// <summary>Stand-in only: how far the time that GetTime answers runs from the machine's clock (tests set it; a reset clears it).</summary>
		internal static TimeSpan ClockOffset;

		static Server()
		{
			Engine.Tick += DeliverAnswers;
			Engine.Resetting += Forget;
		}

		public static PlayFabException Fail(PlayFabErrorCode code, string message)
		{
			int httpCode = code == PlayFabErrorCode.NotAuthenticated ? 401 : code == PlayFabErrorCode.InternalServerError ? 500 : 400;
			return new PlayFabException(new PlayFabError { Error = code, ErrorMessage = message, HttpCode = httpCode });
		}

		/// <summary>Serves a call now and queues its answer for the next frame.</summary>
		public static void Call<T>(Func<T> serve, Action<T> onResult, Action<PlayFabError> onError)
		{
			T result = default(T);
			PlayFabError error = null;
			changed = false;
			try
			{
				result = serve();
				if (changed) Players.Save();
			}
			catch (PlayFabException e)
			{
				error = e.Error;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				error = Fail(PlayFabErrorCode.InternalServerError, e.Message).Error;
			}
			// A failed call's changes are dropped: the players are read again from the last save.
			if (error != null) Players.Forget();
			answers.Add(() =>
			{
				if (error != null) onError?.Invoke(error);
				else onResult?.Invoke(result);
			});
		}

		private static void DeliverAnswers()
		{
			List<Action> due = answers.ToList();
			answers.Clear();
			foreach (Action answer in due)
			{
				try
				{
					answer();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		private static void Forget()
		{
			answers.Clear();
			sessionPlayFabId = null;
			ClockOffset = TimeSpan.Zero;
			random = new System.Random(0);
			Players.Forget();
			Title.Forget();
		}

		/// <summary>Marks the stored players as changed, to be saved when the call succeeds.</summary>
		public static void Changed() { changed = true; }

		public static T Copy<T>(T value)
		{
			return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
		}

		public static string NewId()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
		}

		private static void Require(string value, string name)
		{
			if (string.IsNullOrEmpty(value)) throw Fail(PlayFabErrorCode.InvalidParams, name + " is required.");
		}

		private static Title TitleOf(string titleId)
		{
			Title title = Title.Get(titleId);
			if (title == null) throw Fail(PlayFabErrorCode.InvalidTitleId, "No title " + titleId + " (looked for " + Title.FilePath(titleId ?? "") + ").");
			return title;
		}

		/// <summary>The signed-in player, or fails with NotAuthenticated.</summary>
		public static Player Session()
		{
			Player player = sessionPlayFabId == null ? null : Players.Find(sessionPlayFabId);
			if (player == null) throw Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method.");
			return player;
		}

		public static Title SessionTitle() { return TitleOf(Session().TitleId); }

		// Accounts

		public static LoginResult Login(string titleId, string kind, string id, bool? createAccount)
		{
			titleId = string.IsNullOrEmpty(titleId) ? PlayFabSettings.TitleId : titleId;
			Title title = TitleOf(titleId);
			Require(id, kind);
			Player player = Players.FindByLink(titleId, kind, id);
			bool created = false;
			if (player == null)
			{
				if (createAccount != true) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found.");
				player = new Player { PlayFabId = NewId(), TitleId = titleId, Created = DateTime.UtcNow };
				player.LinksOf(kind).Add(id);
				foreach (KeyValuePair<string, int> currency in title.VirtualCurrencies) player.VirtualCurrency[currency.Key] = currency.Value;
				Players.All.Add(player);
				created = true;
			}
			player.LastLogin = DateTime.UtcNow;
			Changed();
			sessionPlayFabId = player.PlayFabId;
			return new LoginResult
			{
				PlayFabId = player.PlayFabId,
				SessionTicket = player.PlayFabId + "-" + Guid.NewGuid().ToString("N").ToUpperInvariant(),
				NewlyCreated = created
			};
		}

		/// <summary>
		/// Links a sign-in to the signed-in player. One taken by another player fails unless
		/// forced (then it moves here); a player holds one Google, Steam or Kongregate account but
		/// any number of custom and device IDs.
		/// </summary>
		public static void Link(string kind, string id, bool? force)
		{
			Player player = Session();
			Require(id, kind);
			Player other = Players.FindByLink(player.TitleId, kind, id);
			if (other == player) return;
			bool device = kind != "Google" && kind != "Steam" && kind != "Kongregate";
			if (other != null && force != true)
			{
				throw Fail(device ? PlayFabErrorCode.LinkedDeviceAlreadyClaimed : PlayFabErrorCode.LinkedAccountAlreadyClaimed, "That " + kind + " is already linked to another player.");
			}
			if (!device && player.LinksOf(kind).Count > 0) throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "The player already has a " + kind + " account linked.");
			if (other != null) other.LinksOf(kind).Remove(id);
			player.LinksOf(kind).Add(id);
			Changed();
		}

		/// <summary>Unlinks one ID of that kind, or all of them when id is null.</summary>
		public static void Unlink(string kind, string id)
		{
			List<string> ids = Session().LinksOf(kind);
			if (id == null ? ids.Count == 0 : !ids.Contains(id)) throw Fail(PlayFabErrorCode.AccountNotLinked, "No " + kind + " is linked to this player.");
			if (id == null) ids.Clear();
			else ids.Remove(id);
			Changed();
		}

		// Title and player data

		public static GetTitleDataResult GetTitleData(List<string> keys)
		{
			Title title = SessionTitle();
			return new GetTitleDataResult { Data = title.TitleData.Where(d => keys == null || keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value) };
		}

		public static GetUserDataResult GetUserData(List<string> keys, bool readOnly)
		{
			Player player = Session();
			Dictionary<string, UserDataRecord> data = readOnly ? player.ReadOnlyData : player.Data;
			return new GetUserDataResult { Data = Copy(data.Where(d => keys == null || keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value)) };
		}

		/// <summary>Sets a key of the player's data; a null value removes the key, as in PlayFab.</summary>
		public static void SetData(Dictionary<string, UserDataRecord> data, string key, string value)
		{
			if (value == null) data.Remove(key);
			else data[key] = new UserDataRecord { Value = value };
			Changed();
		}

		public static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
		{
			Player player = Session();
			if (request.Data != null) foreach (KeyValuePair<string, string> d in request.Data) SetData(player.Data, d.Key, d.Value);
			return new UpdateUserDataResult();
		}

		public static WriteEventResponse WritePlayerEvent(WriteClientPlayerEventRequest request)
		{
			Player player = Session();
			Require(request.EventName, "EventName");
			PlayerEvent e = new PlayerEvent { EventId = NewId(), EventName = request.EventName, Timestamp = DateTime.UtcNow, Body = request.Body };
			player.Events.Add(e);
			Debug.Log("PlayFab event: " + e.EventName);
			Changed();
			return new WriteEventResponse { EventId = e.EventId };
		}

		// Catalog, stores and inventory

		public static GetCatalogItemsResult GetCatalogItems(string catalogVersion)
		{
			Title title = SessionTitle();
			title.CheckCatalogVersion(catalogVersion);
			return new GetCatalogItemsResult { Catalog = Copy(title.Catalog) };
		}

		public static GetStoreItemsResult GetStoreItems(string storeId)
		{
			Title title = SessionTitle();
			return new GetStoreItemsResult { CatalogVersion = title.CatalogVersion, Store = Copy(Store(title, storeId)) };
		}

		private static List<StoreItem> Store(Title title, string storeId)
		{
			List<StoreItem> store;
			if (storeId == null || !title.Stores.TryGetValue(storeId, out store)) throw Fail(PlayFabErrorCode.StoreNotFound, "No store " + storeId + ".");
			return store;
		}

		/// <summary>The player's items (expired ones are gone, as in PlayFab) and currency balances.</summary>
		public static GetUserInventoryResult GetUserInventory()
		{
			Player player = Session();
			if (player.Inventory.RemoveAll(i => i.Expiration < DateTime.UtcNow) > 0) Changed();
			return new GetUserInventoryResult { Inventory = Copy(player.Inventory), VirtualCurrency = Copy(player.VirtualCurrency) };
		}

		/// <summary>
		/// Grants a catalog item as PlayFab does and answers the granted instances. A stackable
		/// consumable adds its uses to the instance already held; anything else is a new
		/// instance. A bundle also grants its items, result tables and currencies.
		/// </summary>
		public static List<ItemInstance> Grant(Title title, Player player, string itemId)
		{
			CatalogItem item = CatalogItemOf(title, itemId);
			int? uses = item.Consumable != null && item.Consumable.UsageCount > 0 ? (int?)item.Consumable.UsageCount : null;
			ItemInstance instance = uses != null && item.IsStackable ? player.Inventory.FirstOrDefault(i => i.ItemId == itemId && i.RemainingUses != null) : null;
			if (instance != null)
			{
				instance.RemainingUses += uses;
			}
			else
			{
				instance = new ItemInstance
				{
					ItemId = item.ItemId,
					ItemInstanceId = NewId(),
					ItemClass = item.ItemClass,
					DisplayName = item.DisplayName,
					CatalogVersion = title.CatalogVersion,
					RemainingUses = uses
				};
				if (item.Consumable != null && item.Consumable.UsagePeriod > 0) instance.Expiration = DateTime.UtcNow.AddSeconds((double)item.Consumable.UsagePeriod);
				player.Inventory.Add(instance);
			}
			Changed();
			ItemInstance granted = Copy(instance);
			granted.UsesIncrementedBy = uses;
			List<ItemInstance> all = new List<ItemInstance> { granted };
			if (item.Bundle != null)
			{
				foreach (string content in Contents(title, item.Bundle.BundledItems, item.Bundle.BundledResultTables)) all.AddRange(Grant(title, player, content));
				AddCurrencies(player, item.Bundle.BundledVirtualCurrencies);
			}
			return all;
		}

		private static CatalogItem CatalogItemOf(Title title, string itemId)
		{
			CatalogItem item = title.Item(itemId);
			if (item == null) throw Fail(PlayFabErrorCode.ItemNotFound, "No catalog item " + itemId + ".");
			return item;
		}

		/// <summary>The catalog item of a container, or fails with InvalidParams.</summary>
		public static CatalogItem ContainerOf(Title title, string itemId)
		{
			CatalogItem item = title.Item(itemId);
			if (item == null || item.Container == null) throw Fail(PlayFabErrorCode.InvalidParams, itemId + " is not a container.");
			return item;
		}

		/// <summary>The item IDs that a bundle or a container gives: its items, then one roll of each result table.</summary>
		private static List<string> Contents(Title title, List<string> items, List<string> resultTables)
		{
			return (items ?? new List<string>()).Concat((resultTables ?? new List<string>()).Select(t => title.Roll(t, random))).ToList();
		}

		private static void AddCurrencies(Player player, Dictionary<string, uint> currencies)
		{
			if (currencies == null) return;
			foreach (KeyValuePair<string, uint> c in currencies) player.AddCurrency(c.Key, (int)c.Value);
		}

		public static PurchaseItemResult PurchaseItem(PurchaseItemRequest request)
		{
			Player player = Session();
			Title title = TitleOf(player.TitleId);
			title.CheckCatalogVersion(request.CatalogVersion);
			CatalogItem item = CatalogItemOf(title, request.ItemId);
			Dictionary<string, uint> prices = item.VirtualCurrencyPrices;
			if (request.StoreId != null)
			{
				StoreItem storeItem = Store(title, request.StoreId).FirstOrDefault(s => s.ItemId == request.ItemId);
				if (storeItem == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Store " + request.StoreId + " does not sell " + request.ItemId + ".");
				prices = storeItem.VirtualCurrencyPrices;
			}
			uint price;
			if (request.VirtualCurrency == null || prices == null || !prices.TryGetValue(request.VirtualCurrency, out price) || request.VirtualCurrency == "RM")
			{
				throw Fail(PlayFabErrorCode.WrongVirtualCurrency, request.ItemId + " is not sold for " + request.VirtualCurrency + ".");
			}
			if (request.Price != price) throw Fail(PlayFabErrorCode.WrongPrice, request.ItemId + " costs " + price + " " + request.VirtualCurrency + ", not " + request.Price + ".");
			player.Spend(request.VirtualCurrency, (int)price);
			return new PurchaseItemResult { Items = Grant(title, player, item.ItemId) };
		}

		/// <summary>Opens one container of the player's: uses it up (one use) and grants its contents.</summary>
		public static UnlockContainerItemResult UnlockContainer(ItemInstance container, string catalogVersion)
		{
			Player player = Session();
			Title title = TitleOf(player.TitleId);
			title.CheckCatalogVersion(catalogVersion);
			CatalogItem item = ContainerOf(title, container.ItemId);
			player.Consume(container, 1);
			List<ItemInstance> granted = OpenContainer(title, player, item);
			AddCurrencies(player, item.Container.VirtualCurrencyContents);
			return new UnlockContainerItemResult
			{
				GrantedItems = PerInstance(granted),
				VirtualCurrency = Copy(item.Container.VirtualCurrencyContents) ?? new Dictionary<string, uint>()
			};
		}

		/// <summary>Grants a container's items and result tables (its currencies are the caller's to add).</summary>
		public static List<ItemInstance> OpenContainer(Title title, Player player, CatalogItem container)
		{
			return Contents(title, container.Container.ItemContents, container.Container.ResultTableContents).SelectMany(id => Grant(title, player, id)).ToList();
		}

		/// <summary>
		/// Grants answered once per instance: a stack granted to more than once in one opening
		/// answers its last state, incremented by the uses of all those grants.
		/// </summary>
		public static List<ItemInstance> PerInstance(List<ItemInstance> granted)
		{
			return granted.GroupBy(i => i.ItemInstanceId).Select(g =>
			{
				ItemInstance last = g.Last();
				last.UsesIncrementedBy = g.Any(i => i.UsesIncrementedBy != null) ? g.Sum(i => i.UsesIncrementedBy ?? 0) : (int?)null;
				return last;
			}).ToList();
		}

		// Receipts

		/// <summary>
		/// Checks a store receipt for a catalog item and grants that item once: the item is the
		/// receipt's productId, and a receipt already used fails with ReceiptAlreadyUsed.
		/// </summary>
		public static void ValidateReceipt(string receipt, string productId, string signature)
		{
			Player player = Session();
			Title title = TitleOf(player.TitleId);
			if (string.IsNullOrEmpty(productId) || signature == null || title.Item(productId) == null)
			{
				throw Fail(PlayFabErrorCode.InvalidReceipt, "The receipt names no item of the catalog, or has no signature.");
			}
			if (player.Receipts.Contains(receipt)) throw Fail(PlayFabErrorCode.ReceiptAlreadyUsed, "That receipt was already used.");
			player.Receipts.Add(receipt);
			Grant(title, player, productId);
		}

		/// <summary>The receipt's field of that name, when the receipt is a JSON object.</summary>
		public static string ReceiptField(string receipt, string name)
		{
			try
			{
				JObject json = JObject.Parse(receipt ?? "");
				return (string)json[name];
			}
			catch (Exception e) when (e is JsonException || e is ArgumentException)
			{
				return null;
			}
		}
	}
}
