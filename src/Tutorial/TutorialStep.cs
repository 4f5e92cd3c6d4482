namespace Tutorial
{
	/// <summary>
	/// The number in each name is the step's value and its bit in TutorialProgressData's mask
	/// (step n is bit n), so values must stay within 0 to 62 and never change. DEFAULT (-1) means
	/// "no step": it has no bit, so it never reads as complete.
	/// </summary>
	public enum TutorialStep
	{
		DEFAULT = -1,
		WELCOME_TO_GAME_0 = 0,
		CLOSE_QUEST_UI_3 = 3,
		DEFEAT_BOSS_6 = 6,
		OPEN_CHEST_7 = 7,
		EQUIP_CARD_9 = 9,
		CLOSE_COLLECTION_10 = 10,
		OPEN_MAP_11 = 11,
		SELECT_ISLAND_12 = 12,
		TRAVEL_TO_ISLAND_13 = 13,
		CLOSE_CITY_17 = 17,
		OPEN_CITY_TO_UPGRADE_19 = 19,
		SELECT_UPGRADE_20 = 20,
		SET_MULTIPLIER_21 = 21,
		PRESTIGE_OPEN_MAP_30 = 30,
		PRESTIGE_INITIAL_PRESTIGE_SELECTION_33 = 33,
		PRESTIGE_CONFIRM_PRESTIGE_35 = 35,
	}
}
