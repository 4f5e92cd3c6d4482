namespace Platforms.Logger
{
	/// <summary>
	/// Log levels from the most verbose to the least; a logger writes messages at its CurrentLevel
	/// and above.
	/// </summary>
	public enum LogLevel
	{
		Trace,
		Debug,
		Info,
		Warning,
		Error
	}
}
