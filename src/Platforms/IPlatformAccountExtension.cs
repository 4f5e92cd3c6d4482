using System;
using PlayFab;
using PlayFab.ClientModels;

namespace Platforms
{
	/// <summary>
	/// One way of signing in to the game's PlayFab account (Google Play, the device ID...).
	/// PlatformAccount holds every extension enabled for the running platform and logs in through
	/// its active one.
	/// </summary>
	public interface IPlatformAccountExtension
	{
		PlatformType PlatformType { get; }

		/// <summary>The name shown to the player for this sign-in.</summary>
		string DisplayName { get; }

		/// <summary>
		/// The priority of this extension on the given platform; the highest becomes the active
		/// one, and -1 means it is not used there.
		/// </summary>
		int EnabledForPlatform(PlatformType platformType);

		/// <summary>Prepares the extension; returns the extension the account should hold.</summary>
		IPlatformAccountExtension InitPlatform(PlatformAccount account, Platforms.Logger.Logger logger, PlayFabWrapper playFab);

		void DisposePlatform();

		void Login(Action<LoginResult> onResult, Action<PlayFabError> onError);

		/// <summary>Links this sign-in to the logged-in player; force moves it from another player.</summary>
		void LinkAccount(bool force, Action onSuccess, Action<PlayFabError> onError);

		void UnlinkAccount(Action onSuccess, Action<PlayFabError> onError);
	}
}
