namespace Rarity
{
	/// <summary>
	/// Catalog data stores rarity by number, and chest IDs are built from it (chest_3 is the Rare
	/// chest), so the values must not change. Common to Legendary are card rarities; Guildian and
	/// Gold come after them, and EndOfUpcoming marks the end of the list.
	/// </summary>
	public enum RarityType
	{
		None = 0,
		Common = 1,
		Uncommon = 2,
		Rare = 3,
		Epic = 4,
		Legendary = 5,
		Guildian = 6,
		Gold = 7,
		EndOfUpcoming = 8,
	}
}
