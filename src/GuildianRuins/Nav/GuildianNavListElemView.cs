/*
 * Shows one guildian as a clickable list row. SetData stores the model, writes its translated name
 * and shows the star points spent on it. A button click raises GuildianSelected with the row
 * itself, so a listener can read GuildianItemModel from it. Awake must run before SetData, because
 * it resolves the LocalizationController that SetData uses.
 */
using DIFramework;
using Localization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GuildianRuins.Nav
{
    public class GuildianNavListElemView : MonoBehaviour
    {
        public Inventory.Guildians.GuildianItemModel GuildianItemModel;

        [SerializeField] TextMeshProUGUI guildianNameText = default;
        [SerializeField] Button selectionButton = default;
        [SerializeField] GameObject numStarPointsContainer = default;
        [SerializeField] TextMeshProUGUI numStarPointsUsedText = default;

        public event Action<GuildianNavListElemView> GuildianSelected;

        LocalizationController localizationController;

        void Awake()
        {
            selectionButton.onClick.AddListener(onSelectionButtonClicked);
            localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController>();
        }

        void OnDestroy()
        {
            selectionButton.onClick.RemoveAllListeners();
            // Clears every event subscriber along with the button listeners.
            GuildianSelected = null;
        }

        void onSelectionButtonClicked()
        {
            if(GuildianSelected != null)
            {
                GuildianSelected(this);
            }
        }

        public void SetData(Inventory.Guildians.GuildianItemModel guildianItemModel)
        {
            GuildianItemModel = guildianItemModel;
            guildianNameText.text = localizationController.GetTranslationForToken(guildianItemModel.GetNameToken());
            updateNumStarPointsUsed();
        }

        void updateNumStarPointsUsed()
        {
            int numStarPointsUsed = GuildianItemModel.StarPointsModel.GetTotalNumStarPointsSpent();
            // When nothing has been spent the badge is hidden and its text is left as it was; any
            // other value, e.g. 3, shows the badge with "3".
            if(numStarPointsUsed == 0)
            {
                numStarPointsContainer.SetActive(false);
            }
            else
            {
                numStarPointsContainer.SetActive(true);
                numStarPointsUsedText.text = numStarPointsUsed.ToString();
            }
        }

        /// <summary>
        /// NavController uses this to lock the currently selected row so it can't be clicked again.
        /// </summary>
        public void SetInteractable(bool interactable)
        {
            selectionButton.interactable = interactable;
        }
    }
}
