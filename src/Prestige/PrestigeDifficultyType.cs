namespace Prestige
{
	/// <summary>
	/// Saves store the difficulty by number, and harder difficulties have higher values.
	/// </summary>
	public enum PrestigeDifficultyType
	{
		Normal = 0,
		Stalwart = 1,
		Hardy = 2,
		Brawny = 3,
		Mighty = 4,
		Supreme = 5,
	}
}
