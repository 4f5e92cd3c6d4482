/*
 * Turns quest events into tutorial dispatches for three action types: QuestLevelIncreased,
 * QuestCompleted and QuestUnlocked. The constructor subscribes to the world events and also hooks
 * the zones already active, so zones present before construction are covered. Each hook walks a
 * zone's quest nodes and attaches a lambda that forwards the zone ID and the node's ZoneBasedIndex
 * to a handler. Each handler dispatches every incomplete action of its type whose Param1 is the
 * zone ID and whose Param2 is the node index.
 */
using World.Zones;
using World.Zones.Guildians;
using World.Zones.Quests;

namespace Tutorial
{
  public class QuestTutorialDispatcher : TutorialDispatcherBase
  {
    public QuestTutorialDispatcher()
    {
      World.WorldModel model = DIFramework.AppContext.Container.GetRegisteredInstance<World.WorldModel>();
      // Level listeners follow ZoneModelAdded and completion listeners follow ZoneActivated.
      // Unlock listeners also follow ZoneActivated.
      model.ZoneModelAdded += ListenToQuestLevelChanged;
      // Zones already active are hooked here; zones added later arrive through the event
      // subscribed just above.
      for (int i = 0; i < model.ActiveZoneModels.Count; i++)
      {
        ListenToQuestLevelChanged(model.ActiveZoneModels[i]);
      }

      World.WorldController controller = DIFramework.AppContext.Container.GetRegisteredInstance<World.WorldController>();
      controller.ZoneActivated += ListenToQuestCompleted;
      controller.ZoneActivated += ListenToQuestUnlocking;
      // Completion and unlock hooks need zone controllers, not models, so they are attached from
      // ActiveZoneControllers.
      for (int i = 0; i < controller.ActiveZoneControllers.Count; i++)
      {
        ListenToQuestCompleted(controller.ActiveZoneControllers[i]);
        ListenToQuestUnlocking(controller.ActiveZoneControllers[i]);
      }
    }
    
    public override string DataResourceSubFolder { get { return "Quests/"; } }

    private void ListenToQuestLevelChanged(ZoneModel zoneModel)
    {
      for (int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
      {
        for (int j = 0; j < zoneModel.AllQuestNodeModelsInZone[i].AvailableQuestModels.Length; j++)
        {
          // questIndex and availableQuestIndex copy the loop variables so each lambda keeps its
          // own node and quest rather than the loops' final values.
          int questIndex = i;
          int availableQuestIndex = j;
          zoneModel.AllQuestNodeModelsInZone[questIndex].AvailableQuestModels[j].LevelChanged += (int newLevel) =>
          {
            // The handler gets the quest's Level read when the event fires, not the event's
            // newLevel argument.
            OnQuestLevelChanged(zoneModel.ID, zoneModel.AllQuestNodeModelsInZone[questIndex].ZoneBasedIndex, zoneModel.AllQuestNodeModelsInZone[questIndex].AvailableQuestModels[availableQuestIndex].Level);
          };
        }

      }
    }

    /// <summary>
    /// Param3 is a minimum level: an action with Param3 of 3 fires once the quest reaches level 3
    /// or more, e.g. newLevel 4, provided the step is still incomplete.
    /// </summary>
    private void OnQuestLevelChanged(string zoneID, int zoneBasedIndex, int newLevel)
    {
      if (hasListeners())
      {
        for (int i = 0; i < TutorialActionModels.Count; i++)
        {
          if (!playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) &&
             TutorialActionModels[i].TutorialActionType == TutorialActionType.QuestLevelIncreased &&
             TutorialActionModels[i].Param1 == zoneID && 
             TutorialActionModels[i].Param2 == zoneBasedIndex && 
             TutorialActionModels[i].Param3 <= newLevel)
          {
            dispatchTutorialBlock(TutorialActionModels[i]);
          }
        }
      }
    }

    private void ListenToQuestCompleted(ZoneController zoneController)
    {
      for (int i = 0; i < zoneController.AllQuestNodeControllersInZone.Count; i++)
      {
        int controllerIndex = i;
        // The event's arguments are not used; only the zone ID and the node index are forwarded.
        zoneController.AllQuestNodeControllersInZone[controllerIndex].QuestCompleted += (QuestNodeController questNodeController, GuildianZoneController[] guildians, int gold, bool isNewDungeonBeat) =>
        {
          OnQuestCompleted(zoneController.ID, zoneController.AllQuestNodeControllersInZone[controllerIndex].QuestNodeModel.ZoneBasedIndex);
        };
      }
    }

    /// <summary>
    /// An action fires only for its exact node; Param2 has no wildcard value here, unlike in the
    /// guildhall dispatcher.
    /// </summary>
    private void OnQuestCompleted(string zoneID, int zoneBasedIndex)
    {
      if (hasListeners())
      {
        for (int i = 0; i < TutorialActionModels.Count; i++)
        {
          if (!playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) &&
             TutorialActionModels[i].TutorialActionType == TutorialActionType.QuestCompleted &&
             TutorialActionModels[i].Param1 == zoneID && 
             TutorialActionModels[i].Param2 == zoneBasedIndex)
          {
            dispatchTutorialBlock(TutorialActionModels[i]);
          }
        }
      }
    }

    private void ListenToQuestUnlocking(ZoneController zoneController)
    {
      for (int i = 0; i < zoneController.AllQuestNodeControllersInZone.Count; i++)
      {
        int controllerIndex = i;
        // Unlock events come from the node's model, reached through its controller.
        zoneController.AllQuestNodeControllersInZone[controllerIndex].QuestNodeModel.QuestNodeUnlocked += () =>
        {
          OnQuestUnlocked(zoneController.ID, zoneController.AllQuestNodeControllersInZone[controllerIndex].QuestNodeModel.ZoneBasedIndex);
        };
      }
    }

    private void OnQuestUnlocked(string zoneID, int zoneBasedIndex)
    {
      if (hasListeners())
      {
        for (int i = 0; i < TutorialActionModels.Count; i++)
        {
          if (!playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) &&
             TutorialActionModels[i].TutorialActionType == TutorialActionType.QuestUnlocked &&
             TutorialActionModels[i].Param1 == zoneID && 
             TutorialActionModels[i].Param2 == zoneBasedIndex)
          {
            dispatchTutorialBlock(TutorialActionModels[i]);
          }
        }
      }
    }
  }
}
