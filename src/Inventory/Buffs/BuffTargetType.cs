namespace Inventory.Buffs
{
	/// <summary>
	/// Buff and card slot data store this by number. Default means no particular target.
	/// </summary>
	public enum BuffTargetType
	{
		Default = 0,
		Node = 1,
		Zone = 2,
		QuestType = 3,
		GuildianType = 4,
	}
}
