/*
 * Runs the login scene sequence. It fades the view in, logs in through the platform account, and
 * shows a manual login button if login is slow. It then checks for server downtime and the client
 * version, loads the catalog and player data, registers player-based controllers, fades out, and
 * adds the world scene. Each callback starts the next step. Downtime or a failed version check
 * hides the view and stops the chain.
 */
using System;
using DIFramework;
using PlayFab;
using Net.Services.Inventory;
using Inventory.Commands;
using Player.Commands;
using Player;
using System.Collections;
using System.Collections.Generic;
using CoRoutine;
using UnityEngine;
using Scripts.Server;
using ClientVersion;
using PlayFab.ClientModels;
using AppSceneManagement;
using UnityEngine.SceneManagement;
using Lanralio;
using Platforms;
using Inventory.Guildians.Commands;

/// <summary>
/// This class is going to login and load the catalog items, load the players data and setup the appropriate
/// properties to the container should be loaded from the login scene so the main scene will always
/// have the proper defaults. This will also start the world scene once loading is complete.
/// </summary>
namespace LoginCreate.Command
{
    public class LoginAndLoadDependenciesCMD
    {
		/// <summary>
		/// Seconds to wait before the final fade-out starts.
		/// </summary>
		const float FADE_OUT_DELAY_SEC = 1.5f;
		/// <summary>
		/// Seconds to wait for login before showing the manual login button.
		/// </summary>
		const float FORCE_LOGIN_DELAY = 7f;

		ClientVersionController clientVersionController;
		LoginCreateView loginCreateView;
		PlatformAccount platform;
		string playFabID;
		/// <summary>
		/// Set on successful login; read by the delayed coroutine to skip showing the button.
		/// </summary>
		bool loginCompleted;

		public LoginAndLoadDependenciesCMD() : base()
		{
			clientVersionController = AppContext.Container.GetRegisteredInstance<ClientVersionController>();
			platform = AppContext.Container.GetRegisteredInstance<PlatformAccount>();
			loginCreateView = UnityEngine.Object.FindObjectOfType<LoginCreateView>();
		}

		public void Execute()
		{
			// Per FadeLoginViewCMD's inversion, this fades the foreground from opaque to clear
			// over one second with no delay.
			new FadeLoginViewCMD(loginCreateView, 0f, 1f, 1f, onFadeInComplete, 0f).Execute();
		}

		private void onFadeInComplete()
		{
			// The timer runs alongside the login attempt, so the button appears only if login has
			// not finished after FORCE_LOGIN_DELAY.
			AppContext.Container.GetRegisteredInstance<CoRoutineRunner>().StartCoroutine(showForceLoginAfterDelay());
			platform.Login(onLoginCompleted, onLoginFailed);
		}

		IEnumerator showForceLoginAfterDelay()
		{
			yield return new WaitForSeconds(FORCE_LOGIN_DELAY);

			if(loginCompleted == true)
				yield break;

			// Stays null when no icon matches the current platform type.
			Sprite platformSprite = null;

			for(int i = 0; i < loginCreateView.PlatformIcons.Length; i ++)
			{
				if(loginCreateView.PlatformIcons[i].PlatformType == platform.PlatformType)
				{
					platformSprite = loginCreateView.PlatformIcons[i].PlatformIconSprite;
					break;
				}
			}

			loginCreateView.PlatformLoginButton.image.overrideSprite = platformSprite;
			// Each click starts another login with the same callbacks.
			loginCreateView.PlatformLoginButton.onClick.AddListener(() => { platform.Login(onLoginCompleted, onLoginFailed); });
			loginCreateView.LoginRequiredContainer.gameObject.SetActive(true);
		}

		private void onLoginCompleted(LoginResult loginResult)
		{
			loginCompleted = true;
			loginCreateView.LoginRequiredContainer.gameObject.SetActive(false);
			playFabID = loginResult.PlayFabId;
			new SystemDowntimeCheckCMD(OnServerDowntimeChecked).Execute();
		}

		private void OnServerDowntimeChecked(string serverReady)
		{
			// An empty or null reply means the server is up; any other value is treated as
			// downtime.
			if(string.IsNullOrEmpty(serverReady) == true)
			{
				// Subscribed before Startup so the result event is not missed; it is removed in
				// OnTitleVersionChecked.
				clientVersionController.TitleVersionChecked += OnTitleVersionChecked;
				clientVersionController.Startup();
			}
			else
			{
				loginCreateView.gameObject.SetActive(false);
			}
		}

		private void OnTitleVersionChecked(bool versionOK)
		{
			clientVersionController.TitleVersionChecked -= OnTitleVersionChecked;

			if(versionOK == true)
			{
				new LoadCatalogCMD(onCatalogLoaded).Execute();
			}
			else
			{
				loginCreateView.gameObject.SetActive(false);
			}
		}

		private void onLoginFailed(PlayFabError error)
		{
			// Only the error text is shown; retrying is left to the manual login button.
			loginCreateView.LoginErrorText.gameObject.SetActive(true);
		}

		private void onCatalogLoaded()
		{
			new LoadPlayerDataCMD(onPlayerModelLoaded).Execute();
		}

		private void onPlayerModelLoaded(PlayerModel playerModel)
		{
			// The PlayFab ID comes from the login result stored earlier.
			playerModel.playFabID = playFabID;
			AppContext.Instance.DependencyContainer.RegisterInstance<BuffQueryController>(new BuffQueryController(playerModel));
			AppContext.Instance.DependencyContainer.GetRegisteredInstance<IFlareSdk>().SetGameUserId(playFabID);
			new SetupGuildianItemStatsUpdaterCMD().Execute();
			new SetupFirstTimeItemRewardControllerCMD().Execute();
			AppContext.Container.RegisterInstance<BuffTimersController>(new BuffTimersController(playerModel));
			// Controllers are registered before this fade so they exist when the world scene
			// loads; the foreground returns to opaque over half a second after a 1.5 second delay.
			new FadeLoginViewCMD(loginCreateView, 1f, 0f, .5f, onFadeOutComplete, FADE_OUT_DELAY_SEC).Execute();
		}

		private void onFadeOutComplete()
		{
			AppContext.Container.GetRegisteredInstance<AppSceneController>().TransitionToSceneAdditive(AppSceneConstants.WORLD);
		}
	}
}
