/*
 * Holds the inspector references for the quit-confirmation dialog and its saving-progress text; it
 * has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using Localization;

namespace UI.Settings
{
    public class SettingUIConfirmQuitGameView : MonoBehaviour
    {
        public Button confirmButton;
        public Button rejectButton;
        public GameObject confirmContainer;

        public GameObject savingTextContainer;
        public TMProLocalizedText localizedSavingText;
    }
}
