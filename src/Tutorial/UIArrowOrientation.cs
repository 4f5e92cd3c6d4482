namespace Tutorial
{
	/// <summary>
	/// The way a tutorial's UI arrow points.
	/// </summary>
	public enum UIArrowOrientation
	{
		Right = 0,
		Left = 1,
		Up = 2,
		Down = 3,
	}
}
