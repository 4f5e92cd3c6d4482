/*
 * Drives the settings screen. The constructor gets the player model and client version controller
 * from the DI container, wires the mute buttons and the migration panel, and fills in the player
 * ID and mute labels. It also hides the fullscreen toggle and restores vsync from PlayerPrefs.
 * Mute buttons toggle the static SoundController state and then refresh their labels from it.
 * ShowView activates the view and refreshes the last-save time and version on every open.
 */
using System;
using ClientVersion;
using DIFramework;
using Player;
using Sounds;
using UI.Commands;
using UnityEngine;

namespace UI.Settings
{
    public class SettingsUIController : IUIController
    {
        public event Action<IUIController, bool> RequestFocus;
        public event Action<IUIController> ViewShown;
        public event Action<IUIController> ViewHidden;

        private const string SAVE_GAME_FINISHED_TOKEN = "settings.confirmdialog.savinggamedone";
        private const float TIME_BETWEEN_TEXT_CHANGE = 0.3f;
        public const string VSYNC_PROP = "vsync";

        public SettingsUIView SettingsUIView;

        public SettingsUIController(SettingsUIView settingsUIView)
        {
            SettingsUIView = settingsUIView;
            SettingsUIView.MusicButton.onClick.AddListener(OnMuteMusicPressed);
            SettingsUIView.SoundEffectsButton.onClick.AddListener(OnMuteSoundEffectsPressed);

            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            clientVersionController = AppContext.Container.GetRegisteredInstance<ClientVersionController>();

            SettingsUIView.SetPlayfabID(playerModel.playFabID);
            SettingsUIView.SetSoundEffectButtonText(SoundController.SoundEffectsMuted);
            SettingsUIView.SetMusicButtonText(SoundController.MusicMuted);

            SettingsUIView.ShowMigrationButton.onClick.AddListener(onShowMigrationClicked);
            SettingsUIView.MigrationView.MigrationConfirmed += onMigrationConfirmed;

            // The fullscreen toggle is hidden, so OnFullscreenToggle has no listener attached in
            // this code.
            SettingsUIView.fullscreenToggle.gameObject.SetActive(false);

            setupVsync();
        }

        public bool IsViewVisible
        {
            get
            {
                return this.SettingsUIView.gameObject.activeSelf;
            }
        }

        public UIViewType UIViewType
        {
            get
            {
                return UIViewType.Settings;
            }
        }

        private void setupVsync()
        {
            // A missing key defaults to 1, so vsync counts as on until the player turns it off.
            // Setting isOn before the listener is added means this assignment does not call
            // onVsyncToggle.
            bool vsyncOn = PlayerPrefs.GetInt(VSYNC_PROP,1) > 0;
            SettingsUIView.VsyncToggle.isOn = vsyncOn;
            SettingsUIView.VsyncToggle.onValueChanged.AddListener(onVsyncToggle);
        }

        private void onVsyncToggle(bool enabled)
        {
            // Maps the toggle to a vSyncCount of 0 or 1 and stores that number under the vsync
            // key, which is the same value setupVsync reads back.
            QualitySettings.vSyncCount = !enabled ? 0 : 1;
            PlayerPrefs.SetInt(VSYNC_PROP, QualitySettings.vSyncCount );
            new ForceUpdateTouchToMoveCameraCMD().Execute();
        }

        void OnMuteSoundEffectsPressed()
        {
            SoundController.SetSoundEffectsMuted(!SoundController.SoundEffectsMuted);
            SettingsUIView.SetSoundEffectButtonText(SoundController.SoundEffectsMuted);
        }

        void OnMuteMusicPressed()
        {
            SoundController.SetMusicMuted(!SoundController.MusicMuted);
            SettingsUIView.SetMusicButtonText(SoundController.MusicMuted);
        }

        public void HideView(bool gamePaused)
        {
            this.SettingsUIView.gameObject.SetActive(false);
            if (ViewHidden != null)
            {
                ViewHidden(this);
            }
        }

        public void ShowView()
        {
            this.SettingsUIView.gameObject.SetActive(true);
            UpdateLastSaveTimestamp();
            this.SettingsUIView.SetVersion(clientVersionController.currentTitleVersion);

            if (ViewShown != null)
            {
                ViewShown(this);
            }
        }

        private void OnSaveCompleted()
        {
            UpdateLastSaveTimestamp();
        }

        /// <summary>
        /// The saved timestamp is read as seconds since the Unix epoch in UTC and formatted without
        /// conversion to local time. For example, 90061 seconds gives "1970/01/02 - 01:01:01". With
        /// no save data the label gets an empty string.
        /// </summary>
        private void UpdateLastSaveTimestamp()
        {
            if ( playerModel.LastSaveGameData != null )
            {
                var epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				epoch = epoch.AddSeconds(playerModel.LastSaveGameData.Timestamp);
                this.SettingsUIView.SetTimestamp(epoch.ToString("yyyy/MM/dd - hh:mm:ss"));
            }
            else
            {
                this.SettingsUIView.SetTimestamp(string.Empty);
            }
        }

        private void onShowMigrationClicked()
        {
            SettingsUIView.MigrationView.gameObject.SetActive(true);
        }

        private void onMigrationConfirmed(string migrationCustomID)
        {
            throw new NotSupportedException("This functionality has been ripped out");
        }

        private void onLinkSucceeded()
        {
            SettingsUIView.MigrationView.ShowSuccess();
            SettingsUIView.CloseViewButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only a critical failure also hides the settings close button, matching MigrationView
        /// hiding its own close button in that case.
        /// </summary>
        private void onLinkAccountFailed(bool criticalError)
        {
            SettingsUIView.MigrationView.ShowError(criticalError);

            if (criticalError)
            {
                SettingsUIView.CloseViewButton.gameObject.SetActive(false);
            }
        }

        private void OnFullscreenToggle(bool fullscreen)
        {
            Screen.fullScreen = fullscreen;
            new ForceUpdateTouchToMoveCameraCMD().Execute();
        }

        private Player.PlayerModel playerModel;
        private ClientVersionController clientVersionController;
    }
}
