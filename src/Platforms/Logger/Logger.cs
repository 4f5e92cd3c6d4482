namespace Platforms.Logger
{
	/// <summary>
	/// A named logger for the platform layer. Messages are string.Format patterns, prefixed with
	/// the owner's type name and written through UnityEngine.Debug; those below CurrentLevel are
	/// dropped.
	/// </summary>
	public class Logger
	{
		private readonly string name;

		public LogLevel CurrentLevel { get; set; }

		private Logger(string name)
		{
			this.name = name;
			CurrentLevel = LogLevel.Info;
		}

		public static Logger GetLogger(object owner)
		{
			return new Logger(owner.GetType().Name);
		}

		public void Trace(string format, params object[] args)
		{
			Write(LogLevel.Trace, format, args);
		}

		public void Debug(string format, params object[] args)
		{
			Write(LogLevel.Debug, format, args);
		}

		public void Info(string format, params object[] args)
		{
			Write(LogLevel.Info, format, args);
		}

		public void Warning(string format, params object[] args)
		{
			Write(LogLevel.Warning, format, args);
		}

		public void Error(string format, params object[] args)
		{
			Write(LogLevel.Error, format, args);
		}

		private void Write(LogLevel level, string format, object[] args)
		{
			if (level < CurrentLevel)
			{
				return;
			}

			string message = "[" + name + "] " + (args.Length == 0 ? format : string.Format(format, args));

			if (level == LogLevel.Error)
			{
				UnityEngine.Debug.LogError(message);
			}
			else if (level == LogLevel.Warning)
			{
				UnityEngine.Debug.LogWarning(message);
			}
			else
			{
				UnityEngine.Debug.Log(message);
			}
		}
	}
}
