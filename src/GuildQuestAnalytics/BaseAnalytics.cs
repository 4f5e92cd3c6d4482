/*
 * Base for analytics backends. Its constructor calls the abstract Setup, which runs before a
 * subclass's constructor body.
 */
namespace GuildQuestAnalytics
{
	public abstract class BaseAnalytics
	{
		public abstract void Setup();

		public BaseAnalytics()
		{
			Setup();
		}

		public abstract void SendAnalytics(AnalyticEvent analytics, string playfabID, string version);
	}
}
