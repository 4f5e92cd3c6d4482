/*
 * Drives the boot scene. Awake hides the error panel and loads the server environment config from
 * Resources. Start runs the game-context setup command for that environment. On success it
 * transitions additively to NextSceneName. If the command throws, the exception is logged and its
 * message is shown in the error panel.
 */
using AppSceneManagement;
using Boot.Commands;
using DIFramework;
using System;
using TMPro;
using UnityEngine;

namespace Boot
{
	public class BootSceneView : MonoBehaviour
	{
		/// <summary>
		/// Name of the scene to transition to after platforms are finished initializing
		/// </summary>
		public string NextSceneName = "Login";

		[Range(0, 5)]
		public float TransitionDelaySec = 1f;

		[SerializeField]
		private TextMeshProUGUI errorText;
		[SerializeField]
		private Transform errorContainer;
		
		private ServerEnvConfig serverEnvConfig;
		
		private void Awake()
		{
			errorContainer.gameObject.SetActive(false);
			// initializePlatforms reads serverEnvConfig, so it has to be loaded here in Awake,
			// which runs before Start.
			serverEnvConfig = Resources.Load<ServerEnvConfig>(ServerEnvConfig.SERVER_ENV_CONFIG_RESOURCE_PATH);
		}

		private void Start()
		{
			initializePlatforms(onPlatformsInitialized);
		}

		private void initializePlatforms(Action onComplete)
		{
			// This map lookup sits before the try block, so only exceptions thrown by the setup
			// command reach onInitError.
			GameServernENVDetails gamerServerEnv = GameServerENVConstants.GAMER_SERVER_ENVIRONEMNT_MAP[
				serverEnvConfig.ServerEnvironment];

			try
			{
				// order of these is important
				new SetupGameContextCMD(gamerServerEnv, serverEnvConfig.PlatformDataVersion, serverEnvConfig.PlayFabTitleVersion, onPlatformsInitialized).Execute();
			}
			catch(Exception exception)
			{
				onInitError(exception);
			}
		}

		private void onPlatformsInitialized()
		{
			// A null or empty NextSceneName skips the transition and leaves the boot scene in
			// place.
			if (!string.IsNullOrEmpty(NextSceneName))
			{
				AppSceneController appSceneController = AppContext.Container.GetRegisteredInstance<AppSceneController>();
				appSceneController.TransitionToSceneAdditive(NextSceneName);
			}
		}

		private void onInitError(Exception exception)
		{
			Debug.LogException(exception);
			errorContainer.gameObject.SetActive(true);
			string message = exception.Message;
			errorText.text = message;
		}
	}
}
