/*
 * Runs the account-migration panel as a small set of layouts that the code switches between: ID
 * entry, confirmation, error and success. Enabling the object resets it to ID entry with an empty
 * field. Migrate moves on to confirmation, and confirm raises MigrationConfirmed with the typed
 * ID. The owner then calls ShowError or ShowSuccess with the result, and every cancel or close
 * button deactivates the whole panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Settings
{
    public class MigrationView : MonoBehaviour
    {
        public event Action<string> MigrationConfirmed;

        /// <summary>
        /// Compared with '&gt;', so an ID needs at least seven characters: six characters leave
        /// migrate disabled and seven enable it.
        /// </summary>
        private const int MIN_INPUT_LENGTH = 6;

        [SerializeField] private Button cancelIDButton;
        [SerializeField] private Button cancelConfirmationButton;
        [SerializeField] private Button closeErrorButton;
        [SerializeField] private Button migrateButton;
        [SerializeField] private Button confirmButton;
        [SerializeField] private RectTransform idLayout;
        [SerializeField] private RectTransform confirmationLayout;
        [SerializeField] private RectTransform errorLayout;
        [SerializeField] private RectTransform successLayout;
        [SerializeField] private InputField idInputField;
        [SerializeField] private RectTransform criticalError;

        private void Awake()
        {
            cancelIDButton.onClick.AddListener(Close);
            cancelConfirmationButton.onClick.AddListener(Close);
            closeErrorButton.onClick.AddListener(Close);
            migrateButton.onClick.AddListener(onMigrateClicked);
            confirmButton.onClick.AddListener(onConfirmed);
            idInputField.onValueChanged.AddListener(onIDValueChanged);
        }

        /// <summary>
        /// Runs on each activation, so reopening the panel always discards an earlier ID and any
        /// error or success screen.
        /// </summary>
        private void OnEnable()
        {
            confirmationLayout.gameObject.SetActive(false);
            errorLayout.gameObject.SetActive(false);
            successLayout.gameObject.SetActive(false);
            idLayout.gameObject.SetActive(true);
            idInputField.text = string.Empty;
        }

        private void onConfirmed()
        {
            if (MigrationConfirmed != null)
            {
                MigrationConfirmed(idInputField.text);
            }
        }

        private void onMigrateClicked()
        {
            confirmationLayout.gameObject.SetActive(true);
            idLayout.gameObject.SetActive(false);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// For a critical error the close button is hidden and the critical message shown, so the
        /// user cannot leave the error screen through this panel.
        /// </summary>
        public void ShowError(bool critical)
        {
            idLayout.gameObject.SetActive(false);
            confirmationLayout.gameObject.SetActive(false);
            errorLayout.gameObject.SetActive(true);
            criticalError.gameObject.SetActive(critical);
            closeErrorButton.gameObject.SetActive(!critical);
        }

        /// <summary>
        /// Only the ID and confirmation layouts are turned off here; errorLayout keeps whatever
        /// state it had.
        /// </summary>
        public void ShowSuccess()
        {
            idLayout.gameObject.SetActive(false);
            confirmationLayout.gameObject.SetActive(false);
            successLayout.gameObject.SetActive(true);
        }

        private void onIDValueChanged(string input)
        {
            migrateButton.interactable = input.Length > MIN_INPUT_LENGTH;
        }
    }
}
