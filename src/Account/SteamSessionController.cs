/*
 * Listens for Steam server disconnects. When the reason is a login on another machine, it stops
 * auto-saving, pauses the turn dispatcher of each active zone, shows a warning view and
 * unregisters itself. When the user was already logged in elsewhere, it only logs.
 */
using DIFramework;
using Net.Services.Player;
using Steamworks;
using UI;
using UI.Commands;
using UnityEngine;
using World;
using World.Zones;

namespace Account
{
	public class SteamSessionController : ISingleSessionController
	{
		private const string ERROR_MESSAGE = "Logged in on another machine. \nYou have been disconnected.";

		/// <summary>
		/// Kept in a field so the handler can unregister its own callback.
		/// </summary>
		private Callback<SteamServersDisconnected_t> userDisconnectedCallback;

		public void ListenForPlayerDisconnected()
		{
			userDisconnectedCallback = Callback<SteamServersDisconnected_t>.Create(
				result =>
				{
					if (result.m_eResult == EResult.k_EResultLoggedInElsewhere)
					{
						// Each controller is checked for registration before use, so the handler
						// also works when the disconnect comes before those controllers exist.
						if (AppContext.Container.HasRegisteredInstance<SaveGame.SaveGameController>())
						{
							SaveGame.SaveGameController saveGameController =
								AppContext.Container.GetRegisteredInstance<SaveGame.SaveGameController>();
							saveGameController.StopAutoSaving();
						}

						if (AppContext.Container.HasRegisteredInstance<WorldController>())
						{
							WorldController worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
							for (int znp = 0; znp < worldController.ActiveZoneControllers.Count; znp++)
							{
								ZoneController zc = worldController.ActiveZoneControllers[znp];

								zc.TurnDispatcher.Pause();
							}
						}

						// show the warning screen
						new ShowWarningUIViewCMD(ERROR_MESSAGE, false).Execute();
						// After the first logged-in-elsewhere event, no further disconnects are
						// handled.
						userDisconnectedCallback.Unregister();
					}
					else if (result.m_eResult == EResult.k_EResultAlreadyLoggedInElsewhere)
					{
						Debug.Log("User Already logged in somewhere else");
					}
				}
			);
		}
	}
}
