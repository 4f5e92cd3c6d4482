// Stand-in for Steamworks.NET: the callback registration and the server-disconnect result that
// the game listens for. Inert: there is no Steam client, so no callback ever fires.
namespace Steamworks
{
	public enum EResult
	{
		k_EResultLoggedInElsewhere,
		k_EResultAlreadyLoggedInElsewhere
	}

	public struct SteamServersDisconnected_t
	{
		public EResult m_eResult;
	}

	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private Callback() { }

		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(); }

		public void Unregister() { }
	}
}
