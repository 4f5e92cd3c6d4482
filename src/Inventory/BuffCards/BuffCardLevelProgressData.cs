namespace Inventory.BuffCards
{
	/// <summary>
	/// A card's progress toward its next level: DeltaCardsForNextLevel cards separate the two
	/// levels, RelativeNumCards of them are held, and NormalizedProgress is their ratio, capped
	/// at 1.
	/// </summary>
	public struct BuffCardLevelProgressData
	{
		public int CurrentOneBasedLevel;
		public int NextOneBasedLevel;
		public int DeltaCardsForNextLevel;
		public int RelativeNumCards;
		public float NormalizedProgress;
	}
}
