namespace Inventory.Transmutation
{
	/// <summary>
	/// What a recipe ingredient's value names: a specific item ID, any item of a rarity, or a buff
	/// card of a rarity. Recipe data stores this by number.
	/// </summary>
	public enum TransmuteIngredientType
	{
		ItemID = 0,
		Rarity = 1,
		BuffCardRarity = 2,
	}
}
