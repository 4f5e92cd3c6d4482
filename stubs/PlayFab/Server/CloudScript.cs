// Part of the PlayFab server stand-in: the title's CloudScript functions, computed from the
// request's FunctionParameter and the stored player. A function returns the JavaScript object
// {"result": "..."} (or {"error": "..."} when there is nothing to give), which the client reads
// from FunctionResult as a JsonObject. A request that breaks the game's rules (an item not owned,
// too few gems...) fails with a PlayFabError; an unknown function answers Error
// "CloudScriptNotFound", as PlayFab does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
	internal static partial class Server
	{
		private const int CHESTS_PER_MULTI_OPEN = 10;

		private static readonly Dictionary<string, Func<Title, Player, JObject, JsonObject>> functions = new Dictionary<string, Func<Title, Player, JObject, JsonObject>>
		{
			{ "grantItems", GrantItems },
			{ "consumeGems", ConsumeGems },
			{ "grantDailyReward", GrantDailyReward },
			{ "openTenChests", OpenTenChests },
			{ "consumeTenChests", ConsumeTenChests },
			{ "meltChests", MeltChests },
			{ "grantForgedItem", GrantForgedItem },
			{ "consumeForgingIngredients", ConsumeForgingIngredients },
			{ "purchaseStarPoint", PurchaseStarPoint },
			{ "grantSkillPoints", GrantSkillPoints },
			{ "updateGuildianStarPoints", UpdateGuildianStarPoints },
			{ "updateGildingData", UpdateGildingData },
			{ "resetGildingData", ResetGildingData },
			{ "equipCardToSlot", EquipCardToSlot },
			{ "upgradeBuffCard", UpgradeBuffCard }
		};

		public static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request)
		{
			Player player = Session();
			Title title = TitleOf(player.TitleId);
			Func<Title, Player, JObject, JsonObject> function;
			if (request.FunctionName == null || !functions.TryGetValue(request.FunctionName, out function))
			{
				return new ExecuteCloudScriptResult
				{
					Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + request.FunctionName + " was found to execute" }
				};
			}
			JObject args = request.FunctionParameter == null ? new JObject() : JObject.FromObject(request.FunctionParameter);
			title.CheckCatalogVersion((string)args["catalogVersion"]);
			return new ExecuteCloudScriptResult { FunctionResult = function(title, player, args) };
		}

		private static JsonObject Answer(object result)
		{
			return new JsonObject { { "result", Convert.ToString(result, CultureInfo.InvariantCulture) } };
		}

		/// <summary>"itemID:instanceID:usesIncrementedBy:remainingUses" for each instance, comma-separated.</summary>
		private static JsonObject AnswerGranted(IEnumerable<ItemInstance> granted)
		{
			return Answer(string.Join(",", granted.Select(i => i.ItemId + ":" + i.ItemInstanceId + ":" + (i.UsesIncrementedBy ?? 1) + ":" + (i.RemainingUses ?? 1))));
		}

		private static T Arg<T>(JObject args, string name)
		{
			JToken token = args[name];
			if (token == null || token.Type == JTokenType.Null) throw Fail(PlayFabErrorCode.InvalidParams, "Missing argument " + name + ".");
			try
			{
				return token.ToObject<T>();
			}
			catch (Exception e) when (e is JsonException || e is FormatException || e is ArgumentException)
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Argument " + name + " is not a " + typeof(T).Name + ".");
			}
		}

		private static int Count(JObject args, string name)
		{
			int value = Arg<int>(args, name);
			if (value < 0) throw Fail(PlayFabErrorCode.InvalidParams, "Argument " + name + " is negative.");
			return value;
		}

		/// <summary>The owned instance of that ID, which must be of that item class.</summary>
		private static ItemInstance Owned(Player player, string instanceId, string itemClass)
		{
			ItemInstance instance = player.Owned(instanceId);
			if (instance.ItemClass != itemClass) throw Fail(PlayFabErrorCode.InvalidParams, "Item instance " + instanceId + " is not a " + itemClass + ".");
			return instance;
		}

		private static void SetCustomData(ItemInstance instance, string key, string value)
		{
			if (instance.CustomData == null) instance.CustomData = new Dictionary<string, string>();
			if (value == null) instance.CustomData.Remove(key);
			else instance.CustomData[key] = value;
			Changed();
		}

		// Granting

		private static JsonObject GrantItems(Title title, Player player, JObject args)
		{
			string[] itemIds = Arg<string[]>(args, "val");
			return AnswerGranted(itemIds.SelectMany(id => Grant(title, player, id)).ToList());
		}

		private static JsonObject ConsumeGems(Title title, Player player, JObject args)
		{
			player.Spend("GM", Count(args, "val"));
			return Answer(player.Balance("GM"));
		}

		/// <summary>
		/// Claims today's reward of the player's monthly calendar. The progress lives in the
		/// read-only data "daily" as "calendarID,day,lastClaimDate" entries joined by ':' (the form
		/// the client parses): a claim moves to the next day, after the calendar's last day to day 1
		/// of the next monthly calendar, and grants that day's bundle. One claim per UTC day.
		/// </summary>
		private static JsonObject GrantDailyReward(Title title, Player player, JObject args)
		{
			string rawCalendars;
			if (!title.TitleData.TryGetValue("DailyRewardCalendars", out rawCalendars)) throw Fail(PlayFabErrorCode.InvalidParams, "The title has no DailyRewardCalendars.");
			var monthly = rawCalendars.Trim().Split(';').Select(c => c.Split(':'))
				.Select(c => new { ID = int.Parse(c[0]), Bundles = c[1].Split(',') })
				.Where(c => c.ID >= 0).OrderBy(c => c.ID).ToList();
			UserDataRecord record;
			List<string[]> progress = player.ReadOnlyData.TryGetValue("daily", out record) && !string.IsNullOrEmpty(record.Value)
				? record.Value.Trim().Split(':').Select(p => p.Split(',')).ToList()
				: new List<string[]>();
			string[] current = progress.FirstOrDefault(p => int.Parse(p[0]) >= 0);
			DateTime now = DateTime.UtcNow;
			int calendarId = monthly[0].ID;
			int day = 1;
			if (current != null)
			{
				if (Convert.ToDateTime(current[2]).Date == now.Date) return new JsonObject { { "error", "Today's daily reward was already claimed." } };
				calendarId = int.Parse(current[0]);
				day = int.Parse(current[1]) + 1;
				var calendar = monthly.FirstOrDefault(c => c.ID == calendarId);
				if (calendar == null || day > calendar.Bundles.Length)
				{
					calendarId = (monthly.FirstOrDefault(c => c.ID > calendarId) ?? monthly[0]).ID;
					day = 1;
				}
			}
			string[] claimed = { calendarId.ToString(), day.ToString(), now.ToShortDateString() };
			if (current != null) progress[progress.IndexOf(current)] = claimed;
			else progress.Add(claimed);
			SetData(player.ReadOnlyData, "daily", string.Join(":", progress.Select(p => string.Join(",", p))));
			return AnswerGranted(Grant(title, player, monthly.First(c => c.ID == calendarId).Bundles[day - 1]));
		}

		// Chests

		/// <summary>
		/// Grants the items of up to ten of the player's chests of that ID, without their
		/// currencies (the client credits none from this answer); consumeTenChests then uses them up.
		/// </summary>
		private static JsonObject OpenTenChests(Title title, Player player, JObject args)
		{
			string chestId = Arg<string>(args, "containerItemID");
			int held = player.Inventory.Where(i => i.ItemId == chestId).Sum(i => i.RemainingUses ?? 1);
			if (held == 0) throw Fail(PlayFabErrorCode.ItemNotOwned, "The player owns no " + chestId + ".");
			CatalogItem chest = ContainerOf(title, chestId);
			List<ItemInstance> granted = new List<ItemInstance>();
			for (int i = 0; i < Math.Min(CHESTS_PER_MULTI_OPEN, held); i++) granted.AddRange(OpenContainer(title, player, chest));
			return AnswerGranted(PerInstance(granted));
		}

		private static JsonObject ConsumeTenChests(Title title, Player player, JObject args)
		{
			ItemInstance chest = Owned(player, Arg<string>(args, "itemInstanceID"), "CardsContainer");
			int uses = chest.RemainingUses ?? 1;
			player.Consume(chest, Math.Min(CHESTS_PER_MULTI_OPEN, uses));
			return Answer(Math.Max(0, uses - CHESTS_PER_MULTI_OPEN));
		}

		/// <summary>Melts a whole stack of chests for the title's gems per chest; answers the gems paid.</summary>
		private static JsonObject MeltChests(Title title, Player player, JObject args)
		{
			string chestId = Arg<string>(args, "chestItemID");
			ItemInstance chest = Owned(player, Arg<string>(args, "chestInstanceID"), "CardsContainer");
			int gemsPerChest;
			if (chest.ItemId != chestId || !title.ChestMeltGems.TryGetValue(chestId, out gemsPerChest))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Chest " + chestId + " cannot be melted.");
			}
			int gems = gemsPerChest * (chest.RemainingUses ?? 1);
			player.Inventory.Remove(chest);
			player.AddCurrency("GM", gems);
			return Answer(gems);
		}

		// Forging

		/// <summary>Grants a recipe's result, or one rolled from its drop table; answers "itemID:instanceID".</summary>
		private static JsonObject GrantForgedItem(Title title, Player player, JObject args)
		{
			string resultId = Arg<string>(args, "resultID");
			bool dropTable = args["isResultDropTable"] != null && (bool)args["isResultDropTable"];
			ItemInstance forged = Grant(title, player, dropTable ? title.Roll(resultId, random) : resultId)[0];
			return Answer(forged.ItemId + ":" + forged.ItemInstanceId);
		}

		private static JsonObject ConsumeForgingIngredients(Title title, Player player, JObject args)
		{
			string[] instanceIds = Arg<string[]>(args, "itemInstanceIDs");
			int[] counts = Arg<int[]>(args, "itemCounts");
			if (instanceIds.Length != counts.Length) throw Fail(PlayFabErrorCode.InvalidParams, "itemInstanceIDs and itemCounts differ in length.");
			for (int i = 0; i < instanceIds.Length; i++) player.Consume(player.Owned(instanceIds[i]), counts[i]);
			return Answer(counts.Sum());
		}

		// Star points

		/// <summary>Raises the star point purchase level (SL) and the star points (SP) by one; answers the new level.</summary>
		private static JsonObject PurchaseStarPoint(Title title, Player player, JObject args)
		{
			player.AddCurrency("SL", 1);
			player.AddCurrency("SP", 1);
			return Answer(player.Balance("SL"));
		}

		/// <summary>Adds star points (SP); answers "total:zoneID", the player's new star point total.</summary>
		private static JsonObject GrantSkillPoints(Title title, Player player, JObject args)
		{
			int granted = Count(args, "val");
			string zoneId = Arg<string>(args, "zoneID");
			player.AddCurrency("SP", granted);
			return Answer(player.Balance("SP") + ":" + zoneId);
		}

		/// <summary>
		/// Stores a guildian's spent star points ("hp,attack,defense,adventure"); the points spent
		/// on all guildians may not pass the player's star points (SP).
		/// </summary>
		private static JsonObject UpdateGuildianStarPoints(Title title, Player player, JObject args)
		{
			ItemInstance guildian = Owned(player, Arg<string>(args, "guildianInstanceID"), "Guildian");
			string raw = Arg<string>(args, "rawStarPointsData").Trim();
			int spent;
			if (raw.Split(',').Length != 4 || raw.Split(',').Any(p => !int.TryParse(p, out spent) || spent < 0))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Star points data must be four counts: " + raw);
			}
			int totalSpent = raw.Split(',').Sum(int.Parse) + player.Inventory.Where(i => i != guildian && i.CustomData != null && i.CustomData.ContainsKey("StarPoints"))
				.Sum(i => i.CustomData["StarPoints"].Split(',').Sum(int.Parse));
			if (totalSpent > player.Balance("SP")) throw Fail(PlayFabErrorCode.InsufficientFunds, "Spent " + totalSpent + " star points of " + player.Balance("SP") + ".");
			SetCustomData(guildian, "StarPoints", raw);
			return Answer(raw);
		}

		// Gilding

		private static JsonObject UpdateGildingData(Title title, Player player, JObject args)
		{
			ItemInstance zoneKey = Owned(player, Arg<string>(args, "zoneKeyItemInstanceID"), "ZoneKey");
			string raw = Arg<string>(args, "rawGildingData");
			player.Spend("GM", Count(args, "gemCost"));
			SetCustomData(zoneKey, "GildingData", raw);
			return Answer(player.Balance("GM"));
		}

		private static JsonObject ResetGildingData(Title title, Player player, JObject args)
		{
			ItemInstance zoneKey = Owned(player, Arg<string>(args, "zoneKeyItemInstanceID"), "ZoneKey");
			SetCustomData(zoneKey, "GildingData", null);
			return Answer(zoneKey.ItemInstanceId);
		}

		// Cards

		/// <summary>Puts a card the player owns (by item or instance ID) in a slot; "-1" empties the slot.</summary>
		private static JsonObject EquipCardToSlot(Title title, Player player, JObject args)
		{
			ItemInstance slot = Owned(player, Arg<string>(args, "slotInstanceID"), "CardSlot");
			string card = Arg<string>(args, "cardInstanceID");
			if (card != "-1" && !player.Inventory.Any(i => i.ItemClass == "Card" && (i.ItemId == card || i.ItemInstanceId == card)))
			{
				throw Fail(PlayFabErrorCode.ItemNotOwned, "The player owns no card " + card + ".");
			}
			SetCustomData(slot, "ActiveCardID", card);
			return Answer(card);
		}

		/// <summary>
		/// Sets a card's level ("BuffLevel") when the player holds the copies that level needs
		/// (2n + n(n-1)/2 for level n); answers the card's instance as JSON.
		/// </summary>
		private static JsonObject UpgradeBuffCard(Title title, Player player, JObject args)
		{
			ItemInstance card = Owned(player, Arg<string>(args, "BuffCardInstanceID"), "Card");
			int level = Count(args, "NewLevel");
			int needed = 2 * level + level * (level - 1) / 2;
			if (card.ItemId != Arg<string>(args, "BuffCardID") || Count(args, "TotalCardConsumedCount") != needed)
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Card " + card.ItemId + " level " + level + " needs " + needed + " cards.");
			}
			if ((card.RemainingUses ?? 1) < needed) throw Fail(PlayFabErrorCode.InsufficientFunds, "Level " + level + " needs " + needed + " copies of " + card.ItemId + ".");
			SetCustomData(card, "BuffLevel", level.ToString());
			return Answer(JsonConvert.SerializeObject(card));
		}
	}
}
