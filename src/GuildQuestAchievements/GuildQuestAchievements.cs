namespace GuildQuestAchievements
{
	/// <summary>
	/// The game's achievements. Each name is the achievement's key in the online achievement
	/// system, and achievement data stores the value by number, so names and values must not
	/// change. The enum shares its namespace's name: code inside the namespace names it plainly,
	/// code elsewhere as GuildQuestAchievements.GuildQuestAchievements.
	/// </summary>
	public enum GuildQuestAchievements
	{
		BuildAllQuests = 0,
		MaxAllQuests = 1,
		MaxZone = 2,
		ReachLevel = 3,
		HoardGold = 4,
		CollectRareCards = 5,
		TransmuteCard = 6,
	}
}
