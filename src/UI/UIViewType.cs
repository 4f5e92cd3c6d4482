namespace UI
{
	/// <summary>
	/// Tutorial data refers to these by number (TutorialActionModel.Param2), so the values must
	/// not change.
	/// </summary>
	public enum UIViewType
	{
		City = 0,
		Dailies = 1,
		FirstTimeItem = 2,
		GuildianDetails = 3,
		Hud = 4,
		Quest = 5,
		SceneTransition = 6,
		Settings = 7,
		Store = 8,
		WorldMap = 9,
		Zone = 10,
		GuildianSelection = 11,
	}
}
