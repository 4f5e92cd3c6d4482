/*
 * Counts down one showcased store bundle on a HUD button, opens the store on that bundle when
 * clicked, and flashes in the last minute. SetupShowcaseButton must run first: it stores the ID,
 * fetches the player model and update dispatcher from the app container, and subscribes to the
 * update tick and inventory additions. The remaining seconds live in the player model's
 * KeyToBundleTimeRemaining dictionary, which onUpdate decrements once per real second. Cleanup
 * hides the button and detaches it when the count reaches zero or the bundle is bought.
 */
using System;

using DG.Tweening;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace UI.Hud
{
    [RequireComponent(typeof(Button))]
    public class HudShowcaseButton : MonoBehaviour
    {
        [SerializeField]
        private Button showPurchaseItemButton;
        [SerializeField]
        private TextMeshProUGUI timerText;
        private Player.PlayerModel playerModel;
        private UpdateDispatch.UpdateDispatcher updateDispatcher;
        private string showcaseItemID;
        /// <summary>
        /// Real seconds gathered since the last decrement; it is reset to zero once it reaches one
        /// second, so any overshoot is dropped.
        /// </summary>
        private float timeElapsed;

        private DG.Tweening.Sequence textWarningSequence;
        private DG.Tweening.Sequence buttonWarningSequence;

        /// <summary>
        /// One fade out plus one fade back takes 2 × 0.5 = 1 second, so each flash loop lasts a
        /// second and 61 loops span the final minute.
        /// </summary>
        private const float WARNING_FADE_TIME = 0.5f;
        private const float WARNING_FADE_ALPHA = 0.5f;
        private const int WARNING_TIME_REMAINING = 60;

        public void SetupShowcaseButton(string showcaseItemID)
        {
            this.showcaseItemID = showcaseItemID;
            this.showPurchaseItemButton.onClick.AddListener(onButtonClicked);
            playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<Player.PlayerModel>();
            playerModel.InventoryModel.ItemAdded += onPlayerInventoryItemAdded;
            updateTimeText();

            updateDispatcher = DIFramework.AppContext.Container.GetRegisteredInstance<UpdateDispatch.UpdateDispatcher>();
            updateDispatcher.Updated += onUpdate;

            gameObject.SetActive(true);

            // Covers a button set up with a minute or less already left, since updateTimeText
            // starts the flash only when the value is exactly 60.
            if (TimeSpan.FromSeconds(playerModel.KeyToBundleTimeRemaining[showcaseItemID]).TotalSeconds <= WARNING_TIME_REMAINING)
            {
                FlashText();
            }
        }

        private void onUpdate()
        {
            if (!playerModel.KeyToBundleTimeRemaining.ContainsKey(showcaseItemID))
            {
                return;
            }
            int timeRemaining = playerModel.KeyToBundleTimeRemaining[showcaseItemID];
            // A zero value ends the offer, so the tick after the last decrement hides the button.
            if (timeRemaining == 0)
            {
                Cleanup();
                return;
            }

            // Unscaled time keeps the countdown running while Time.timeScale is lowered or zero.
            timeElapsed += Time.unscaledDeltaTime;
            if (timeElapsed < 1f)
            {
                return;
            }

            timeElapsed = 0f;
            // The decrement is written to the player model, so the model holds the countdown
            // rather than this button.
            playerModel.KeyToBundleTimeRemaining[showcaseItemID]--;

            updateTimeText();
        }

        private void updateTimeText()
        {
            TimeSpan timeSpanRemaining = TimeSpan.FromSeconds(playerModel.KeyToBundleTimeRemaining[showcaseItemID]);

            string timeText = string.Empty;

            // Example: 90061 seconds reads "1 day, 01:01:01" and 200000 reads "2 days, 07:33:20";
            // under a day only HH:MM:SS is shown.
            if(timeSpanRemaining.Days > 1)
            {
                timeText = timeSpanRemaining.Days.ToString("0") + " days, ";
            }
            else if(timeSpanRemaining.Days == 1)
            {
                timeText = timeSpanRemaining.Days.ToString("0") + " day, ";
            }

            if (timeSpanRemaining.TotalSeconds == WARNING_TIME_REMAINING)
            {
                FlashText();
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
            if(itemModel.ID == showcaseItemID)
            {
                Cleanup();
            }
        }

        private void FlashText()
        {
            textWarningSequence = DOTween.Sequence().Append(timerText.DOColor(new Color(1f, 1f, 1f, WARNING_FADE_ALPHA), WARNING_FADE_TIME)).Append(timerText.DOColor(Color.white, WARNING_FADE_TIME)).SetLoops(WARNING_TIME_REMAINING + 1);
            buttonWarningSequence = DOTween.Sequence().Append(showPurchaseItemButton.image.DOColor(new Color(1f, 1f, 1f, WARNING_FADE_ALPHA), WARNING_FADE_TIME)).Append(showPurchaseItemButton.image.DOColor(Color.white, WARNING_FADE_TIME)).SetLoops(WARNING_TIME_REMAINING + 1);
        }

        private void Cleanup()
        {
            updateDispatcher.Updated -= onUpdate;
            playerModel.InventoryModel.ItemAdded -= onPlayerInventoryItemAdded;
            // Kill(true) completes the tweens first, so the text and image end at the white end
            // colour.
            textWarningSequence.Kill(true);
            buttonWarningSequence.Kill(true);
            gameObject.SetActive(false);
        }
    }
}
