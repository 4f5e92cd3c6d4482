// Part of the PlayFab server stand-in: a title as its data file describes it. The file
// PlayFab/Titles/<TitleId>.json beside the stand-in's assembly holds the catalog (one catalog
// version), the stores of that catalog, the title data, the virtual currencies with the amount a new
// player starts with, the random result tables (drop tables) and the server's own rules (gems paid
// for a melted chest). A catalog item's CustomData may be written there as a JSON object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
	internal class Title
	{
		public string TitleId;
		public string CatalogVersion;
		public List<CatalogItem> Catalog = new List<CatalogItem>();
		public Dictionary<string, List<StoreItem>> Stores = new Dictionary<string, List<StoreItem>>();
		public Dictionary<string, string> TitleData = new Dictionary<string, string>();
		/// <summary>Currency code to the amount that a new player starts with.</summary>
		public Dictionary<string, int> VirtualCurrencies = new Dictionary<string, int>();
		public Dictionary<string, List<ResultTableNode>> DropTables = new Dictionary<string, List<ResultTableNode>>();
		/// <summary>Chest item ID to the gems that meltChests pays for each chest.</summary>
		public Dictionary<string, int> ChestMeltGems = new Dictionary<string, int>();

		private static Title loaded;
		private static DateTime loadedWriteTime;

		internal class ResultTableNode
		{
			/// <summary>"ItemId" (the default) or "TableId" for a nested table.</summary>
			public string ResultItemType;
			public string ResultItem;
			public int Weight = 1;
		}

		public static string FilePath(string titleId)
		{
			return Path.Combine(System.AppContext.BaseDirectory, "PlayFab", "Titles", titleId + ".json");
		}

		/// <summary>The title of that ID as its file holds it now (read again when the file was written
		/// since); null when there is no such file.</summary>
		public static Title Get(string titleId)
		{
			if (string.IsNullOrEmpty(titleId)) return null;
			string path = FilePath(titleId);
			if (!File.Exists(path)) return null;
			DateTime writeTime = File.GetLastWriteTimeUtc(path);
			if (loaded != null && loaded.TitleId == titleId && loadedWriteTime == writeTime) return loaded;
			// A catalog item's CustomData may be written as a JSON object; PlayFab serves it as text.
			JObject file = JObject.Parse(File.ReadAllText(path));
			foreach (JToken item in file["Catalog"] ?? new JArray())
			{
				if (item["CustomData"] is JObject customData) item["CustomData"] = customData.ToString(Formatting.None);
			}
			loaded = file.ToObject<Title>();
			loaded.TitleId = titleId;
			loadedWriteTime = writeTime;
			foreach (CatalogItem item in loaded.Catalog) item.CatalogVersion = loaded.CatalogVersion;
			return loaded;
		}

		public static void Forget() { loaded = null; }

		public CatalogItem Item(string itemId)
		{
			return Catalog.FirstOrDefault(i => i.ItemId == itemId);
		}

		/// <summary>Checks a request's catalog version: none means the title's own.</summary>
		public void CheckCatalogVersion(string catalogVersion)
		{
			if (!string.IsNullOrEmpty(catalogVersion) && catalogVersion != CatalogVersion)
			{
				throw Server.Fail(PlayFabErrorCode.CatalogNotConfigured, "No catalog with version " + catalogVersion + ".");
			}
		}

		/// <summary>Rolls a drop table by weight down to one item ID.</summary>
		public string Roll(string tableId, Random random)
		{
			List<ResultTableNode> nodes;
			if (!DropTables.TryGetValue(tableId, out nodes) || nodes.Count == 0)
			{
				throw Server.Fail(PlayFabErrorCode.ItemNotFound, "No drop table " + tableId + ".");
			}
			int roll = random.Next(nodes.Sum(n => n.Weight));
			ResultTableNode node = nodes.First(n => (roll -= n.Weight) < 0);
			return node.ResultItemType == "TableId" ? Roll(node.ResultItem, random) : node.ResultItem;
		}
	}
}
