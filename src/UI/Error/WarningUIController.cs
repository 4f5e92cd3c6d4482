/*
 * Shows a warning message on a view and offers a save button only if a save controller was
 * registered when this was built. Displaying a warning stops auto-saving. Clicking save starts a
 * save and swaps the button for a done marker once the save completes.
 */
using DIFramework;
using Localization;
using SaveGame;
using System;
using TMPro;
using UI;
using UnityEngine;

namespace UI.Error
{
    public class WarningUIController
    {
        private WarningUIView warningUIView;

        private SaveGameController saveGameController;

        public WarningUIController(WarningUIView warningUIView)
        {
            this.warningUIView = warningUIView;

            // The save controller is optional; leaving it null makes DisplayWarningMessage always
            // hide the save button.
            if (AppContext.Container.HasRegisteredInstance<SaveGameController>())
            {
                saveGameController = AppContext.Container.GetRegisteredInstance<SaveGameController>();
            }

            this.warningUIView.saveGameButton.onClick.AddListener(OnSaveGameClicked);
        }

        public void DisplayWarningMessage(string message, bool showSaveButton)
        {
            warningUIView.warningMessage.text = message;

            if (saveGameController != null)
            {
                // only show the save button if there is a valid save controller with which to save.
                warningUIView.saveGameButton.gameObject.SetActive(showSaveButton);
                // save automatically stops after a warning is displayed.
                saveGameController.StopAutoSaving();
            }
            else
            {
                warningUIView.saveGameButton.gameObject.SetActive(false);
            }
        }

        public void OnSaveGameClicked()
        {
            // The completion handler is attached before SaveGame so that a completion raised
            // during that call still reaches it.
            saveGameController.onSaveCompleted += OnSaveCompleted;
            // Disabling the button stops a second click from starting another save while the spin
            // plays.
            warningUIView.saveGameButton.interactable = false;
            warningUIView.SpinSaveGameButton();
            saveGameController.SaveGame();
        }

        private void OnSaveCompleted()
        {
            // change warning message to save game successful
            warningUIView.saveGameDone.gameObject.SetActive(true);
            // hide the save button
            warningUIView.saveGameButton.gameObject.SetActive(false);
        }
    }
}
