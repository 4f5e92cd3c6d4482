// Stand-in for Unity's UnityEngine.SocialPlatforms: an achievement's state as a social platform
// (Google Play Games) answers it.
namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
	}
}
