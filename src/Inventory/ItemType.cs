namespace Inventory
{
	/// <summary>
	/// The catalog's ItemClass is parsed by name into these, so the names must match the catalog.
	/// </summary>
	public enum ItemType
	{
		None,
		AccountBuff,
		Card,
		CardSlot,
		CardSlotGroup,
		CardsContainer,
		Guildian,
		ZoneKey,
		Bundle,
		TransmuteRecipe,
	}
}
