/*
 * Counts down one store bundle on a HUD button and opens the store on that bundle when clicked,
 * without any last-minute flash. SetupShowcaseButton stores the bundle ID, subscribes to the
 * shared update tick and to inventory additions, and shows the button. onUpdate decrements the
 * player model's remaining seconds for the bundle once per real second and reformats the label;
 * Cleanup detaches both handlers and hides the button when the value is zero or the bundle is
 * bought.
 */
using System;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace UI.Hud
{
    [RequireComponent(typeof(Button))]
    public class HudTimerButton : MonoBehaviour
    {
        [SerializeField]
        private Button showPurchaseItemButton;
        [SerializeField]
        private TextMeshProUGUI timerText;
        private Player.PlayerModel playerModel;
        private UpdateDispatch.UpdateDispatcher updateDispatcher;
        private string showcaseItemID;
        private float timeElapsed;

        public void SetupShowcaseButton(string showcaseItemID)
        {
            this.showcaseItemID = showcaseItemID;
            this.showPurchaseItemButton.onClick.AddListener(onButtonClicked);
            playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<Player.PlayerModel>();
            playerModel.InventoryModel.ItemAdded += onPlayerInventoryItemAdded;
            // The label is filled at once so it shows the current time before the first full
            // second passes.
            updateTimeText();

            updateDispatcher = DIFramework.AppContext.Container.GetRegisteredInstance<UpdateDispatch.UpdateDispatcher>();
            updateDispatcher.Updated += onUpdate;

            gameObject.SetActive(true);
        }

        private void onUpdate()
        {
            // With no entry for this ID the tick does nothing, so the button stays shown with its
            // last text.
            if (!playerModel.KeyToBundleTimeRemaining.ContainsKey(showcaseItemID))
            {
                return;
            }
            int timeRemaining = playerModel.KeyToBundleTimeRemaining[showcaseItemID];
            if (timeRemaining == 0)
            {
                Cleanup();
                return;
            }

            // Unscaled delta time keeps real time when Time.timeScale changes; the reset to zero
            // drops any overshoot past one second.
            timeElapsed += Time.unscaledDeltaTime;
            if (timeElapsed < 1f)
            {
                return;
            }

            timeElapsed = 0f;
            playerModel.KeyToBundleTimeRemaining[showcaseItemID]--;

            updateTimeText();
        }

        private void updateTimeText()
        {
            TimeSpan timeSpanRemaining = TimeSpan.FromSeconds(playerModel.KeyToBundleTimeRemaining[showcaseItemID]);

            string timeText = string.Empty;

            // The day part appears only for a day or more, e.g. 86400 + 3661 seconds reads "1 day,
            // 01:01:01".
            if (timeSpanRemaining.Days > 1)
            {
                timeText = timeSpanRemaining.Days.ToString("0") + " days, ";
            }
            else if (timeSpanRemaining.Days == 1)
            {
                timeText = timeSpanRemaining.Days.ToString("0") + " day, ";
            }

            timeText += timeSpanRemaining.Hours.ToString("00") + ":" + timeSpanRemaining.Minutes.ToString("00") + ":" + timeSpanRemaining.Seconds.ToString("00");
            timerText.text = timeText;
        }

        private void onButtonClicked()
        {
            new UI.Commands.ShowStoreUICMD(false, false, showcaseItemID).Execute();
        }

        private void onPlayerInventoryItemAdded(Inventory.ItemModel itemModel)
        {
            // Buying the bundle ends the offer, so an item with the same ID entering the inventory
            // hides the button.
            if(itemModel.ID == showcaseItemID)
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Hiding is the end state; a later SetupShowcaseButton call shows the button and
        /// subscribes again.
        /// </summary>
        private void Cleanup()
        {
            updateDispatcher.Updated -= onUpdate;
            playerModel.InventoryModel.ItemAdded -= onPlayerInventoryItemAdded;
            gameObject.SetActive(false);
        }
    }
}
