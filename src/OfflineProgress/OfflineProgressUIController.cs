/*
 * Runs the offline-progress popup. It takes the seconds since the last save, simulates up to 1200
 * of them as turns through OfflineProgressController, and streams gold, experience and level gains
 * into the view as turns complete. Seconds beyond those, counted up to 604800, are extrapolated
 * from the simulated per-turn averages. They are applied to the player models and to boss quest
 * recharge, then counted into the view over one second from the dispatcher's update loop. The
 * close button is made visible in complete(), made clickable by ActivateCloseButton, and its click
 * destroys the view and calls the completion callback.
 */
using DIFramework;
using Player;
using System;
using UnityEngine;
using Utils;
using World;
using World.Zones;
using World.Zones.Quests;
using Currency;
using UI.OfflineProgress;
using UpdateDispatch;

namespace OfflineProgress
{
    public class OfflineProgressUIController
    {
        //number of turns to run before updating the view for the progress bar
        private const float NUM_TURNS_PER_FRAME_RATIO = 0.01f;

        //constants for the maximum number of OfflineProgress turns to process.
        private const int MAX_OFFLINE_TURNS_TO_PROCESS = 1200;
        /// <summary>
        /// Caps the seconds reported as away; any seconds past the 1200 simulated ones, up to this
        /// cap, are extrapolated.
        /// </summary>
        private const int MAX_OFFLINE_TURNS_TOTAL = 604800;

        /// <summary>
        /// Minimum seconds between view refreshes, both during simulation and during the closing
        /// animation.
        /// </summary>
        private const float TEXT_UPDATE_FREQUENCY_SEC = 0.033f;

        private const float BAR_COMPLETION_TIME_SEC = 1;

        private OfflineProgressUIView offlineProgressUIView;
        private UpdateDispatcher updateDispatcher;
        private PlayerModel playerModel;
        private WorldModel worldModel;
        private OfflineProgressController offlineProgressController;
        private Action onCompleteHandler;

        /// <summary>
        /// Player values taken before any offline turn and used as the baseline for every earned
        /// figure. Experience is stored cumulatively (level start plus progress), so gains that
        /// cross levels still subtract correctly.
        /// </summary>
        private double startingGold;
        private int startingLevel;
        private double startingExperience;

        /// <summary>
        /// numberOfTurnsToProcess is the simulated count (at most 1200). totalTurnsAway is the
        /// count shown to the player (at most 604800). totalTurnsRemaining is the part of
        /// totalTurnsAway not yet simulated.
        /// </summary>
        private int numberOfTurnsToProcess;
        private int totalTurnsRemaining;
        private int totalTurnsAway;

        private float textUpdateTimer;
        private float barCompletionTimeElapsed;

        private double additionalOfflineGoldEarned;
        private double additionalOfflineExp;

        private bool finishingOfflineBarProgress;

        /// <summary>
        /// startingFill and remainingBarFill split the bar at the point where simulation stopped.
        /// initialLevelsEarned counts levels from simulation alone, and totalLevels also includes
        /// levels from extrapolated experience.
        /// </summary>
        private float remainingBarFill;
        private float startingFill;
        private int initialLevelsEarned;
        private int totalLevels;

        private OfflineRewardListElemView goldOfflineRewardView;
        private OfflineRewardListElemView xpOfflineRewardView;

        /// <summary>
        /// The baselines are read before DetermineOfflineProgressTime starts the simulation, and
        /// the reward rows are created before SetStartingViewInformation writes to them.
        /// </summary>
        public OfflineProgressUIController(OfflineProgressUIView offlineProgressUIView, DateTime serverDateTime, Action onCompleteHandler)
        {
            this.offlineProgressUIView = offlineProgressUIView;
            this.onCompleteHandler = onCompleteHandler;

            updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
            // This stays true until complete().
            worldModel.IsApplyingOfflineProgress = true;

            startingLevel = playerModel.PlayerLevelModel.Level;
            startingExperience = playerModel.PlayerLevelModel.ExperienceToCurrentLevelStart + playerModel.PlayerLevelModel.ExperienceAmount;
            startingGold = playerModel.InventoryModel.GoldCurrencyAmount;

            this.offlineProgressUIView.CloseViewButton.onClick.AddListener(onCloseClicked);
            // complete() only makes the button visible; it stays unclickable until
            // ActivateCloseButton is called.
            this.offlineProgressUIView.CloseViewButton.interactable = false;
            setupOfflineRewardViews();
            DetermineOfflineProgressTime(serverDateTime);

            updateDispatcher.Updated += OnUpdate;
        }

        private void setupOfflineRewardViews()
        {
            goldOfflineRewardView = offlineProgressUIView.OfflineRewardsListView.AddListEntry(CurrencyConstants.GetCurrencyDataByCode("GC"), false); //this will be the default/template element so use SetActive instead for sorting
            // true makes the XP row label its total as levels, which matches the level counts
            // later passed to SetNewTotal.
            xpOfflineRewardView = offlineProgressUIView.OfflineRewardsListView.AddListEntry(CurrencyConstants.GetCurrencyDataByCode("XP"), true);
        }

        public void ActivateCloseButton()
        {
            offlineProgressUIView.CloseViewButton.interactable = true;
        }

        private void DetermineOfflineProgressTime(DateTime serverDateTime)
        {
            //get the time since the last save
            DateTime unixEpochDT = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Converts the server time to Unix seconds so it can be compared with the save's
            // Timestamp.
            int epoch = (int)(serverDateTime - unixEpochDT).TotalSeconds;

            int exactSecondsAway = epoch - playerModel.LastSaveGameData.Timestamp;

            // A save from the future means there is nothing to simulate; it is treated as zero
            // seconds away.
            if (exactSecondsAway < 0)
            {
                Debug.LogWarning("Invalid SaveGameData Timestamp. Ignoring offline progress.");
                exactSecondsAway = 0;
            }

            // Example: 5000 seconds away gives 1200 simulated turns and 5000 turns away; 300
            // seconds gives 300 of each.
            numberOfTurnsToProcess = exactSecondsAway <= MAX_OFFLINE_TURNS_TO_PROCESS ? exactSecondsAway : MAX_OFFLINE_TURNS_TO_PROCESS;
            totalTurnsAway = exactSecondsAway <= MAX_OFFLINE_TURNS_TOTAL ? exactSecondsAway : MAX_OFFLINE_TURNS_TOTAL;

            // Spreads simulation over about 100 frames. 1200 turns run 12 per frame, while any
            // count under 100 truncates to 0 and is raised to 1 below.
            int turnsPerFrameToUseForProcessing = (int)(numberOfTurnsToProcess * NUM_TURNS_PER_FRAME_RATIO);

            if (turnsPerFrameToUseForProcessing == 0)
            {
                turnsPerFrameToUseForProcessing = 1;
            }

            offlineProgressController = new OfflineProgressController();
            offlineProgressController.OfflineProgressTurnCompleted += onTurnCompleted;
            offlineProgressController.OfflineProgressCompleted += onOfflineProgressCompleted;
            offlineProgressController.TurnsPerFrame = turnsPerFrameToUseForProcessing;
            offlineProgressController.Calculate(numberOfTurnsToProcess);

            // Shows the uncapped seconds away, while simulation and extrapolation use the capped
            // counts.
            SetStartingViewInformation(exactSecondsAway);

            if (numberOfTurnsToProcess == 0)
            {
                complete();
            }
        }

        public void SetStartingViewInformation(int secondsAway)
        {
            offlineProgressUIView.AwayTimeText.UpdateSingleReplacement(NumberUtils.GetSuffixedStringTime(secondsAway));
            offlineProgressUIView.ProgressFillImage.fillAmount = 0;

            goldOfflineRewardView.SetEarned(0);
            goldOfflineRewardView.SetNewTotal(startingGold);
            xpOfflineRewardView.SetEarned(0);
            xpOfflineRewardView.SetNewTotal(0);
        }

        /// <summary>
        /// The button is locked against a second click and OnUpdate is unhooked before the view is
        /// destroyed; the callback comes last.
        /// </summary>
        private void onCloseClicked()
        {
            //block further user interaction
            offlineProgressUIView.CloseViewButton.interactable = false;

            //remove update handler
            updateDispatcher.Updated -= OnUpdate;

            UnityEngine.GameObject.Destroy(offlineProgressUIView.gameObject);

            //call complete callback
            onCompleteHandler();
        }

        private void OnUpdate()
        {
            if (finishingOfflineBarProgress)
            {
                updateBarAnimation();
            }
        }

        private void onTurnCompleted(float normalizedProgress, int turnsRemainingToProcess)
        {
            // Example: 5000 away and 1200 simulated. When the callback reports 1000 left, 5000 -
            // (1200 - 1000) = 4800 remain; at the end, 3800 remain for extrapolation.
            totalTurnsRemaining = totalTurnsAway - (numberOfTurnsToProcess - turnsRemainingToProcess); //account for max turns

            textUpdateTimer += Time.deltaTime;

            if (textUpdateTimer >= TEXT_UPDATE_FREQUENCY_SEC)
            {
                textUpdateTimer = 0;
                updateView();
            }
        }

        private void updateView()
        {
            //update the gold and exp
            float normalizedProgress = 1 - ((float)totalTurnsRemaining / (float)totalTurnsAway);
            offlineProgressUIView.ProgressFillImage.fillAmount = normalizedProgress;

            // Reads live model values, so the rows show whatever the simulation has already
            // applied to the player.
            goldOfflineRewardView.SetEarned(playerModel.InventoryModel.GoldCurrencyAmount - startingGold);
            goldOfflineRewardView.SetNewTotal(playerModel.InventoryModel.GoldCurrencyAmount);

            double earnedExp = playerModel.PlayerLevelModel.ExperienceToCurrentLevelStart + playerModel.PlayerLevelModel.ExperienceAmount - startingExperience;
            xpOfflineRewardView.SetEarned(earnedExp);

            initialLevelsEarned = playerModel.PlayerLevelModel.Level - startingLevel;
            xpOfflineRewardView.SetNewTotal(initialLevelsEarned);
        }

        private void onOfflineProgressCompleted()
        {
            offlineProgressController.OfflineProgressTurnCompleted -= onTurnCompleted;
            offlineProgressController.OfflineProgressCompleted -= onOfflineProgressCompleted;

            // Positive only when more seconds passed than were simulated; the simulated count is
            // then the 1200 cap that the averages divide by.
            if (totalTurnsRemaining > 0)
            {
                //process the extra turns

                //add the experience
                double avgExpPerTurn = (playerModel.PlayerLevelModel.ExperienceToCurrentLevelStart + playerModel.PlayerLevelModel.ExperienceAmount - startingExperience) / MAX_OFFLINE_TURNS_TO_PROCESS;
                // Example: 2400 experience over 1200 turns is 2 per turn, so 3800 turns left adds
                // 7600.
                additionalOfflineExp = avgExpPerTurn * totalTurnsRemaining;
                playerModel.PlayerLevelModel.AddExperience(additionalOfflineExp);

                //add the gold
                double avgGoldPerTurn = (playerModel.InventoryModel.GoldCurrencyAmount - startingGold) / MAX_OFFLINE_TURNS_TO_PROCESS;
                // Example: 6000 gold over 1200 turns is 5 per turn, so 3800 turns left adds 19000.
                additionalOfflineGoldEarned = avgGoldPerTurn * totalTurnsRemaining;
                double lastGoldValue = playerModel.InventoryModel.GoldCurrencyAmount;
                playerModel.InventoryModel.GoldCurrencyAmount += additionalOfflineGoldEarned;

                updateBossNodes();

                //now animate the bar
                remainingBarFill = 1f - offlineProgressUIView.ProgressFillImage.fillAmount;
                startingFill = offlineProgressUIView.ProgressFillImage.fillAmount;
                totalLevels = playerModel.PlayerLevelModel.Level - startingLevel;
                finishingOfflineBarProgress = true;
            }
            else
            {
                complete();
            }
        }

        /// <summary>
        /// Goes through every quest node in every active zone and advances recharge for boss quests
        /// only; nodes with no current quest are skipped.
        /// </summary>
        private void updateBossNodes()
        {
            int zonesCount = worldModel.ActiveZoneModels.Count;
            for (int iZone = 0; iZone < zonesCount; iZone++)
            {
                int questNodeCount = worldModel.ActiveZoneModels[iZone].AllQuestNodeModelsInZone.Count;
                for (int iQuest = 0; iQuest < questNodeCount; iQuest++)
                {
                    QuestModel moundQuest = worldModel.ActiveZoneModels[iZone].AllQuestNodeModelsInZone[iQuest].CurrentQuestModel;
                    if (moundQuest != null && moundQuest.QuestType == QuestType.Boss)
                    {
                        moundQuest.IncrementRechargeTurns(totalTurnsRemaining);
                    }
                }
            }
        }

        /// <summary>
        /// Runs from OnUpdate for BAR_COMPLETION_TIME_SEC, and the following frame calls
        /// complete(). The models already hold the final values, so the view only scales the
        /// extrapolated amounts by t.
        /// </summary>
        private void updateBarAnimation()
        {
            if (barCompletionTimeElapsed < BAR_COMPLETION_TIME_SEC)
            {
                barCompletionTimeElapsed += Time.deltaTime;
                textUpdateTimer += Time.deltaTime;

                // The second condition forces a last refresh at t = 1 even when the throttle timer
                // has not run out.
                if (textUpdateTimer >= TEXT_UPDATE_FREQUENCY_SEC || barCompletionTimeElapsed >= BAR_COMPLETION_TIME_SEC)
                {
                    float t = barCompletionTimeElapsed <= BAR_COMPLETION_TIME_SEC ? (barCompletionTimeElapsed / BAR_COMPLETION_TIME_SEC) : 1;
                    textUpdateTimer = 0;

                    goldOfflineRewardView.SetEarned(additionalOfflineGoldEarned * t);
                    // Model gold already includes the extra amount, so the extra is taken off and
                    // re-added in proportion. Example: 25000 now with 19000 extra at t = 0.5 shows
                    // 15500.
                    goldOfflineRewardView.SetNewTotal(playerModel.InventoryModel.GoldCurrencyAmount - additionalOfflineGoldEarned + (additionalOfflineGoldEarned * t));

                    xpOfflineRewardView.SetEarned(additionalOfflineExp * t);
                    // Example: 3 levels from simulation and 5 in total. At t = 0.5 this gives 2,
                    // so 3 is shown; at t = 1, 5 is shown.
                    int numLevelsEarnedTotal = (int)(totalLevels * t);

                    xpOfflineRewardView.SetNewTotal(numLevelsEarnedTotal <= initialLevelsEarned ? initialLevelsEarned : numLevelsEarnedTotal);


                    // Example: a bar stopped at 0.24 leaves 0.76, so at t = 0.5 the fill is 0.62.
                    offlineProgressUIView.ProgressFillImage.fillAmount = startingFill + (t * remainingBarFill);
                }
            }
            else
            {
                complete();
            }
        }

        /// <summary>
        /// Reached with zero turns away, when simulation ends with nothing to extrapolate, or at
        /// the end of the closing animation.
        /// </summary>
        private void complete()
        {
            worldModel.IsApplyingOfflineProgress = false;
            offlineProgressUIView.ProgressFillImage.fillAmount = 1.0f;

            // turn on the CLOSE button
            offlineProgressUIView.CloseViewButton.gameObject.SetActive(true);

            finishingOfflineBarProgress = false;
        }
    }
}
