namespace Inventory.Guildians
{
	/// <summary>
	/// Catalog and buff data store this by number, from Knight = 0. All (-1) stands for any
	/// guildian: guildhall saves record a hall without a guildian as -1 and read it back as All.
	/// </summary>
	public enum GuildianType
	{
		All = -1,
		Knight = 0,
		Mage = 1,
		Cleric = 2,
		Thief = 3,
		Bard = 4,
		Explorer = 5,
		DarkKnight = 6,
		Royal = 7,
	}
}
