// Stand-in for the Flare SDK's adapter base and adapter container (Lanralio.Adapters); the game's
// IFlareSDKAdapter interface lives in src/Lanralio. No adapter is used by the game.
namespace Lanralio.Adapters
{
	public abstract class FlareSDKAdapter<TAdapter> where TAdapter : FlareSDKAdapter<TAdapter>
	{
	}

	public class FlareSDKAdapterContainer
	{
	}
}
