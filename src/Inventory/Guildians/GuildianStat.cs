namespace Inventory.Guildians
{
	/// <summary>
	/// Used as array indexes and to read star point data in this order, so the values must not
	/// change.
	/// </summary>
	public enum GuildianStat
	{
		MaxHealth = 0,
		Attack = 1,
		Defense = 2,
		Adventure = 3,
	}
}
