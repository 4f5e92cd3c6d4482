namespace Inventory.Transmutation
{
	/// <summary>
	/// What a recipe's result value names: the item granted, or a drop table to roll. Recipe data
	/// stores this by number.
	/// </summary>
	public enum TransmuteResultType
	{
		ItemID = 0,
		DropTableID = 1,
	}
}
