using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

namespace Platforms
{
	/// <summary>
	/// Signs in with the device's unique ID, creating the PlayFab player on first use. It is the
	/// fallback when Google Play sign-in fails, and Google Play links the device ID to its player so
	/// this login reaches the same player later.
	/// </summary>
	public class AndroidDeviceIdPlatformAccount : IPlatformAccountExtension
	{
		private PlayFabWrapper playFab;
		private Platforms.Logger.Logger logger;

		public PlatformType PlatformType
		{
			get
			{
				return PlatformType.Android;
			}
		}

		public string DisplayName
		{
			get
			{
				return "Device";
			}
		}

		private static string DeviceId
		{
			get
			{
				return SystemInfo.deviceUniqueIdentifier;
			}
		}

		public int EnabledForPlatform(PlatformType platformType)
		{
			// 1 on Android and in the editor, below Google Play's 10, so it is active only when
			// nothing better is enabled; -1 elsewhere.
			return (platformType == PlatformType.Android || Application.isEditor) ? 1 : -1;
		}

		public IPlatformAccountExtension InitPlatform(PlatformAccount account, Platforms.Logger.Logger logger, PlayFabWrapper playFab)
		{
			this.logger = logger;
			this.playFab = playFab;

			return this;
		}

		public void DisposePlatform()
		{

		}

		public void Login(Action<LoginResult> onResult, Action<PlayFabError> onError)
		{
			logger.Debug("Logging in with device ID [{0}]", DeviceId);

			playFab.LoginWithAndroidDeviceID(DeviceId, onResult, error => Report("Login", error, onError));
		}

		public void LinkAccount(bool force, Action onSuccess, Action<PlayFabError> onError)
		{
			playFab.LinkAndroidDeviceID(DeviceId, force, _ =>
			{
				if (onSuccess != null) onSuccess();
			}, error => Report("Link", error, onError));
		}

		public void UnlinkAccount(Action onSuccess, Action<PlayFabError> onError)
		{
			playFab.UnlinkAndroidDeviceID(DeviceId, _ =>
			{
				if (onSuccess != null) onSuccess();
			}, error => Report("Unlink", error, onError));
		}

		private void Report(string operation, PlayFabError error, Action<PlayFabError> onError)
		{
			logger.Warning("{0} with device ID failed: [{1}] {2}", operation, error.Error, error.ErrorMessage);

			if (onError != null) onError(error);
		}
	}
}
