/*
 * Wraps PlayFab client calls for custom-ID login, Kongregate unlink, and linking Android device
 * IDs, iOS device IDs and Steam accounts. Each reply is forwarded as a parameterless event, so
 * result and error details are dropped. All link calls share one failure handler and one success
 * event, so subscribers cannot tell which link was made. Events with no subscribers are skipped
 * through the null checks.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using CoRoutine;
using Net.Connection;

namespace Net.Services.Account
{
	public class AccountLinkService
	{
		public event Action LoginWithCustomIDSucceeded;
		public event Action LoginWithCustomIDFailed;
		public event Action UnlinkSucceeded;
		public event Action UnlinkFailed;
		public event Action LinkSucceeded;
		public event Action LinkFailed;

		private PlayFabConnection connection;

		public AccountLinkService(PlayFabConnection playFabConnection)
		{
			this.connection = playFabConnection;
		}

		public void LoginWithCustomID(string customID)
		{
			LoginWithCustomIDRequest request = new LoginWithCustomIDRequest();
			request.CustomId = customID;
			// With CreateAccount false, login fails instead of creating an account when no account
			// has this custom ID.
			request.CreateAccount = false;
			request.TitleId = connection.TitleID;

			PlayFabClientAPI.LoginWithCustomID(request, onLoginWithCustomIDSucceeded, onLoginWithCustomIDFailed);
		}

		private void onLoginWithCustomIDSucceeded(LoginResult result)
		{
			if(LoginWithCustomIDSucceeded != null)
				LoginWithCustomIDSucceeded();
		}

		private void onLoginWithCustomIDFailed(PlayFabError error)
		{
			if(LoginWithCustomIDFailed != null)
				LoginWithCustomIDFailed();
		}

		//Kong methods
		public void UnlinkFromKongregate()
		{
			UnlinkKongregateAccountRequest request = new UnlinkKongregateAccountRequest();

			PlayFabClientAPI.UnlinkKongregate(request, onUnlinkKongSucceeded, onUnlinkFailed);
		}
			
		private void onUnlinkKongSucceeded(UnlinkKongregateAccountResult result)
		{
			if(UnlinkSucceeded != null)
				UnlinkSucceeded();
		}

		/// <summary>
		/// Raised only for unlink failures.
		/// </summary>
		private void onUnlinkFailed(PlayFabError error)
		{
			if(UnlinkFailed != null)
				UnlinkFailed();
		}

		// Link methods:  
		public void LinkAndroidDeviceID(string androidDeviceID, bool force)
		{
			LinkAndroidDeviceIDRequest request = new LinkAndroidDeviceIDRequest();
			Debug.Log("----LINK ANDROID DEVICE ID");
			request.AndroidDeviceId = androidDeviceID;
			// The force flag maps to PlayFab's ForceLink, which lets the link proceed when the ID
			// is already linked to another account.
			request.ForceLink = force;
			PlayFabClientAPI.LinkAndroidDeviceID(request, onAndroidLinkSucceeded, onLinkFailed);
		}

		private void onAndroidLinkSucceeded(LinkAndroidDeviceIDResult result)
		{
			if(LinkSucceeded != null)
				LinkSucceeded();
		}

		public void LinkIosDeviceID(string iosDeviceID, bool force)
		{
			LinkIOSDeviceIDRequest request = new LinkIOSDeviceIDRequest();
			request.DeviceId = iosDeviceID;
			request.ForceLink = force;

			PlayFabClientAPI.LinkIOSDeviceID(request, onIosLinkSucceeded, onLinkFailed);
		}

		private void onIosLinkSucceeded(LinkIOSDeviceIDResult result)
		{
			if(LinkSucceeded != null)
				LinkSucceeded();
		}

		public void LinkSteamAccount(string steamticket, bool force)
		{
			LinkSteamAccountRequest request = new LinkSteamAccountRequest();
			request.SteamTicket = steamticket;
			request.ForceLink = force;

			PlayFabClientAPI.LinkSteamAccount(request, onSteamLinkSucceeded, onLinkFailed);
		}

		private void onSteamLinkSucceeded(LinkSteamAccountResult result)
		{
			if(LinkSucceeded != null)
				LinkSucceeded();
		}

		/// <summary>
		/// Logs the message, error code and HTTP code before raising LinkFailed.
		/// </summary>
		private void onLinkFailed(PlayFabError error)
		{
			Debug.Log("--- LINK FAILED: " + error.ErrorMessage + "\n\n" + error.Error.ToString() + " :: " + error.HttpCode);

			if(LinkFailed != null)
				LinkFailed();
		}
	}
}
