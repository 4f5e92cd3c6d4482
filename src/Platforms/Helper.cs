using System.Collections.Generic;
using UnityEngine;
using Platforms.Flare;
using Platforms.Store;

namespace Platforms
{
	/// <summary>
	/// Builds the platform layer for the running platform. Account and store each take, of their
	/// known extensions, the one with the highest EnabledForPlatform (-1 means not used). The
	/// account must be built first: the store loads once that account logs in.
	/// </summary>
	public static class Helper
	{
		private static PlatformAccount account;
		private static PlatformAd ad;

		private static PlatformType CurrentPlatformType
		{
			get
			{
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						return PlatformType.Android;
					case RuntimePlatform.IPhonePlayer:
						return PlatformType.Ios;
					default:
						return PlatformType.Unknown;
				}
			}
		}

		/// <summary>
		/// An account holding every sign-in extension enabled here, each initialised, with the
		/// highest-priority one active.
		/// </summary>
		public static PlatformAccount GetPlatformAccount(string titleId)
		{
			PlatformType platformType = CurrentPlatformType;
			PlayFabWrapper playFab = new PlayFabWrapper(titleId);
			PlatformAccount platformAccount = new PlatformAccount(playFab);

			IPlatformAccountExtension[] known = { new GooglePlayPlatformAccount(), new AndroidDeviceIdPlatformAccount() };
			IPlatformAccountExtension best = null;
			int bestPriority = -1;

			for (int i = 0; i < known.Length; i++)
			{
				int priority = known[i].EnabledForPlatform(platformType);
				if (priority < 0)
				{
					continue;
				}

				IPlatformAccountExtension extension = known[i].InitPlatform(platformAccount, Platforms.Logger.Logger.GetLogger(known[i]), playFab);
				platformAccount.AddExtension(extension);

				if (priority > bestPriority)
				{
					best = extension;
					bestPriority = priority;
				}
			}

			if (best == null)
			{
				throw new PlatformHelperException("No account extension is enabled for platform " + platformType + ".");
			}

			platformAccount.SetActiveExtension(best);
			account = platformAccount;
			return platformAccount;
		}

		/// <summary>
		/// The store storeKey, sold through the platform's store extension if one is enabled here
		/// (otherwise only for virtual currency).
		/// </summary>
		public static PlatformStore GetPlatformStore(string storeKey)
		{
			if (account == null)
			{
				throw new PlatformHelperException("GetPlatformAccount must be called before GetPlatformStore.");
			}

			PlatformType platformType = CurrentPlatformType;
			IPlatformStoreExtension[] known = { new FlareAndroidStore(), new FlareIosStore(), new IosStore() };
			IPlatformStoreExtension best = null;
			int bestPriority = -1;

			for (int i = 0; i < known.Length; i++)
			{
				int priority = known[i].EnabledForPlatform(platformType);
				if (priority > bestPriority)
				{
					best = known[i];
					bestPriority = priority;
				}
			}

			return new PlatformStore(storeKey, account, best);
		}

		public static PlatformAd GetPlatformAd()
		{
			if (ad == null)
			{
				ad = new PlatformAd();
			}

			return ad;
		}
	}
}
