/*
 * Central tutorial state: it gathers every registered dispatcher's actions keyed by step, and when
 * a dispatcher fires it runs the action's flowchart block, sends analytics, shows indicators,
 * marks steps complete and may save. RegisterTutorialActionController must run for each dispatcher
 * before Start, and Start before any dispatch, or OnTutorialActionUpdated throws. It also serves
 * reward requests from the tutorial view: gold is added directly, while items go through the
 * inventory service and are added and saved once the service reports the grant.
 */
using System.Collections.Generic;
using GuildQuestAnalytics;
using Inventory;
using Inventory.Cards.Guildians;
using Inventory.Guildians;
using Net.Services.Inventory;
using Player;
using SaveGame;
using Tutorial.Commands;
using UnityEngine;

namespace Tutorial
{
  public class TutorialController
  {
    public const string TUTORIAL_DATA_FOLDER_LOCATION = "Tutorials/";

    /// <summary>
    /// Maps a step ID to its action; a step may belong to only one action across all dispatchers.
    /// </summary>
    private Dictionary<int, TutorialActionModel> stepIDToTutorialActionModel = new Dictionary<int, TutorialActionModel>();
    /// <summary>
    /// Number of steps this controller has marked complete since Start; AllStepsCompleted compares
    /// it with the number of registered steps.
    /// </summary>
    private int numCompletedSteps;
    private TutorialView tutorialView;
    private TutorialActionModel rewindPoint;
    private PlayerModel playerModel;
    private InventoryService inventoryService;
    private CatalogModel catalogModel;
    private SaveGameController saveGameController;
    private AnalyticsController analyticsController;
    private PlayerEarnedNewGuildianController playerEarnedNewGuildianController;
    /// <summary>
    /// Indicator objects for the current step; this list is passed to SetupTutorialPrereqViewsSCMD,
    /// which destroys and refills it on each call.
    /// </summary>
    private List<GameObject> currentStepIndicatorViews = new List<GameObject>();
    private int[] stepIDsInOrder;
    private bool started = false;
    private string currentRewardID;

    public TutorialController(TutorialView tutorialView, TutorialActionModel rewindPoint)
    {
      this.tutorialView = tutorialView;
      this.rewindPoint = rewindPoint;

      this.tutorialView.GrantPlayerRewardCurrency += OnGrantPlayerRewardCurrency;
      this.tutorialView.GrantPlayerRewardItem += OnGrantCompletionReward;
      this.tutorialView.ActivateNewGuildian += ActivateExplorerDetails;
      this.playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>();
      this.inventoryService = DIFramework.AppContext.Container.GetRegisteredInstance<InventoryService>();
      this.saveGameController = DIFramework.AppContext.Container.GetRegisteredInstance<SaveGameController>();
      this.catalogModel = DIFramework.AppContext.Container.GetRegisteredInstance<CatalogModel>();
      this.analyticsController = DIFramework.AppContext.Container.GetRegisteredInstance<AnalyticsController>();
      this.playerEarnedNewGuildianController = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerEarnedNewGuildianController>();
    }

    public bool AllStepsCompleted
    {
      get
      {
        // True when the count equals the registered step count, e.g. 12 registered steps and 12
        // marked complete.
        return numCompletedSteps == stepIDToTutorialActionModel.Keys.Count;
      }
    }

    public void RegisterTutorialActionController(TutorialDispatcherBase tutorialDispatcherBase)
    {
      tutorialDispatcherBase.ShowTutorialBlock += OnTutorialActionUpdated;
      registerTutorialActionModels(tutorialDispatcherBase.TutorialActionModels);
    }

    private void registerTutorialActionModels(List<TutorialActionModel> tutorialActionModels)
    {
      for (int i = 0; i < tutorialActionModels.Count; i++)
      {
        TutorialActionModel tutorialActionModel = tutorialActionModels[i];
        // A duplicate step, even from another dispatcher, throws; models earlier in the same list
        // stay registered.
        if (stepIDToTutorialActionModel.ContainsKey((int)tutorialActionModel.TutorialStep))
        {
          throw new System.Exception("Tutorial Action Model with StepID: " + tutorialActionModel.TutorialStep + " has already been registered.");
        }
        stepIDToTutorialActionModel.Add((int)tutorialActionModel.TutorialStep, tutorialActionModel);
      }
    }

    public void Start()
    {
      started = true;
      // Sorted ascending copy of the registered step IDs, taken at Start, so later registrations
      // are not included.
      stepIDsInOrder = new int[stepIDToTutorialActionModel.Keys.Count];
      stepIDToTutorialActionModel.Keys.CopyTo(stepIDsInOrder, 0);
      System.Array.Sort(stepIDsInOrder);

      // Counting restarts from zero on every Start.
      numCompletedSteps = 0;

      //If we are rewinding to the beginning now
      if (rewindPoint != null && playerModel.TutorialProgressData.ProgressMask != 0 && !AllStepsCompleted)
      {
        // This runs only when the player has some progress (a nonzero mask) and the count is below
        // the registered steps; the rewind step is marked complete and its indicators are shown.
        playerModel.TutorialProgressData.CompleteStep(rewindPoint.TutorialStep);
        SetupTutorialPrereqViewsSCMD.Execute(rewindPoint, currentStepIndicatorViews); //Setup indicator view for rewind position item         
      }
    }

    private void OnTutorialActionUpdated(TutorialActionModel tutorialActionModel)
    {
      //Make sure the tutorial controller has been started to prevent unwanted behavior when updating the tutorial steps
      if (!started)
      {
        throw new System.Exception("Must call TutorialActionController.Start before tutorial actions dispatch completion. (Call Start() immediately after registering all dispatchers)");
      }

      //If there are no prereqs show the tutorial, otherwise check that the tutorial step has completed.
      if (tutorialActionModel.RequiredPreviousTutorialStep == TutorialStep.DEFAULT ||
          playerModel.TutorialProgressData.IsStepComplete(tutorialActionModel.RequiredPreviousTutorialStep))
      {
        //Call the block in the flowchart only if there is one set
        if (!string.IsNullOrEmpty(tutorialActionModel.BlockToCall))
        {
          tutorialView.flowchart.ExecuteBlock(tutorialActionModel.BlockToCall);
        }

        // Analytics go out whenever the prerequisite passes, even if the step was already
        // complete.
        SendTutorialAnalytics(tutorialActionModel.TutorialStep);

        //Show the tutorial views 
        SetupTutorialPrereqViewsSCMD.Execute(tutorialActionModel, currentStepIndicatorViews);

        //Increment number of tutorial steps successfully completed
        if (!playerModel.TutorialProgressData.IsStepComplete(tutorialActionModel.TutorialStep))
        {
          // Only steps not yet complete are counted, so a repeated dispatch does not count twice.
          numCompletedSteps++;
        }
        playerModel.TutorialProgressData.CompleteStep(tutorialActionModel.TutorialStep);

        //Player can do the next step while this one is in progress
        if (tutorialActionModel.alsoCompletesStep)
        {
          // alsoCompletesStep takes precedence: when it is set, SkipsTutorialStep is not checked.
          if (!playerModel.TutorialProgressData.IsStepComplete(tutorialActionModel.CompleteUntilTutorialStep))
          {
            numCompletedSteps++;
          }
          playerModel.TutorialProgressData.CompleteStep(tutorialActionModel.CompleteUntilTutorialStep);
        }
        else if (tutorialActionModel.SkipsTutorialStep)
        {
          HandleSkippingtutorialSteps(tutorialActionModel);
        }

        if (tutorialActionModel.IsCritcalPoint ||
           tutorialActionModel.TriggerSave)
        {
          // Either flag alone is enough to trigger the save.
          saveGameController.SaveGame();
        }
      }
    }

    /// <summary>
    /// Walks the numeric step values from WELCOME_TO_GAME_0 up to, but not including,
    /// CompleteUntilTutorialStep; e.g. a bound three values higher completes those three values
    /// where they are still open.
    /// </summary>
    private void HandleSkippingtutorialSteps(TutorialActionModel tutorialActionModel)
    {
      //Complete any tutorial steps that were skipped.
      for (TutorialStep i = TutorialStep.WELCOME_TO_GAME_0; i < tutorialActionModel.CompleteUntilTutorialStep; i++)
      {
        if (!playerModel.TutorialProgressData.IsStepComplete(i))
        {
          playerModel.TutorialProgressData.CompleteStep(i);
          //Increment number of tutorial steps successfully completed due to skipping, since these won't progress later
          numCompletedSteps++;
        }
      }
    }

    private void SendTutorialAnalytics(TutorialStep step)
    {
      // One event per shown step, carrying the step's numeric value under "Step".
      AnalyticEvent analyticEvent = new AnalyticEvent("TutorialStepComplete");
      analyticEvent.AddInformation("Step", (int)step);

      analyticsController.SendMessage(analyticEvent);
    }

    private void OnGrantPlayerRewardCurrency(int currencyAmount)
    {
      // Gold is added straight to the player model; this handler does not save.
      playerModel.InventoryModel.GoldCurrencyAmount += currencyAmount;
    }

    private void OnGrantCompletionReward(string rewardID)
    {
      currentRewardID = rewardID;
      // Subscribing before GrantItem means a grant reported during the call itself is still
      // caught.
      inventoryService.ItemGranted += OnItemGranted;
      inventoryService.GrantItem(rewardID);
    }

    private void OnItemGranted(RawGrantedItem rawGrantedItem)
    {
      // Grants for other items are ignored and the handler stays subscribed; on a match it
      // unsubscribes, adds a clone of the catalog item together with the raw grant data, and
      // saves.
      if (currentRewardID == rawGrantedItem.ItemID)
      {
        inventoryService.ItemGranted -= OnItemGranted;
        playerModel.InventoryModel.AddItemFromRawData(catalogModel.GetItemByID(currentRewardID).Clone(), rawGrantedItem);
        saveGameController.SaveGame();
      }
    }

    private void ActivateExplorerDetails()
    {
      // Every owned guildian, not only recently earned ones, is forced into the new-guildian
      // display before they are shown together.
      List<ItemModel> ownedGuildians = playerModel.InventoryModel.GetAllItemsOfType<GuildianItemModel>();
      for (int i = 0; i < ownedGuildians.Count; i++)
      {
        playerEarnedNewGuildianController.ForceAddGuildianDetailsToShow(ownedGuildians[i] as GuildianItemModel);
      }

      playerEarnedNewGuildianController.ShowNewGuildians();
    }
  }
}
