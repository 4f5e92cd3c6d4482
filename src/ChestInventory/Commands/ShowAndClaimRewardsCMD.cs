/*
 * Reveals a chest's rewards page by page and adds each card reward to the player's inventory.
 * Execute requests one currency view for each positive currency amount and one card view for each
 * buff card or guildian item, counting the requests in numMeshesToSpawn. Each spawn callback wraps
 * its view in a hidden RewardView and counts it in numMeshesSpawned; when the two counts match,
 * the views are split into pages of eight and the first page is shown. On each page the player
 * reveals rewards one by one, or all at once with the dismiss button, and after a delay the same
 * button opens the next page or, on the last page, ends the sequence and calls onCompleteHandler.
 * The dismiss button's listeners are replaced at every stage, so what a click does depends on the
 * current step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Inventory;
using Inventory.BuffCards;
using Inventory.BuffCards.Commands;
using Inventory.Guildians;
using Sounds;
using UI.Hud;
using UnityEngine;

namespace ChestInventory.Commands
{
    public class ShowAndClaimRewardsCMD
    {
        /// <summary>
        /// Measured from when dismissing is enabled on the last page, not from the reveal.
        /// </summary>
        private const float CONTINUE_TEXT_DELAY_SEC = 2f;
        /// <summary>
        /// Wait after a page is fully revealed before the button can open the next page.
        /// </summary>
        private const float NEXT_PAGE_SETUP_DELAY = 1.6f;
        /// <summary>
        /// Wait after the last page is revealed before the button can end the sequence.
        /// </summary>
        private const float DISMISS_DELAY_SEC = 1.2f;
        /// <summary>
        /// Page size; for example, 19 rewards give pages of 8, 8 and 3.
        /// </summary>
        private const int NUM_REWARDS_PER_PAGE = 8;

        /// <summary>
        /// Invoked from onDismissClicked after the last page has been dismissed.
        /// </summary>
        private event Action onCompleteHandler;

        /// <summary>
        /// Only BuffCardItemModel and GuildianItemModel entries get views; Execute skips other item
        /// types.
        /// </summary>
        private List<ItemModel> chestRewardItemModels;

        /// <summary>
        /// Filled in the order the spawn callbacks arrive; page k covers indexes k*8 to k*8+7.
        /// Entries of a finished page are set to null rather than removed, so later page indexes
        /// stay valid.
        /// </summary>
        private List<RewardView> allRewardViews = new List<RewardView>();
        private int gemsCurrency;
        private double xpBoostAmount;
        private double goldCurrencyAmount;
        private int starPointsCurrencyAmount;

        private ChestInventorySceneView chestInventorySceneView;
        private CoRoutine.CoRoutineRunner coRoutineRunner;
        private InventoryModel playerInventoryModel;

        /// <summary>
        /// Compared with numTotalRewardsForCurPage to detect when every reward on the page has been
        /// selected.
        /// </summary>
        private int numRewardsRevealedForCurPage;
        private int numTotalRewardsForCurPage;
        /// <summary>
        /// Set once all views exist, as the ceiling of the view count divided by
        /// NUM_REWARDS_PER_PAGE.
        /// </summary>
        private int pageCount;
        private int curPageZeroBasedIndex;
        private bool completed;

        /// <summary>
        /// numMeshesToSpawn counts the spawns requested in Execute, and numMeshesSpawned counts the
        /// callbacks received; page setup starts only when the two are equal.
        /// </summary>
        private int numMeshesToSpawn;
        private int numMeshesSpawned;

        public ShowAndClaimRewardsCMD(List<ItemModel> chestRewardItemModels, int gemsCurrency,
            double xpBoostAmount, double goldCurrency, int starPointsCurrency, ChestInventorySceneView chestInventorySceneView,
            Action onCompleteHandler)
        {
            this.chestRewardItemModels = chestRewardItemModels;
            this.gemsCurrency = gemsCurrency;
            this.xpBoostAmount = xpBoostAmount;
            this.goldCurrencyAmount = goldCurrency;
            this.starPointsCurrencyAmount = starPointsCurrency;

            this.chestInventorySceneView = chestInventorySceneView;
            this.onCompleteHandler = onCompleteHandler;

            coRoutineRunner = DIFramework.AppContext.Instance.DependencyContainer.GetRegisteredInstance<CoRoutine.CoRoutineRunner>();
            playerInventoryModel = DIFramework.AppContext.Instance.DependencyContainer.GetRegisteredInstance<Player.PlayerModel>().InventoryModel;
        }

        public void Execute()
        {
            // Clears old handlers so a click during spawning triggers nothing.
            chestInventorySceneView.RewardsGridView.DismissButton.onClick.RemoveAllListeners();

            // The code string passed here is what onCurrencyMeshSpawned uses to look the amount
            // back up.
            if (gemsCurrency > 0)
            {
                numMeshesToSpawn++;
                new Currency.Commands.SpawnCurrencyViewCMD("GM", "ChestInventory", onCurrencyMeshSpawned).Execute();
            }
            if (xpBoostAmount > 0)
            {
                numMeshesToSpawn++;
                new Currency.Commands.SpawnCurrencyViewCMD("XP", "ChestInventory", onCurrencyMeshSpawned).Execute();
            }

            if (goldCurrencyAmount > 0)
            {
                numMeshesToSpawn++;
                new Currency.Commands.SpawnCurrencyViewCMD("GC", "ChestInventory", onCurrencyMeshSpawned).Execute();
            }

            if (starPointsCurrencyAmount > 0)
            {
                numMeshesToSpawn++;
                new Currency.Commands.SpawnCurrencyViewCMD("SP", "ChestInventory", onCurrencyMeshSpawned).Execute();
            }

            for (int i = 0; i < chestRewardItemModels.Count; i++)
            {
                ItemModel rewardItemModel = chestRewardItemModels[i];
                if (rewardItemModel is BuffCardItemModel)
                {
                    numMeshesToSpawn++;

                    // If the player already owns this card, the view shows a clone of the owned
                    // card with StackedCount set to 1, so it reflects the owned card's state
                    // instead of the chest's model.
                    ItemModel existingItem = playerInventoryModel.GetItemByID(rewardItemModel.ID);
                    if (existingItem != null)
                    {
                        rewardItemModel = existingItem.Clone();
                        rewardItemModel.StackedCount = 1;
                    }
                    new SpawnBuffCardViewCMD(rewardItemModel as BuffCardItemModel, "ChestInventory", 0f, null, onCompleteHandler: onCardSpawned).Execute();
                }
                else if (rewardItemModel is GuildianItemModel)
                {
                    numMeshesToSpawn++;

                    // Unlike buff cards, an owned guildian is passed as is, without cloning.
                    GuildianItemModel existingItem = playerInventoryModel.GetItemByID(chestRewardItemModels[i].ID) as GuildianItemModel;
                    GuildianItemModel itemModel = (existingItem == null) ? chestRewardItemModels[i] as GuildianItemModel : existingItem;

                    new Inventory.Guildians.Commands.SpawnGuildianCardViewCMD(itemModel, "ChestInventory", 0f, null, onCompleteHandler: onCardSpawned).Execute();
                }
            }
        }

        private void onCurrencyMeshSpawned(Currency.CurrencyView currencyView, string currencyCode)
        {
            // Maps the currency code back to its stored amount; for example, "GC" with 1500 gold
            // gives the suffixed form of 1500, a space, and the gold glyph.
            string rewardNumberString = null;
            double rewardAmount = 0;

            Currency.CurrencyData currencyData = Currency.CurrencyConstants.GetCurrencyDataByCode(currencyCode);
            string currencyGlyph = currencyData.GetFormattedGlyph();
            switch (currencyCode)
            {
                case "GM":
                    rewardAmount = gemsCurrency;
                    break;
                case "XP":
                    rewardAmount = xpBoostAmount;
                    break;
                case "GC":
                    rewardAmount = goldCurrencyAmount;
                    break;
                case "SP":
                    rewardAmount = starPointsCurrencyAmount;
                    break;
            }
            rewardNumberString = Utils.NumberUtils.GetSuffixedStringFromNumber(rewardAmount) + " " + currencyGlyph;

            RewardView rewardView = chestInventorySceneView.RewardsGridView.AddRewardView(currencyView.gameObject, rewardNumberString, null);
            // Stays hidden until its page is set up in setupNextRewardsPage.
            rewardView.gameObject.SetActive(false);

            allRewardViews.Add(rewardView);

            numMeshesSpawned++;

            checkAllMeshesSpawned();
        }

        private void onCardSpawned(Inventory.BuffCards.ItemCardView itemCardView, ItemModel itemModel)
        {
            itemCardView.SetRimEffectEnabled(true);
            itemCardView.PlayRevealAnimOnEnable = true;

            // Both checks run before AddSingleItem, so they reflect ownership before this reward
            // is added.
            bool isDuplicateCard = itemModel is BuffCardItemModel && playerInventoryModel.GetItemByID(itemModel.ID) != null;
            bool isNewGuildian = itemModel is GuildianItemModel && playerInventoryModel.GetItemByID(itemModel.ID) == null;

            // The inventory receives a clone that keeps the source InstanceID, not the model bound
            // to the card view.
            ItemModel modelToAddToInventory = itemModel.Clone();
            modelToAddToInventory.InstanceID = itemModel.InstanceID;
            playerInventoryModel.AddSingleItem(modelToAddToInventory);

            string collectionStatusText = null;
            bool readyToLevelUp = false;
            if (isDuplicateCard)
            {
                // Read after the add, so the count includes this reward. readyToLevelUp is true
                // only when the normalized progress equals exactly 1.
                BuffCardItemModel existingCardItemModel = playerInventoryModel.GetItemByID(itemModel.ID) as BuffCardItemModel;
                BuffCardLevelProgressData progressData = existingCardItemModel.GetLevelProgressData();
                collectionStatusText = existingCardItemModel.GetNumUnconsumedCards() + "/" + progressData.DeltaCardsForNextLevel;
                readyToLevelUp = (progressData.NormalizedProgress == 1f);
            }
            RewardView rewardView = chestInventorySceneView.RewardsGridView.AddRewardView(itemCardView.gameObject, null, collectionStatusText, readyToLevelUp, isNewGuildian);
            rewardView.gameObject.SetActive(false);

            allRewardViews.Add(rewardView);

            numMeshesSpawned++;

            checkAllMeshesSpawned();
        }

        private void checkAllMeshesSpawned()
        {
            if (numMeshesToSpawn == numMeshesSpawned)
            {
                // For example, 9 views give Ceil(9/8) = 2 pages. Starting the index at -1 makes
                // setupNextRewardsPage skip the destroy step and move to page 0.
                pageCount = (int)Mathf.Ceil((float)numMeshesToSpawn / NUM_REWARDS_PER_PAGE);
                curPageZeroBasedIndex = -1;
                setupNextRewardsPage();

                // First sibling draws behind the reward views while they are being revealed;
                // enableDismissingAfterDelay later moves the button to last.
                chestInventorySceneView.RewardsGridView.DismissButton.transform.SetAsFirstSibling();
            }
        }

        private void setupNextRewardsPage()
        {
            // Destroys the views of the page being left; endIndex is clamped to the list size for
            // a short last page.
            if (curPageZeroBasedIndex >= 0)
            {
                int startIndex = curPageZeroBasedIndex * NUM_REWARDS_PER_PAGE;
                int endIndex = (startIndex + NUM_REWARDS_PER_PAGE >= allRewardViews.Count) ? allRewardViews.Count : (startIndex + NUM_REWARDS_PER_PAGE);
                for (int i = startIndex; i < endIndex; i++)
                {
                    GameObject.Destroy(allRewardViews[i].gameObject);
                    allRewardViews[i] = null;
                }
            }

            curPageZeroBasedIndex++;
            // Stops once the index has passed the last page, so nothing is shown.
            if (curPageZeroBasedIndex == pageCount)
            {
                return;
            }
            chestInventorySceneView.RewardsGridView.LocalizedMoreText.gameObject.SetActive(false);
            chestInventorySceneView.RewardsGridView.DismissButton.onClick.RemoveAllListeners();
            // Until the page is fully revealed, the button reveals all of its remaining rewards at
            // once.
            chestInventorySceneView.RewardsGridView.DismissButton.onClick.AddListener(forceRevealRewardsPage);

            int curStartIndex = curPageZeroBasedIndex * NUM_REWARDS_PER_PAGE;
            // For example, with 19 views, page 2 starts at 16; 16+8 is not below 19, so the page
            // holds 3 rewards.
            numTotalRewardsForCurPage = (curStartIndex + NUM_REWARDS_PER_PAGE < allRewardViews.Count) ? NUM_REWARDS_PER_PAGE : (allRewardViews.Count - curStartIndex);
            numRewardsRevealedForCurPage = 0;
            for (int i = curStartIndex; i < curStartIndex + numTotalRewardsForCurPage; i++)
            {
                allRewardViews[i].gameObject.SetActive(true);
                // Subscribed per page; the handlers unsubscribe on reveal, so each view counts
                // toward the page only once.
                allRewardViews[i].Selected += onRewardSelected;
            }
        }

        private void onRewardSelected(RewardView rewardView)
        {
            // Unsubscribing first stops a second selection of the same view from counting again.
            rewardView.Selected -= onRewardSelected;
            rewardView.RevealReward();
            SoundController.PlaySoundClip("Reward Revealed");
            numRewardsRevealedForCurPage++;

            if (numRewardsRevealedForCurPage == numTotalRewardsForCurPage)
            {
                onPageRewardsRevealed();
            }
        }

        private void forceRevealRewardsPage()
        {
            // Reveals only the views not already revealing, so views the player already selected
            // are not revealed twice.
            int curStartIndex = curPageZeroBasedIndex * NUM_REWARDS_PER_PAGE;
            int curEndIndex = curStartIndex + numTotalRewardsForCurPage;
            for (int i = curStartIndex; i < curEndIndex; i++)
            {
                allRewardViews[i].Selected -= onRewardSelected;
                if (!allRewardViews[i].IsRevealing)
                {
                    allRewardViews[i].RevealReward();
                }
            }

            onPageRewardsRevealed();
        }

        private void onPageRewardsRevealed()
        {
            // Removing listeners here makes clicks during the following delay do nothing.
            chestInventorySceneView.RewardsGridView.DismissButton.onClick.RemoveAllListeners();
            if (curPageZeroBasedIndex == pageCount - 1)
            {
                chestInventorySceneView.RewardsGridView.LocalizedMoreText.gameObject.SetActive(false);
                coRoutineRunner.StartCoroutine(enableDismissingAfterDelay());
            }
            else
            {
                coRoutineRunner.StartCoroutine(enableNextPageClickAfterDelay());
            }
        }

        private IEnumerator enableNextPageClickAfterDelay()
        {
            yield return new WaitForSeconds(NEXT_PAGE_SETUP_DELAY);

            chestInventorySceneView.RewardsGridView.LocalizedMoreText.gameObject.SetActive(true);
            // Remaining count is the total minus the end of the current page; for example, 19
            // views after page 0 leave 19 - (0 + 8) = 11.
            chestInventorySceneView.RewardsGridView.LocalizedMoreText.UpdateSingleReplacement((allRewardViews.Count - (curPageZeroBasedIndex * NUM_REWARDS_PER_PAGE + numTotalRewardsForCurPage)).ToString());
            chestInventorySceneView.RewardsGridView.DismissButton.onClick.AddListener(setupNextRewardsPage);
        }

        private IEnumerator enableDismissingAfterDelay()
        {
            yield return new WaitForSeconds(DISMISS_DELAY_SEC);

            chestInventorySceneView.RewardsGridView.DismissButton.onClick.RemoveAllListeners();
            // Last sibling draws on top of the views, so the button now receives the final click.
            chestInventorySceneView.RewardsGridView.DismissButton.transform.SetAsLastSibling();
            chestInventorySceneView.RewardsGridView.DismissButton.onClick.AddListener(onDismissClicked);

            coRoutineRunner.StartCoroutine(showContinueTextAfterDelay());
        }

        private IEnumerator showContinueTextAfterDelay()
        {
            yield return new WaitForSeconds(CONTINUE_TEXT_DELAY_SEC);
            // completed is set by onDismissClicked, so the text stays hidden if the player
            // dismissed before the delay ended.
            if (!completed)
            {
                chestInventorySceneView.RewardsGridView.ContinueText.gameObject.SetActive(true);
            }
        }

        private void onDismissClicked()
        {
            completed = true;
            chestInventorySceneView.RewardsGridView.ContinueText.gameObject.SetActive(false);
            // Clears the grid and the local list together, so no destroyed view stays referenced.
            chestInventorySceneView.RewardsGridView.Clear();
            allRewardViews.Clear();
            chestInventorySceneView.RewardsGridView.DismissButton.onClick.RemoveAllListeners();
            onCompleteHandler();
        }
    }
}
