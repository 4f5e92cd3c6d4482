/*
 * Holds the settings screen widgets and formats the values the controller pushes into them. Each
 * setter fills the single replacement slot of a localized text. Mute labels show the translated
 * "on" token when not muted and "off" when muted, so the localization controller fetched in Awake
 * must already be set before they are called. Each time it is enabled, the migration panel is
 * closed.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Settings
{
    public class SettingsUIView : MonoBehaviour
    {
        public const string VIEW_PREFAB_NAME = "SettingsUIView";

        const string TOKEN_GLOBAL_ON = "global.on";
        const string TOKEN_GLOBAL_OFF = "global.off";

        public Button MusicButton;
        public Button SoundEffectsButton;
        public Toggle fullscreenToggle;
        public Toggle VsyncToggle;
        public Button ShowMigrationButton;
        public MigrationView MigrationView;
        public Button CloseViewButton;

        [SerializeField] private TMProLocalizedText musicButtonText;
        [SerializeField] private TMProLocalizedText soundEffectButtonText;
        [SerializeField] private TMProLocalizedText playfabID;
        [SerializeField] private TMProLocalizedText lastSaveTimestamp;
        [SerializeField] private TMProLocalizedText versionText;

        private LocalizationController localizationController;

        private void Awake()
        {
            CloseViewButton.onClick.AddListener(OnClosePressed);
            // SetSoundEffectButtonText and SetMusicButtonText depend on this field, so calling
            // them before Awake has run would use a null controller.
            localizationController = DIFramework.AppContext.Container.GetRegisteredInstance<LocalizationController>();
        }

        private void OnEnable()
        {
            // Closing the migration panel on every enable means settings always open on the main
            // page, not a leftover migration step.
            MigrationView.Close();
        }

        /// <summary>
        /// This deactivates the view directly rather than going through
        /// SettingsUIController.HideView.
        /// </summary>
        void OnClosePressed()
        {
            this.gameObject.SetActive(false);
        }

        public void SetPlayfabID(string playfabIDText)
        {
            playfabID.UpdateSingleReplacement(playfabIDText);
        }

        public void SetTimestamp(string lastSaveTimestampText)
        {
            lastSaveTimestamp.UpdateSingleReplacement(lastSaveTimestampText);
        }

        public void SetVersion(string versionNumber)
        {
            versionText.UpdateSingleReplacement(versionNumber);
        }

        /// <summary>
        /// The argument is the muted state, so false shows the "global.on" translation and true
        /// shows "global.off".
        /// </summary>
        public void SetSoundEffectButtonText(bool muted)
        {
            soundEffectButtonText.UpdateSingleReplacement(!muted ? localizationController.GetTranslationForToken(TOKEN_GLOBAL_ON) : localizationController.GetTranslationForToken(TOKEN_GLOBAL_OFF));
        }

        public void SetMusicButtonText(bool muted)
        {
            musicButtonText.UpdateSingleReplacement( !muted ? localizationController.GetTranslationForToken(TOKEN_GLOBAL_ON) : localizationController.GetTranslationForToken(TOKEN_GLOBAL_OFF) );
        }
    }
}
