/*
 * Shows a one-time card collection intro panel and raises Dismissed once the panel is closed or
 * skipped. A PlayerPrefs flag hides it for good, and a player who has not completed the
 * CLOSE_COLLECTION_10 tutorial step never sees it because Awake sets that flag at once. For
 * players who have completed that step, the toggle writes the flag and the dismiss button hides
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Player;
using Tutorial;

namespace Transmute
{
    public class CardCollectionInfoView : MonoBehaviour
    {
        private const string DONT_SHOW_PLAYER_PREFS_PROP = "DontShowCardCollectionIntro";

        [SerializeField]
        private Button introDismissedButton;

        [SerializeField]
        private Toggle dontShowToggle;

        public event System.Action Dismissed;

        private bool isHidden;

        private void Awake()
        {
            // A stored value of 1 means the intro is suppressed, and a missing key counts as 0.
            isHidden = PlayerPrefs.GetInt(DONT_SHOW_PLAYER_PREFS_PROP, 0) == 1;

            if (isHidden)
            {
                gameObject.SetActive(false);
                if (Dismissed != null)
                {
                    // Dismissed is raised from Awake here, so only handlers subscribed before
                    // Awake runs receive it.
                    Dismissed();
                }

                return;
            }

            bool hasSeenTutorial = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData.IsStepComplete(TutorialStep.CLOSE_COLLECTION_10);
            if (hasSeenTutorial)
            {
                // The toggle starts off, so the flag is written only if the player changes it.
                dontShowToggle.isOn = false;
                gameObject.SetActive(true);
                introDismissedButton.onClick.AddListener(onDismissClicked);
                dontShowToggle.onValueChanged.AddListener(onDontShowToggleChanged);
            }
            else
            {
                // Sets the flag for good, so this player never sees the intro.
                PlayerPrefs.SetInt(DONT_SHOW_PLAYER_PREFS_PROP, 1);
                gameObject.SetActive(false);
                if (Dismissed != null)
                {
                    Dismissed();
                }
            }
        }

        private void onDontShowToggleChanged(bool isOn)
        {
            // Writes the preference immediately on each toggle change, not when the panel is
            // dismissed.
            PlayerPrefs.SetInt(DONT_SHOW_PLAYER_PREFS_PROP, isOn ? 1 : 0);
        }

        private void onDismissClicked()
        {
            isHidden = false;
            gameObject.SetActive(false);
            introDismissedButton.onClick.RemoveAllListeners();
            dontShowToggle.onValueChanged.RemoveAllListeners();
            if (Dismissed != null)
            {
                Dismissed();
            }
        }
    }
}
