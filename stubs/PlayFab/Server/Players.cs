// Part of the PlayFab server stand-in: the players of every title, kept in playfab-players.json
// under Application.persistentDataPath and written after each change, so a second start finds
// them again. The file is read again when that path changes (tests point it at a fresh folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
	internal class Player
	{
		public string PlayFabId;
		public string TitleId;
		public DateTime Created;
		public DateTime? LastLogin;
		/// <summary>Kind of sign-in ("CustomId", "AndroidDeviceId", "Google"...) to the IDs linked to this player.</summary>
		public Dictionary<string, List<string>> Links = new Dictionary<string, List<string>>();
		public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
		public Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
		public List<ItemInstance> Inventory = new List<ItemInstance>();
		public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
		public List<PlayerEvent> Events = new List<PlayerEvent>();
		/// <summary>Receipts already validated, so that one purchase grants once.</summary>
		public List<string> Receipts = new List<string>();

		public List<string> LinksOf(string kind)
		{
			List<string> ids;
			if (!Links.TryGetValue(kind, out ids)) Links[kind] = ids = new List<string>();
			return ids;
		}

		public int Balance(string currency)
		{
			int amount;
			return VirtualCurrency.TryGetValue(currency, out amount) ? amount : 0;
		}

		public void AddCurrency(string currency, int amount)
		{
			VirtualCurrency[currency] = Balance(currency) + amount;
			Server.Changed();
		}

		/// <summary>Takes the amount, or fails with InsufficientFunds.</summary>
		public void Spend(string currency, int amount)
		{
			if (amount < 0) throw Server.Fail(PlayFabErrorCode.InvalidParams, "A negative amount of " + currency + ".");
			if (Balance(currency) < amount)
			{
				throw Server.Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: " + amount + " " + currency + " needed, " + Balance(currency) + " held.");
			}
			AddCurrency(currency, -amount);
		}

		/// <summary>The owned instance of that ID, or fails with ItemNotOwned.</summary>
		public ItemInstance Owned(string itemInstanceId)
		{
			ItemInstance instance = Inventory.FirstOrDefault(i => i.ItemInstanceId == itemInstanceId);
			if (instance == null) throw Server.Fail(PlayFabErrorCode.ItemNotOwned, "The player does not own item instance " + itemInstanceId + ".");
			return instance;
		}

		/// <summary>The first owned instance of that catalog item, or fails with ItemNotOwned.</summary>
		public ItemInstance OwnedItem(string itemId)
		{
			ItemInstance instance = Inventory.FirstOrDefault(i => i.ItemId == itemId);
			if (instance == null) throw Server.Fail(PlayFabErrorCode.ItemNotOwned, "The player owns no " + itemId + ".");
			return instance;
		}

		/// <summary>Uses up some uses of an instance; a used-up or non-consumable instance leaves the inventory.</summary>
		public void Consume(ItemInstance instance, int count)
		{
			int uses = instance.RemainingUses ?? 1;
			if (count < 1 || uses < count)
			{
				throw Server.Fail(PlayFabErrorCode.ItemNotOwned, "Item instance " + instance.ItemInstanceId + " has " + uses + " uses, not " + count + ".");
			}
			if (instance.RemainingUses == null || uses == count) Inventory.Remove(instance);
			else instance.RemainingUses = uses - count;
			Server.Changed();
		}
	}

	internal class PlayerEvent
	{
		public string EventId;
		public string EventName;
		public DateTime Timestamp;
		public Dictionary<string, object> Body;
	}

	internal static class Players
	{
		private static List<Player> all;
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "playfab-players.json"); } }

		public static List<Player> All
		{
			get
			{
				if (all == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					all = File.Exists(loadedFrom)
						? JsonConvert.DeserializeObject<List<Player>>(File.ReadAllText(loadedFrom))
						: new List<Player>();
				}
				return all;
			}
		}

		public static Player Find(string playFabId)
		{
			return All.FirstOrDefault(p => p.PlayFabId == playFabId);
		}

		public static Player FindByLink(string titleId, string kind, string id)
		{
			return All.FirstOrDefault(p => p.TitleId == titleId && p.Links.ContainsKey(kind) && p.Links[kind].Contains(id));
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(All, Formatting.Indented));
		}

		public static void Forget()
		{
			all = null;
			loadedFrom = null;
		}
	}
}
