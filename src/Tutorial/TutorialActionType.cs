namespace Tutorial
{
	/// <summary>
	/// The game event a tutorial step waits for. Tutorial data stores this by number.
	/// </summary>
	public enum TutorialActionType
	{
		QuestUnlocked = 0,
		QuestLevelIncreased = 1,
		QuestCompleted = 2,
		MultiplierChanged = 3,
		ItemEarned = 4,
		UIControllerOpened = 5,
		UIControllerClosed = 6,
	}
}
