/*
 * Holds the ingredient cap per recipe and the forging cost each ingredient adds by rarity. The
 * scene controller sums these costs for the selected ingredients.
 */
namespace Transmute {
using System.Collections.Generic;

using Rarity;

public static class TransmuteConstants {
	public const int MAX_RECIPE_INGREDIENTS = 4;
	/// <summary>
	/// A rarity without an entry here makes the indexer lookups in TransmuteSceneController throw.
	/// </summary>
	public static readonly Dictionary<RarityType, double> RARITY_TO_FORGING_COST = new Dictionary<RarityType, double>() {
		{ RarityType.Common, 100000 },
		{ RarityType.Uncommon, 125000000 },
		{ RarityType.Rare, 125000000000 },
		{ RarityType.Guildian, 125000000000 },
		{ RarityType.Epic, 1000000000000 }
	};
}
}
