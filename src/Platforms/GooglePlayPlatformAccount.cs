/*
 * Signs the player in to PlayFab through Google Play Games, links or unlinks the Google account on
 * the current PlayFab player, and falls back to the Android device-id extension when Google
 * sign-in fails. InitPlatform must run first: it stores the shared PlatformAccount, logger and
 * PlayFab wrapper, and creates the Google Play wrapper that every other method uses. Login
 * authenticates with Google, gets a server auth code, logs in to PlayFab with that code, and then
 * force-links the device id before it reports the result. A PlayerPrefs flag records whether a
 * Google sign-in has been tried on this device.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using GooglePlayGames.BasicApi;
using Platforms.Logger;

namespace Platforms
{
    public class GooglePlayPlatformAccount : IPlatformAccountExtension
    {
        /// <summary>
        /// PlayerPrefs key for an int that reads 1, the default, until the first authentication
        /// callback; after that both the success and the failure callback set it to 0.
        /// </summary>
        private const string PLAYER_PREF_KEY = "_GPPA_FIRST_TIME";

        /// <summary>
        /// Allow direct use of the GooglePlay Games wrapper. Eg. manually adding firebase analytics or using the Google Play
        /// Game API directly.
        /// </summary>
        public GooglePlayWrapper GooglePlay;

        #region IPlatform

        private PlatformAccount account;
        private PlayFabWrapper playFab;
        private Platforms.Logger.Logger logger;

        public void DisposePlatform()
        {

        }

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
                return "Google Play";
            }
        }

        public int EnabledForPlatform(PlatformType platformType)
        {
            // Returns 10 only on an Android device build, and -1 in the editor or on any other
            // platform.
            return (platformType == PlatformType.Android && !Application.isEditor) ? 10 : -1;
        }

        public IPlatformAccountExtension InitPlatform(PlatformAccount account, Platforms.Logger.Logger logger, PlayFabWrapper playFab)
        {
            this.account = account;
            this.logger = logger;
            this.playFab = playFab;

            GooglePlay = new GooglePlayWrapper();
            GooglePlay.Init();

            return this;
        }

        #endregion

        public void Login(Action<LoginResult> onResult, Action<PlayFabError> onError)
        {
            GooglePlay.Authenticate(() => OnGooglePlayAuthenticationSuccess(onResult, onError), errorMessage => OnGooglePlayAuthenticationFail(errorMessage, onResult, onError));
        }

        private void OnGooglePlayAuthenticationSuccess(Action<LoginResult> onResult, Action<PlayFabError> onError)
        {
            logger.Debug("Google Play login successful, getting server auth code...");

            Action<LoginResult> successWrapper = result =>
            {
                logger.Debug("Google Play PlayFab authentication successful.");
                // After the PlayFab login, the device-id extension is linked with force true
                // before onResult runs. If that link fails, the error goes to onError and the
                // login result is not delivered.
                account.GetExtension<AndroidDeviceIdPlatformAccount>().LinkAccount(true, () => onResult(result), onError);
            };

            GetServerAuthCode(authCode =>
            {
                logger.Trace("Received server auth code, authenticating with PlayFab...");

                playFab.LoginWithGoogleAccount(authCode, successWrapper, onError);
            }, onError);

            // This is set as soon as the auth code request starts, without waiting for PlayFab to
            // answer.
            PlayerPrefs.SetInt(PLAYER_PREF_KEY, 0);
        }

        private void OnGooglePlayAuthenticationFail(string errorMessage, Action<LoginResult> onResult, Action<PlayFabError> onError)
        {
            logger.Info("Login failed [{0}], falling back to [{1}]", errorMessage, typeof(AndroidDeviceIdPlatformAccount).FullName);

            // On the first attempt on this device the key is absent and reads 1, so the device-id
            // extension becomes the active one and logs in through the account. On later attempts
            // it logs in through the device-id extension directly, and the active extension stays
            // unchanged.
            if (PlayerPrefs.GetInt(PLAYER_PREF_KEY, 1) == 1)
            {
                account.SetActiveExtension<AndroidDeviceIdPlatformAccount>();
                account.Login(onResult, onError);
            }
            else
            {
                account.GetExtension<AndroidDeviceIdPlatformAccount>().Login(onResult, onError);
            }

            PlayerPrefs.SetInt(PLAYER_PREF_KEY, 0);
        }

        public void LinkAccount(bool force, Action onSuccess, Action<PlayFabError> onError)
        {
            Action<LinkGoogleAccountResult> successWrapper = _ =>
            {
                // A successful link makes Google Play the active extension.
                account.SetActiveExtension(this);
                if (onSuccess != null) onSuccess();
            };
            GetServerAuthCode(authCode => playFab.LinkGoogleAccount(authCode, force, successWrapper, onError), onError);
        }

        public void UnlinkAccount(Action onSuccess, Action<PlayFabError> onError)
        {
            // A null onSuccess becomes a no-op, so the PlayFab callback can call it without a
            // check.
            if (onSuccess == null) onSuccess = () => { };
            playFab.UnlinkGoogleAccount(_ => { onSuccess(); }, onError);

            // Reinit the account platform to default platform
            if (account.Active == this) account.SetActiveExtension<AndroidDeviceIdPlatformAccount>();
        }

        private void GetServerAuthCode(Action<string> onResult, Action<PlayFabError> onError)
        {
            // If the player is not signed in, this runs an interactive, non-silent Google
            // authentication and then calls itself again. A failure in either step reaches onError
            // as NotAuthenticated, carrying the status code or the error message text.
            if (GooglePlay.IsAuthenticated())
            {
                GooglePlay.GetServerAuthCode(onResult, statusCode => onError(new PlayFabError() { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = statusCode.ToString() }));
            }
            else
            {
                GooglePlay.Authenticate(() => { GetServerAuthCode(onResult, onError); }, errorMessage => { onError(new PlayFabError() { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = errorMessage }); });
            }
        }
    }
}
