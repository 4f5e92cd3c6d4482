namespace Platforms
{
	/// <summary>
	/// The platform the game runs on, as Helper derives it from Application.platform. Unknown
	/// covers the editor and desktop players, for which no store or Google Play sign-in exists.
	/// </summary>
	public enum PlatformType
	{
		Unknown,
		Android,
		Ios
	}
}
