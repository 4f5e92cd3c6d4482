using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Platforms
{
	/// <summary>
	/// The player's account: holds the sign-in extensions enabled for this platform (Helper builds
	/// it) and logs in through the active one. A successful login is announced with LoggedIn, which
	/// the PlatformStore waits for before loading the store.
	/// </summary>
	public class PlatformAccount
	{
		private readonly List<IPlatformAccountExtension> extensions = new List<IPlatformAccountExtension>();

		/// <summary>Raised once for each new login result.</summary>
		internal event Action<LoginResult> LoggedIn;

		internal PlatformAccount(PlayFabWrapper playFab)
		{
			PlayFab = playFab;
		}

		internal PlayFabWrapper PlayFab { get; private set; }

		/// <summary>The result of the last successful login, or null before one.</summary>
		internal LoginResult LoginResult { get; private set; }

		public IPlatformAccountExtension Active { get; private set; }

		public PlatformType PlatformType
		{
			get
			{
				return Active.PlatformType;
			}
		}

		internal void AddExtension(IPlatformAccountExtension extension)
		{
			extensions.Add(extension);
		}

		public void Login(Action<LoginResult> onResult, Action<PlayFabError> onError)
		{
			Active.Login(result =>
			{
				// An extension that falls back to another one passes this wrapper on, so the
				// same result can arrive twice; it is announced only once.
				if (result != LoginResult)
				{
					LoginResult = result;
					if (LoggedIn != null) LoggedIn(result);
				}

				if (onResult != null) onResult(result);
			}, onError);
		}

		/// <summary>The held extension of the given type, or null when it is not enabled here.</summary>
		public T GetExtension<T>() where T : class, IPlatformAccountExtension
		{
			for (int i = 0; i < extensions.Count; i++)
			{
				T extension = extensions[i] as T;
				if (extension != null) return extension;
			}

			return null;
		}

		public void SetActiveExtension<T>() where T : class, IPlatformAccountExtension
		{
			SetActiveExtension(GetExtension<T>());
		}

		public void SetActiveExtension(IPlatformAccountExtension extension)
		{
			if (extension == null || !extensions.Contains(extension))
			{
				throw new PlatformHelperException("The account extension is not enabled on this platform.");
			}

			Active = extension;
		}
	}
}
