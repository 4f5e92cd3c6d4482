namespace GuildQuestAchievements
{
	/// <summary>
	/// The progress an achievement tracks. Achievement data stores this by number.
	/// </summary>
	public enum AchievementActionType
	{
		AllQuestsBuilt = 0,
		AllQuestsMaxed = 1,
		ZoneMaxed = 2,
		LevelReached = 3,
		HaveGold = 4,
		GotItemRare = 5,
		TransmuteCard = 6,
	}
}
